/*
 * Credentials that derive a shared secret from the peer's public key.
 */
namespace Org.BouncyCastle.Crypto.Tls
{
	public interface TlsAgreementCredentials
		: TlsCredentials
	{
		byte[] GenerateAgreement(AsymmetricKeyParameter peerPublicKey);
	}
}
