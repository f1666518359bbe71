namespace Org.BouncyCastle.Crypto.Tls
{
	/// <summary>
	/// Base of the agreement, encryption and signer credentials, each adding the private-key
	/// operation its key exchange needs.
	/// </summary>
	public interface TlsCredentials
	{
		/**
		 * Return the client's certificate, as determined by the credentials implementation. This
		 * method MUST return a Certificate object, with a zero-length certificate_list if the TLS
		 * client does not have its own certificate.
		 * 
		 * @return the client's {@link Certificate} (with a 0-length certificate list if no local
		 *         certificate is available).
		 */
		Certificate Certificate { get; }
	}
}
