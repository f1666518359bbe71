/*
 * Gives an endomorphism's point map and whether that map is efficient.
 */
using System;

namespace Org.BouncyCastle.Math.EC.Endo
{
	public interface ECEndomorphism
	{
		ECPointMap PointMap { get; }
		bool HasEfficientPointMap { get; }
	}
}
