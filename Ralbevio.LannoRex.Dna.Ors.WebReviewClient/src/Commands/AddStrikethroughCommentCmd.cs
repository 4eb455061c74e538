/*
 * Opens the comment editor as a strikethrough for the text selected in the document viewer. Like
 * the highlight command it follows the viewer's selection and can run for a non-empty selection
 * on a writable review.
 */
namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Commands{using System;
    using System.ComponentModel;
    using System.Windows.Input;
    using Views;

	public class AddStrikethroughCommentCmd : ICommand
	{
        private ReviewPane mPane;

		public AddStrikethroughCommentCmd(ReviewPane reviewPane)
		{
			mPane = reviewPane;
            mPane.docViewer.Selection.PropertyChanged += new PropertyChangedEventHandler(Selection_PropertyChanged);
		}

        void Selection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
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
            mPane.commentEditor.AnnotationType = AnnotationType.Strikethrough;
            mPane.commentEditor.SetLocation(mPane.docViewer);
            mPane.commentEditor.IsOpen = true;
        }

        #endregion
    }
}
