/*
 * Builds a TlsCipher from integer encryption and MAC algorithm codes.
 */
namespace Org.BouncyCastle.Crypto.Tls
{
	public interface TlsCipherFactory
	{
		TlsCipher CreateCipher(TlsContext context, int encryptionAlgorithm, int macAlgorithm);
	}
}
