namespace Org.BouncyCastle.Math.Field
{
	/// <summary>
	/// Interface for polynomials with coefficients in <see cref="IFiniteField"/>.
	/// </summary>
	public interface IPolynomial
	{
		/// <summary>
		/// Returns the degree of this polynomial (<c>deg(p)</c>), which is the highest exponent with nonzero coefficient.
		/// </summary>
		int Degree { get; }

		/// <summary>
		/// Returns the exponents with nonzero coefficients in decreasing order (<seealso cref="GenericPolynomialExtensionField"/> depends on
		/// this order).
		/// </summary>
		int[] GetExponentsPresent();
	}
}
