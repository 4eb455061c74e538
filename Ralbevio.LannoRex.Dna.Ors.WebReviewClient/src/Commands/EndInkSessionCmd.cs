/*
 * Ends an ink session: ink editing is switched off, the strokes drawn over the editable page become
 * an Ink annotation in the pane's ink editor store (replacing any earlier one), in the coordinates
 * of that page when it is shown, and the comment
 * editor opens for an ink comment, which CommentEditor saves with that annotation. Nothing opens
 * when no stroke was drawn. The command is usable only while a session is active.
 */
namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Commands{using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using FirstFloor.Documents.Annotations.Storage;
using Ralbevio.LannoRex.Dna.Ors.WebReviewClient.CustomAnnotations;

    public class EndInkSessionCmd : InkSessionCmd
    {
        public override bool CanExecute(object parameter)
        {
            return base.CanExecute(parameter) && InkEditorSettings.IsEnabled;
        }

        protected override void OnExecute(object parameter)
        {
            InkEditorSettings.IsEnabled = false;

            StrokeCollection strokes = ReviewPane.inkCanvas.Strokes.Clone();
            ReviewPane.inkCanvas.Strokes.Clear();

            AnnotationStore store = (AnnotationStore)ReviewPane.Resources["inkEditorAnnotationStore"];
            store.Clear();
            if (strokes.Count == 0)
            {
                return;
            }
            FixedPage page = findPage(ReviewPane.docViewer, InkEditorSettings.EditablePage);
            if (page != null)
            {
                Transform toPage = ReviewPane.inkCanvas.TransformToVisual(page) as Transform;
                if (toPage != null)
                {
                    strokes.Transform(toPage.Value, false);
                }
            }
            Ink ink = new Ink();
            ink.Strokes = strokes;
            ink.PageNumber = InkEditorSettings.EditablePage;
            store.Add(ink);

            ReviewPane.commentEditor.AnnotationType = AnnotationType.Ink;
            ReviewPane.commentEditor.SetLocation(ReviewPane.docViewer);
            ReviewPane.commentEditor.IsOpen = true;
        }

        /// <summary>
        /// The page with the given number (1-based) among the pages the viewer shows, or null.
        /// </summary>
        private static FixedPage findPage(DependencyObject parent, int pageNumber)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                DocumentPageView view = child as DocumentPageView;
                if (view != null && view.PageNumber + 1 == pageNumber && view.DocumentPage != null)
                {
                    return view.DocumentPage.Visual as FixedPage;
                }
                FixedPage page = findPage(child, pageNumber);
                if (page != null)
                {
                    return page;
                }
            }
            return null;
        }
    }
}
