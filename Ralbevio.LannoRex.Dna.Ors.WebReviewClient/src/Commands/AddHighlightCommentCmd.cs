/*
 * Opens the comment editor as a highlight for the text selected in the document viewer. It listens
 * to the viewer's selection and raises CanExecuteChanged when the selection bounds move, so bound
 * controls re-check for a non-empty selection on a writable review.
 */
namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Commands{using System;
    using System.ComponentModel;
    using System.Windows.Input;
    using Views;

	public class AddHighlightCommentCmd : ICommand
	{
        private ReviewPane mPane;

		public AddHighlightCommentCmd(ReviewPane reviewPane)
		{
			mPane = reviewPane;
            // Subscribing here requires reviewPane, its docViewer and its Selection to exist at
            // construction. The subscription keeps this command reachable for as long as the
            // selection object lives.
            mPane.docViewer.Selection.PropertyChanged +=new PropertyChangedEventHandler(Selection_PropertyChanged);
		}

        void Selection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Start and End changes trigger a re-query; every other selection property change
            // is ignored.
            if (e.PropertyName == "Start" || e.PropertyName == "End")
            {
                if (this.CanExecuteChanged != null)
                {
                    CanExecuteChanged(this, EventArgs.Empty);
                }
            }
        }

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return mPane != null
                && mPane.docViewer != null
                && mPane.Review != null
                && mPane.docViewer.Selection != null
                && !mPane.Review.IsReadOnly
                && mPane.docViewer.Selection.Text.Length > 0;
        }

        public event EventHandler CanExecuteChanged;


        public void Execute(object parameter)
        {
            mPane.commentEditor.AnnotationType = AnnotationType.Highlight;
            mPane.commentEditor.SetLocation(mPane.docViewer);
            mPane.commentEditor.IsOpen = true;
        }

        #endregion
    }
}
