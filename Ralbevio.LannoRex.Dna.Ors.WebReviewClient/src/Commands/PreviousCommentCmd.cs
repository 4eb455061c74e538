/*
 * Implements a command that steps the review pane's comment selection backwards. With nothing
 * selected it jumps to the last comment. Otherwise it moves the current item of the pane's
 * commentsSource view back by one.
 */
using System;
using Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Views;
using System.Windows.Input;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Commands
{
    public class PreviousCommentCmd : ICommand

    {

        #region Private Fields

        private ReviewPane mPane;

        #endregion

        #region Event Handlers



        public event EventHandler CanExecuteChanged;

        #endregion



        #region Constructors

        public PreviousCommentCmd(ReviewPane reviewPane)

        {

            mPane = reviewPane;

        }

        #endregion



        #region ICommand Members



        /// <summary>
        /// Always true, so bound controls stay enabled; Execute itself ignores a missing or empty
        /// review.
        /// </summary>
        public bool CanExecute(object parameter)

        {

            return true;

        }



        public void Execute(object parameter)

        {

            if (mPane.Review == null || mPane.Review.Comments.Count == 0)
                return;



            if (mPane.SelectedComment == null)

            {

                // Selecting the last comment gives a starting point, so the first press walks back
                // from the end.
                mPane.SelectedComment = mPane.Review.Comments[mPane.Review.Comments.Count - 1];
                return;
            }



            CollectionViewSource listSource = mPane.Resources["commentsSource"] as CollectionViewSource;

            // At the first item, MoveCurrentToPrevious moves the view to the before-first position
            // rather than wrapping.
            listSource.View.MoveCurrentToPrevious();

        }



        #endregion
    }
}
