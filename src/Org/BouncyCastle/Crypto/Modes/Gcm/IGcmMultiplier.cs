/*
 * Contract for multiplying a block, in place, by the H given to Init.
 */
namespace Org.BouncyCastle.Crypto.Modes.Gcm
{
    public interface IGcmMultiplier
    {
        void Init(byte[] H);
        void MultiplyH(byte[] x);
    }
}
