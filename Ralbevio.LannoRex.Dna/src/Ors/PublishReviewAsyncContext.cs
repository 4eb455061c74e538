/*
 * A cancel flag shared with a background worker: Cancel sets it and IsCancelling reads it, both
 * under the same lock so each thread sees the other's write, and nothing ever clears it.
 */
namespace Ralbevio.LannoRex.Dna.Ors
{
	/// <summary>
	///  Class used to pass context information to the background worker
	/// </summary>
	class PublishReviewAsyncContext
	{
		/// <summary>
		/// Returns true if the cancel method has been called
		/// </summary>
		public bool IsCancelling
		{
			get
			{
				lock (mSync)
				{
					return mIsCancelling;
				}
			}
		}

		public void Cancel()
		{
			lock (mSync)
			{
				mIsCancelling = true;
			}
		}

		readonly object mSync = new object();
		bool mIsCancelling;
	}
}
