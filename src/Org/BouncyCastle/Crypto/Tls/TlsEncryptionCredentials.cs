/*
 * Credentials that decrypt an encrypted premaster secret and return its bytes.
 */
namespace Org.BouncyCastle.Crypto.Tls
{
	public interface TlsEncryptionCredentials
		: TlsCredentials
	{
		byte[] DecryptPreMasterSecret(byte[] encryptedPreMasterSecret);
	}
}
