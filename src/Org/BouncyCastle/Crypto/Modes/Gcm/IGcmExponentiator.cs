/*
 * Contract for raising a value set by Init to a power, written into output.
 */
namespace Org.BouncyCastle.Crypto.Modes.Gcm
{
    public interface IGcmExponentiator
    {
        void Init(byte[] x);
        void ExponentiateX(long pow, byte[] output);
    }
}
