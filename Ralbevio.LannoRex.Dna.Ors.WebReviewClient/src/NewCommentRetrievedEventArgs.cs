/*
 * Wraps the comment passed along when the comment collection reports a newly retrieved comment;
 * the review model re-raises it.
 */
using System;

namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient
{
	public class NewCommentRetrievedEventArgs : EventArgs
	{
		private Comment mComment;

		public NewCommentRetrievedEventArgs( Comment comment ) : base()
		{
			mComment = comment;
		}

		public Comment NewComment
		{
			get { return mComment; }
		}
	}
}
