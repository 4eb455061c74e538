/*
 * Starts an ink session: it turns ink editing on, draws in the current reviewer's colour and
 * restricts editing to the page in view. The command is disabled for read-only reviews and while a
 * session is already active.
 */
namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Commands{using System.Windows.Media;


    public class StartInkSessionCmd : InkSessionCmd
    {
        public override bool CanExecute(object parameter)
        {
            if (ReviewPane != null && ReviewPane.Review != null && ReviewPane.Review.IsReadOnly) return false;
            return base.CanExecute(parameter) && !InkEditorSettings.IsEnabled;
        }

        protected override void OnExecute(object parameter)
        {
            InkEditorSettings.IsEnabled = true;

            InkEditorSettings.StrokeColor = ReviewPane.Review.FetchReviewer(ReviewPane.Review.CurrentReviewer).Color;

            // EditablePage is set one above docViewer.PageIndex, so viewing index 0 makes page 1
            // editable.
            InkEditorSettings.EditablePage = ReviewPane.docViewer.PageIndex + 1;

        }
    }
}
