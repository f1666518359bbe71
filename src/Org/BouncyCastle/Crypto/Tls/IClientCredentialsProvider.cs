using Org.BouncyCastle.Asn1.X509;

namespace Org.BouncyCastle.Crypto.Tls
{
	/// <summary>
	/// Same callback shape as TlsAuthentication.GetClientCredentials, but with no
	/// server-certificate notification.
	/// </summary>
	public interface IClientCredentialsProvider
	{
		/**
		 * Callback to return the credentials to send to the server, or null for no credentials.
		 * 
		 * @param certificateRequest details of the certificate request (including signature
		 * algorithms supported by the server if TLS 1.2).
		 * @return a {@link AbstractTlsCredentials} object or null for no credentials
		 * @throws IOException
		 */
		TlsCredentials GetClientCredentials(
			TlsContext context,
			CertificateRequest certificateRequest);
	}
}
