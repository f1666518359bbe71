namespace Org.BouncyCastle.Crypto.Tls
{
	/// <summary>
	/// Signs the handshake hash to show possession of the certificate's private key.
	/// </summary>
	public interface TlsSignerCredentials
		: TlsCredentials
	{
		/**
		 * Returns an array containing the encoded {@link DigitallySigned} struct, or null to
		 * leave the signature out.
		 */
		byte[] GenerateCertificateSignature(byte[] hash);

		/**
		 * @return {@link SignatureAndHashAlgorithm} (or null before TLS 1.2).
		 */
		SignatureAndHashAlgorithm SignatureAndHashAlgorithm { get; }
	}
}
