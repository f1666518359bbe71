using System;

namespace Org.BouncyCastle.Math.Field
{
	/// <summary>
	/// The degree of MinimalPolynomial equals Degree of this extension.
	/// </summary>
	public interface IPolynomialExtensionField
		: IExtensionField
	{
		/**
		 * Returns the minimal polynomial of the extension field.
		 */
		IPolynomial MinimalPolynomial { get; }
	}
}
