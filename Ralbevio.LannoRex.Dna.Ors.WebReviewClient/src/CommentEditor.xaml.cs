/*
 * Hosts a popup editor where a reviewer writes a comment and attaches it to the review held by
 * ReviewPane. On save, ParentComment and AnnotationType choose the target: a reply to
 * ParentComment, the ink annotation on the current page, a sticky note on the page, or the
 * viewer's text selection (falling back to the page). After saving, the editor closes and then
 * raises CommentSaved. IsOpen is forwarded to the inner popup. SetLocation places that popup
 * beside an element until the user drags it, and after that the dragged position is kept.
 * ReviewPane must be set before either save or SetLocation is used.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Views;

namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient
{
    /// <summary>
    /// Editor for comments.
    /// </summary>
    public partial class CommentEditor : UserControl
    {
        #region Events
        /// <summary>
        /// Raised after a save, once the popup has closed; carries the created comment, which is
        /// null when the ink branch finds no annotation for the current page.
        /// </summary>
        public event EventHandler<CommentSavedEventArgs> CommentSaved;
        #endregion

        #region Private Fields
        private String mDefaultXaml;
        /// <summary>
        /// True from a left-button press on the drag handle until its release; MouseMove
        /// repositions the popup only while this is set.
        /// </summary>
        private Boolean mEditorDragInProgress = false;
        /// <summary>
        /// Cursor-to-popup-edge distance recorded at drag start, so the grab point stays under the
        /// cursor instead of the popup's corner jumping to the pointer.
        /// </summary>
        private Double mHorizontalOffset;
        private Double mVerticalOffset;
        /// <summary>
        /// Set by the first drag that actually moves the popup; nothing in this class clears it, so
        /// from then on SetLocation returns early and every later comment reuses the dragged spot.
        /// </summary>
        private Boolean mUsePersistedLocation = false;
        #endregion

        #region Constructors
        public CommentEditor()
        {
            InitializeComponent();
            mDefaultXaml = txtCommentText.richTextBox.Xaml;
        }
        #endregion

        #region Public Properties

        public AnnotationType AnnotationType
        {
            get { return (AnnotationType)GetValue(AnnotationTypeProperty); }
            set { SetValue(AnnotationTypeProperty, value); }
        }

        #endregion Public Properties

        #region Dependency Properties
        /// <summary>
        /// DependencyProperty AnnotationTypeProperty identifier.
        /// </summary>
        public static readonly DependencyProperty AnnotationTypeProperty = DependencyProperty.Register("AnnotationType", typeof(AnnotationType), typeof(CommentEditor), new PropertyMetadata(AnnotationType.None));
        #endregion

        #region Event Handlers
        private void btnSaveComment_Click(object sender, RoutedEventArgs e)
        {
            // Every branch below adds through ReviewPane.Review, so a pane without a review is
            // rejected before the text is touched.
            if (ReviewPane != null && ReviewPane.Review == null)
            {
                throw new InvalidOperationException("Review not set.");
            }
            //remove the leading { in the xaml which is added before a textbox gets the focus
            txtCommentText.Text = stripLeadingBrace(txtCommentText.Text);
            Comment comment = null;
            // A reply is made only when ParentComment is set and AnnotationType is None; with any
            // other type the type-specific branches win even if a parent is set.
            if (ParentComment != null && AnnotationType == AnnotationType.None)
            {
                comment = ReviewPane.Review.AddComment(ParentComment, txtCommentText.Text);
            }
            else if (AnnotationType == AnnotationType.Ink)
            {
                FirstFloor.Documents.Annotations.Storage.AnnotationStore annotationStore = ReviewPane.Resources["inkEditorAnnotationStore"] as FirstFloor.Documents.Annotations.Storage.AnnotationStore;
                // Takes the first annotation in the ink editor's store whose page equals the
                // viewer's current page; if none matches, comment stays null, yet the popup still
                // closes and CommentSaved still fires.
                foreach (FirstFloor.Documents.Annotations.Annotation ann in annotationStore)
                {
                    if ((ann as CustomAnnotations.Ink).PageNumber == ReviewPane.docViewer.PageNumber)
                    {
                        comment = ReviewPane.Review.AddComment(txtCommentText.Text, ann as CustomAnnotations.Ink);
                        break;
                    }
                }
            }
            else if (AnnotationType == AnnotationType.StickyNote)
            {
                // Sticky-note comments are tied to the current page number only, not to any
                // position on it.
                comment = ReviewPane.Review.AddComment(txtCommentText.Text, ReviewPane.docViewer.PageNumber);
            }
            else
            {
                //Selected text range
                if (ReviewPane.docViewer.Selection != null)
                {
                    // The live selection is passed along with AnnotationType, so a text comment
                    // covers exactly what the reviewer selected.
                    comment = ReviewPane.Review.AddComment(txtCommentText.Text, ReviewPane.docViewer.Selection, AnnotationType);
                }
                else
                {
                    //If nothing was selected, create the comment for the current page.
                    comment = ReviewPane.Review.AddComment(txtCommentText.Text, ReviewPane.docViewer.PageNumber);
                }
            }
            // Closing first means handlers see the editor already reset, ParentComment null and
            // IsOpen false; the local comment reference is unaffected.
            closePopup();
            if (CommentSaved != null)
                CommentSaved(this, new CommentSavedEventArgs(comment));
        }

        /// <summary>
        /// Removes leading brace from richtextbox xaml
        /// </summary>
        private String stripLeadingBrace(String xaml)
        {
            // Matches Text or text, optional spaces around =, the opening quote, optional spaces
            // and a brace; for example text = " {Hello becomes Text="Hello. Replace rewrites every
            // match, not just the first.
            System.Text.RegularExpressions.Regex exp = new System.Text.RegularExpressions.Regex("[tT]ext\\s*=\\s*\"" + "\\s*" + "\\{");
            xaml = exp.Replace(xaml, "Text=\"");
            return xaml;
        }

        private void btnCancelComment_Click(object sender, RoutedEventArgs e)
        {
            closePopup();
        }
        #endregion

        #region Private Methods
        private void closePopup()
        {
            // Clearing content and ParentComment means the next opening starts empty and is not a
            // reply unless a caller sets a parent again.
            txtCommentText.richTextBox.Xaml = RichEdit.DefaultXaml;
            ParentComment = null;
            IsOpen = false;
        }
        #endregion

        #region Public Properties
        public ReviewPane ReviewPane
        {
            get { return (ReviewPane)GetValue(ReviewPaneProperty); }
            set { SetValue(ReviewPaneProperty, value); }
        }
        #endregion
        #region Dependency Properties
        /// <summary>
        /// DependencyProperty ReviewPaneProperty identifier.
        /// </summary>
        public static readonly DependencyProperty ReviewPaneProperty = DependencyProperty.Register("ReviewPane", typeof(ReviewPane), typeof(CommentEditor), new PropertyMetadata((PropertyChangedCallback)null));
        #endregion

        #region Public Properties
        /// <summary>
        /// Parent comment
        /// </summary>
        public Comment ParentComment
        {
            get { return (Comment)GetValue(ParentCommentProperty); }
            set { SetValue(ParentCommentProperty, value); }
        }

        /// <summary>
        /// Indicates whether the popup is open or not.
        /// </summary>
        public Boolean IsOpen
        {
            get { return (Boolean)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }
        #endregion

        #region Dependency Properties
        /// <summary>
        /// DependencyProperty ParentCommentProperty identifier.
        /// </summary>
        public static readonly DependencyProperty ParentCommentProperty = DependencyProperty.Register("ParentComment", typeof(Comment), typeof(CommentEditor), new PropertyMetadata((PropertyChangedCallback)null));

        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(Boolean), typeof(CommentEditor),
                            new PropertyMetadata(false, OnIsOpenPropertyChanged));

        /// <summary>
        /// Changing IsOpen, from code or a binding, opens or closes the inner popup, so callers
        /// never touch puCommentsPanel directly.
        /// </summary>
        private static void OnIsOpenPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as CommentEditor).puCommentsPanel.IsOpen = (Boolean)e.NewValue;
        }
        #endregion

        #region Private Methods
        internal void SetLocation(FrameworkElement element)
        {
            //If the popup position has been moved using mouse then use the new position for subsequent annotation.
            if (mUsePersistedLocation)
                return;

            // Converts the element's top-left corner into root-visual coordinates, the same space
            // the popup offsets use.
            GeneralTransform transform = element.TransformToVisual(Application.Current.RootVisual);
            Point elementPosition = transform.Transform(new Point(0, 0));
            Double offsetY = elementPosition.Y;
            Double offsetX = elementPosition.X;

            // For a list, the editor goes 5 pixels to the right and is centred vertically: an
            // element at (100, 200) sized 300×400 with a 150-high editor gives offsets (405, 325).
            if (element is ListBox)
            {
                offsetX += element.ActualWidth + 5;
                offsetY += (element.ActualHeight / 2) - (this.ActualHeight / 2);
            }
            else
            {
                // Any other element is offset from its centre by half of the editor's ActualHeight
                // on both axes.
                offsetX += element.ActualWidth / 2 - this.ActualHeight / 2;
                offsetY += element.ActualHeight / 2 - this.ActualHeight / 2;
            }

            puCommentsPanel.HorizontalOffset = offsetX;
            puCommentsPanel.VerticalOffset = offsetY;
        }

        #endregion

        #region Drag Handlers
        #region Event Handlers
        private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Position is taken relative to the root (null), matching the popup's offsets.
            mHorizontalOffset = e.GetPosition(null).X - puCommentsPanel.HorizontalOffset;
            mVerticalOffset = e.GetPosition(null).Y - puCommentsPanel.VerticalOffset;
            mEditorDragInProgress = true;
            // Capturing on the whole control keeps MouseMove arriving even when a fast drag leaves
            // the handle.
            CaptureMouse();
        }

        private void StackPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            mEditorDragInProgress = false;
            // Release is needed or the control would keep swallowing mouse input after the drag.
            ReleaseMouseCapture();
        }

        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (mEditorDragInProgress)
            {
                // The plug-in content size bounds the drag so the popup cannot be pushed off the
                // visible area.
                Double screenWidth = Application.Current.Host.Content.ActualWidth;
                Double screenHeight = Application.Current.Host.Content.ActualHeight;
                Double x = e.GetPosition(null).X - mHorizontalOffset;
                Double y = e.GetPosition(null).Y - mVerticalOffset;
                // Each axis is checked on its own with strict bounds; with a host width of 1000
                // and a popup width of 300, x must lie between 0 and 700, so the popup can still
                // slide along one edge while the other axis is blocked.
                if (x > 0 && x < (screenWidth - puCommentsPanel.ActualWidth))
                {
                    puCommentsPanel.HorizontalOffset = x;
                    mUsePersistedLocation = true;
                }
                if (y > 0 && y < (screenHeight - puCommentsPanel.ActualHeight))
                {
                    puCommentsPanel.VerticalOffset = y;
                    mUsePersistedLocation = true;
                }
            }
        }
        #endregion Event Handlers
        #endregion

        /// <summary>
        /// A close request from the rich text box behaves exactly like Cancel: nothing is saved.
        /// </summary>
        private void txtCommentText_RequestCloseEditor(object sender, EventArgs e)
        {
            closePopup();
        }
    }
}
