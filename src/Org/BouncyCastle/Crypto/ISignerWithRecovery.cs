using Org.BouncyCastle.Pkcs;

namespace Org.BouncyCastle.Crypto
{
	/**
	* Signer with message recovery.
	*/
	public interface ISignerWithRecovery
		: ISigner
	{
		/**
		* Returns true if the signer has recovered the full message as
		* part of signature verification.
		*
		* @return true if full message recovered.
		*/
		bool HasFullMessage();

		/**
		* Returns a reference to the recovered message.
		*
		* @return The full/partial recovered message.
		* @throws InvalidCipherTextException if some other kind of decoding error occurs, related
		* to the signature (such as the PSS trailer being out of position), meaning the signature
		* is invalid.
		*/
		byte[] GetRecoveredMessage();

		/**
		* Perform an update with the recovered message before adding any other data. This must
		* be the first update method called, and calling it will result in the signer assuming
		* that further calls to update will include message content past what is recoverable.
		*
		* @param signature the signature to be verified.
		* @exception InvalidCipherTextException if the signature indicates that the
		* message we've been given either wasn't signed with this key, is corrupt, or we are
		* unable to recover it from the signature.
		* @exception IllegalStateException if can't be called after first update.
		*/
		void UpdateWithRecoveredMessage(byte[] signature);
	}
}
