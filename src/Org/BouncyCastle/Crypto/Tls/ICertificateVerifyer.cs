using System;
using Org.BouncyCastle.Asn1.X509;

namespace Org.BouncyCastle.Crypto.Tls
{
	/// <summary>
	/// A false result rejects the chain; targetUri lets the decision depend on the host.
	/// </summary>
	public interface ICertificateVerifyer
	{

		/**
		 * @param certs The certificate chain to be verified.
		 * @return True if the certificate chain should be trusted.
		 */
		bool IsValid(Uri targetUri, X509CertificateStructure[] certs);
	}
}
