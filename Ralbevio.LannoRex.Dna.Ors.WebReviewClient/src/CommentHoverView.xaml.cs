/*
 * Shows a comment in a hover popup (Note) and offers a button to add a reply to it. The mouse-over
 * flag decides closing: leaving the box closes the note at once, while CloseNote closes it only
 * when the pointer is not over the box. On opening, the note's NoteOffset is shifted so the popup
 * stays inside the document viewer. The reply button walks up the visual tree to the ReviewPane,
 * selects this comment and runs AddSubCommentCmd on it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Commands;
using Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Views;

namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient
{
    public partial class CommentHoverView : UserControl
    {
        #region Dependency Properties
        /// <summary>
        /// DependencyProperty NoteOffsetProperty identifier.
        /// </summary>
        public static readonly DependencyProperty NoteOffsetProperty = DependencyProperty.Register("NoteOffset", typeof(Thickness), typeof(CommentHoverView), new PropertyMetadata(new Thickness()));

        public static readonly DependencyProperty CommentProperty = DependencyProperty.Register("Comment", typeof(Comment), typeof(CommentHoverView), new PropertyMetadata((PropertyChangedCallback)null));
        #endregion
        #region Private Fields
        private Boolean mMouseIsOver = false;
        #endregion
        #region Constructors
        public CommentHoverView()
        {
            InitializeComponent();
            // Bindings without an explicit source resolve against this control's own Comment and
            // NoteOffset properties.
            this.DataContext = this;
        }
        #endregion
        #region Event Handlers

        private void Box_MouseEnter(object sender, MouseEventArgs e)
        {
            mMouseIsOver = true;
        }

        private void Box_MouseLeave(object sender, MouseEventArgs e)
        {
            mMouseIsOver = false;
            Note.IsOpen = false;
        }


        #endregion
        #region Public Properties

        public void CloseNote()
        {
            // A close requested from outside is ignored while the pointer is on the box, so moving
            // onto the popup keeps it open.
            if (!mMouseIsOver)
                Note.IsOpen = false;
        }
        public Thickness NoteOffset
        {
            get { return (Thickness)GetValue(NoteOffsetProperty); }
            set { SetValue(NoteOffsetProperty, value); }
        }

        public Comment Comment
        {
            get { return (Comment)GetValue(CommentProperty); }
            set { SetValue(CommentProperty, value); }
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// Recursive climb that starts at the parent, so the item itself is never tested; it
        /// returns null when no ReviewPane is above it.
        /// </summary>
        private DependencyObject findReviewPane(DependencyObject item)
        {
            DependencyObject parent = VisualTreeHelper.GetParent(item);
            if (parent == null)
            {
                return null;
            }
            else if (parent is ReviewPane)
            {
                return parent;
            }
            else
            {
                return findReviewPane(parent);
            }
        }

        private void AddSubComment_Click(object sender, RoutedEventArgs e)
        {
            ReviewPane reviewPane = findReviewPane(this) as ReviewPane;
            if (reviewPane != null)
            {
                // The comment is made the pane's selection before the command runs, and is also
                // passed as the command's parameter.
                reviewPane.SelectedComment = this.Comment;
                AddSubCommentCmd cmd = new AddSubCommentCmd(findReviewPane(this) as ReviewPane);
                cmd.Execute(this.Comment);
            }
        }

        #endregion

        private void Note_Opened(object sender, EventArgs e)
        {
            ReviewPane reviewPane = findReviewPane(this) as ReviewPane;
            // Forces layout so popupBorder's ActualWidth and ActualHeight reflect the content
            // before they are measured below.
            UpdateLayout();
            if (reviewPane != null)
            {
                // The reply button is disabled for read-only reviews each time the note opens.
                btnSubComment.IsEnabled = !reviewPane.Review.IsReadOnly;
                //Any adjustment required if the popup will displayed outside the visible area, 
                //causing it to disappear from the view
                Double top = NoteOffset.Top;
                // If the note would run past the viewer's bottom, it flips above the anchor: top
                // 500, height 200 and viewer 600 give 700 > 600, so top becomes 295.
                if (top + popupBorder.ActualHeight > reviewPane.docViewer.ActualHeight)
                {
                    top = top - popupBorder.ActualHeight - 5;
                }
                Double left = NoteOffset.Left;
                if (left + popupBorder.ActualWidth > reviewPane.docViewer.ActualWidth)
                {
                    left = left - popupBorder.ActualWidth - 5;
                    // Flipping left is clamped at 0 so the note never starts left of the viewer.
                    if (left < 0) left = 0;
                }
                // The adjustment starts from whatever NoteOffset currently holds, so callers set
                // the anchor offset before each opening.
                NoteOffset = new Thickness(left, top, 0, 0);
            }
        }
    }
}
