namespace Org.BouncyCastle.Crypto.Tls
{
	public interface TlsSession
	{
		SessionParameters ExportSessionParameters();

		/// <summary>
		/// Identifier offered to the server when asking to resume this session.
		/// </summary>
		byte[] SessionID { get; }

		/**
		 * Invalidates a session.
		 */
		void Invalidate();

		/**
		 * Returns false if this session has been invalidated.
		 * @return true if this session is resumable, false otherwise.
		 */
		bool IsResumable { get; }
	}
}
