using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;

namespace Org.BouncyCastle.Crypto.Signers
{
    public interface IDsaKCalculator
    {
        bool IsDeterministic { get; }
        void Init(BigInteger n, SecureRandom random);
        /// <summary>
        /// Used by calculators whose k depends on key d and message instead of SecureRandom.
        /// </summary>
        void Init(BigInteger n, BigInteger d, byte[] message);

        /**
         * Return the next valid value of k.
         *
         * @return a k value.
         */
        BigInteger NextK();
    }
}
