namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient.CustomAnnotations
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using FirstFloor.Documents;
    using FirstFloor.Documents.Annotations;
    using Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Views;

    public partial class FixedPageComment : UserControl
    {
        private bool mMouseIsOver;
        private Point mMousePosition;
        private DispatcherTimer mCloseTimer;
        private DispatcherTimer mOpenTimer;
        private string mCommentToken;

        /// <summary>
        /// Initializes a new instance of the FixedPageComment class.
        /// </summary>
        /// <param name="targetBox">The bounds of the comment based upon the fixed page coordinates.</param>
        /// <param name="page">Fixed page object the comment will be added to.</param>
        /// <param name="annotation">Annotation object containing the comment text.</param>
        public FixedPageComment(Rect targetBox, FixedPage page, FirstFloor.Documents.Annotations.Annotation annotation)
        {
            this.InitializeComponent();

            this.mCloseTimer = new DispatcherTimer();
            this.mCloseTimer.Interval = new TimeSpan(0, 0, 0, 0, 250);
            this.mCloseTimer.Tick +=new EventHandler(this.mCloseTimer_Tick);

            this.mOpenTimer = new DispatcherTimer();
            this.mOpenTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            this.mOpenTimer.Tick += new EventHandler(this.mOpenTimer_Tick);                
   
            this.Margin = new Thickness(targetBox.Left, targetBox.Top, 0, 0);
            this.TargetBox.Height = targetBox.Bottom - targetBox.Top;
            this.TargetBox.Width = targetBox.Right - targetBox.Left;
           
            this.mCommentToken = annotation.Authors[0];
        }
       
        /// <summary>
        /// Handles the Tick event of the mOpenTimer control showing the comment in the comment pane.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void mOpenTimer_Tick(object sender, EventArgs e)
        {
            if (this.mMouseIsOver == true)
            {
                var pane = ReviewPane.FindReviewPane(this) as ReviewPane;
                if (pane != null)
                {
                    pane.OpenFixedPageComment(this.mMousePosition, this.mCommentToken);
                }
            }

            this.mOpenTimer.Stop();
        }

        /// <summary>
        /// Handles the Tick event of the mCloseTimer control forces the fixed page comment to close the comment pane if the mouse is not over the comment target box.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void mCloseTimer_Tick(object sender, EventArgs e)
        {
            if (this.mMouseIsOver == false)
            {
                var pane = ReviewPane.FindReviewPane(this) as ReviewPane;
                if (pane != null)
                {
                    pane.CloseFixedPageComment();
                }
                this.Cursor = Cursors.None;
                this.mCloseTimer.Stop();
            }
        }

        /// <summary>
        /// Handles the MouseEnter event of the Box control and opens the comment pane if in focus for half a second.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        private void Box_MouseEnter(object sender, MouseEventArgs e)
        {
            this.mMouseIsOver = true;
            this.mMousePosition = e.GetPosition((ReviewPane.FindReviewPane(this) as ReviewPane).docViewer);
            this.mOpenTimer.Start();
            this.Cursor = Cursors.Hand;
        }

        /// <summary>
        /// Handles the MouseLeave event of the Box control and close the comment pane if the mouse has left the control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        private void Box_MouseLeave(object sender, MouseEventArgs e)
        {
            this.mMouseIsOver = false;
            this.Cursor = Cursors.None;
            this.mCloseTimer.Start();
        }

        /// <summary>
        /// Handles the MouseLeftButtonUp event of the target box scrolls the comment into view when clicked.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void target_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ReviewPane pane = ReviewPane.FindReviewPane(this) as ReviewPane;

            if (pane == null)
            {
                return;
            }

            this.mOpenTimer.Stop();
            pane.SelectCommentFromToken(this.mCommentToken);
        }
    }
}
