/*
 * Maps one elliptic-curve point to another; ECEndomorphism exposes one through PointMap.
 */
using System;

namespace Org.BouncyCastle.Math.EC
{
	public interface ECPointMap
	{
		ECPoint Map(ECPoint p);
	}
}
