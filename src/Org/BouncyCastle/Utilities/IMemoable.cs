namespace Org.BouncyCastle.Utilities
{
	/// <summary>
	/// Lets stateful objects such as digests checkpoint: Copy before finishing, then Reset from the
	/// copy to continue without reprocessing earlier input.
	/// </summary>
	public interface IMemoable
	{
		/**
		* Produce a copy of this object with its configuration and in its current state.
		* <p>
		* The returned object may be used simply to store the state, or may be used as a similar object
		* starting from the copied state.
		* </p>
		*/
		IMemoable Copy();

		/**
		* Restore a copied object state into this object.
		* <p>
		* Implementations of this method <em>should</em> try to avoid or minimise memory allocation to perform the reset.
		* </p>
		*
		* @param other an object originally {@link Memoable#copy() copied} from an object of the same type as this instance.
		* @throws ClassCastException if the provided object is not of the correct type.
		* @throws MemoableResetException if the <b>other</b> parameter is in some other way invalid.
		*/
		void Reset(IMemoable other);
	}
}
