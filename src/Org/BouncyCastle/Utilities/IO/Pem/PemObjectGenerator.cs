namespace Org.BouncyCastle.Utilities.IO.Pem
{
	/**
	* Base interface for a PEM object generator.
	*/
	public interface PemObjectGenerator
	{
		/**
		* Generate an encoding for the object represented by this object generator.
		*
		* @return a PemObject containing the encoded form of the object.
		* @throws PemGenerationException if an error occurs during generation.
		*/
		PemObject Generate();
	}
}
