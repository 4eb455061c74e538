namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Commands
{
    using System;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Command used to execute the delete comment action.
    /// </summary>
    public class DeleteCommentCmd : ICommand
    {
        /// <summary>
        /// Review object from which the comment is deleted.
        /// </summary>
        private ReviewModel mReview;

        /// <summary>
        /// Occurs when changes occur that affect whether the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Initializes a new instance of the DeleteCommentCmd class.
        /// </summary>
        /// <param name="review">The review from which comments are deleted.</param>
        public DeleteCommentCmd(ReviewModel review)
        {
            if (review == null)
            {
                throw new ArgumentOutOfRangeException("review");
            }
            else
            {
                this.mReview = review;
                this.mReview.Comments.CollectionChanged += new NotifyCollectionChangedEventHandler(this.Comments_CollectionChanged);
                ((INotifyPropertyChanged)this.mReview.Comments).PropertyChanged += this.DeleteCommentCmd_PropertyChanged;
            }
        }

        /// <summary>
        /// Handles the PropertyChanged event of the Comments in the Review object.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void DeleteCommentCmd_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsSending")
            {
                if (this.CanExecuteChanged != null)
                {
                    this.CanExecuteChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Handles the CollectionChanged event of the Comments in the Review object.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Collections.Specialized.NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void Comments_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.CanExecuteChanged != null)
            {
                this.CanExecuteChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Determines whether [the specified parameter] can execute the command.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        /// <c>true</c> if this instance can execute the specified parameter; otherwise, <c>false</c>.
        /// </returns>
        public bool CanExecute(object parameter)
        {
            Comment comment = parameter as Comment;
           
            if (this.mReview.IsReadOnly == true)
            {
                return false; // Always false if review is read-only.
            }

            if (this.mReview.Comments.IsSending == true)
            {
                return false; // Cannot delete comment while sending comments.
            }

            if ((comment != null) && (comment.Reviewer.Email == this.mReview.CurrentReviewer))
            {
                foreach (var childComment in comment.SubComments)
                {
                    if (childComment.Reviewer.Email != this.mReview.CurrentReviewer)
                    {
                        return false; // There is another users reply - deletion invalid.
                    }
                }

                return true; // Comment being deleted owned by current user.
            }

            return false;
        }

        /// <summary>
        /// Executes the command, if confirmed with OK deletes the comment.
        /// </summary>
        /// <param name="parameter">The comment to delete.</param>
        public void Execute(object parameter)
        {
            Comment comment = parameter as Comment;

            if ((comment != null) && (MessageBoxResult.OK == MessageBox.Show("Are you sure you want to delete this comment", "Delete Comment", MessageBoxButton.OKCancel)))
            {                               
                if (comment.Parent != null)
                {
                    this.mReview.Comments.RemoveSubComment(comment);
                }
                else
                {
                    this.mReview.Comments.Remove(comment);
                }
            }
        }
    }
}
