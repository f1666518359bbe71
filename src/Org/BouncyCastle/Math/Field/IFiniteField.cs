namespace Org.BouncyCastle.Math.Field
{
	/// <summary>
	/// Interface for a finite field.
	/// </summary>
	public interface IFiniteField
	{
		/// <summary>
		/// Returns the characteristic of the field.
		/// </summary>
		BigInteger Characteristic { get; }

		/// <summary>
		/// Returns the dimension of the field over the field of <see cref="Characteristic"/> elements.
		/// </summary>
		/// <remarks>
		/// If the dimension is <b>m</b> (which is finite for finite fields) the field has <c><i>q</i><sup><i>m</i></sup></c>
		/// elements where <c><i>q</i></c> is <see cref="Characteristic"/>.
		/// </remarks>
		int Dimension { get; }
	}
}
