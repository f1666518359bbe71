/*
 * Computes the scalar multiple of an elliptic-curve point p by k.
 */
namespace Org.BouncyCastle.Math.EC.Multiplier
{
	public interface ECMultiplier
	{
		ECPoint Multiply(ECPoint p, BigInteger k);
	}
}
