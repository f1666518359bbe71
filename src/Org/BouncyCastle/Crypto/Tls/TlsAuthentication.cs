/*
 * Receives the server certificate and supplies client credentials for certificate requests.
 */
namespace Org.BouncyCastle.Crypto.Tls
{
	public interface TlsAuthentication
	{
		void NotifyServerCertificate(Certificate serverCertificate);

		TlsCredentials GetClientCredentials(TlsContext context, CertificateRequest certificateRequest);
	}
}
