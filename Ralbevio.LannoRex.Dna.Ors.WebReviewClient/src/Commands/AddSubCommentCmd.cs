/*
 * Opens the comment editor for a reply to a comment: the parameter, or the pane's selected comment
 * when the parameter is not a comment. Replies go to the root of a thread, so a reply to a reply
 * is added to its top-level comment. It can run on a writable review with a comment to answer.
 */
namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Commands{using System;
    using System.Windows.Input;
    using Views;

	public class AddSubCommentCmd : ICommand
	{
        private ReviewPane mPane;

        public AddSubCommentCmd(ReviewPane reviewPane)
        {
            mPane = reviewPane;
        }

        private Comment getComment(object parameter)
        {
            Comment comment = parameter as Comment ?? (mPane != null ? mPane.SelectedComment : null);
            while (comment != null && comment.Parent != null)
            {
                comment = comment.Parent;
            }
            return comment;
        }

		#region ICommand Members

		public bool CanExecute(object parameter)
		{
			return mPane != null
				&& mPane.Review != null
                && !mPane.Review.IsReadOnly
                && getComment(parameter) != null;
		}

		public event EventHandler CanExecuteChanged;

		public void Execute(object parameter)
		{
            if (!CanExecute(parameter))
            {
                return;
            }
            mPane.commentEditor.AnnotationType = AnnotationType.None;
            mPane.commentEditor.ParentComment = getComment(parameter);
            mPane.commentEditor.SetLocation(mPane.docViewer);
            mPane.commentEditor.IsOpen = true;
		}

		#endregion
	}
}
