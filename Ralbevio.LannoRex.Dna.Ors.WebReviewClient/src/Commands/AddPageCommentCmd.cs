/*
 * Opens the pane's comment editor at the document viewer's location whenever a review is loaded
 * and writable. Unlike the highlight command it needs no text selection. Its CanExecuteChanged is
 * never raised, so its enabled state is not re-queried from here.
 */
namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Commands{using System;
    using System.Windows.Input;
    using Views;

	public class AddPageCommentCmd : ICommand
	{
        private ReviewPane mPane;

        public AddPageCommentCmd(ReviewPane reviewPane)
        {
            mPane = reviewPane;
        }

		#region ICommand Members

		public bool CanExecute(object parameter)
		{
			return mPane != null
                && mPane.docViewer != null
				&& mPane.Review != null
                && !mPane.Review.IsReadOnly;
		}

		public event EventHandler CanExecuteChanged;

		public void Execute(object parameter)
		{
            mPane.commentEditor.AnnotationType = AnnotationType.StickyNote;
            mPane.commentEditor.SetLocation(mPane.docViewer);
            mPane.commentEditor.IsOpen = true;
		}

		#endregion
	}
}
