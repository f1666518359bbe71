namespace Org.BouncyCastle.Math.Field
{
	/// <summary>
	/// Dimension is Subfield.Dimension times Degree: degree 3 over a 4-element field gives 4^3 = 64
	/// elements.
	/// </summary>
	public interface IExtensionField
		: IFiniteField
	{
		/**
		 * Returns the subfield of the extension.
		 */
		IFiniteField Subfield { get; }

		/**
		 * Returns the degree of the extension.
		 */
		int Degree { get; }
	}
}
