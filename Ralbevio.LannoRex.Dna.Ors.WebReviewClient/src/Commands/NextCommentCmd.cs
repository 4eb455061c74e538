/*
 * Command that moves the review pane to the next comment. With no comment selected it selects the
 * first one; otherwise it advances the current item of the pane's comments view resource. It is
 * always enabled and does nothing when the review has no comments.
 */
using System;
using System.Windows.Input;
using Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Views;
using System.Windows;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Commands
{
	public class NextCommentCmd : ICommand
	{
		ReviewPane mPane;
		public event EventHandler CanExecuteChanged;

		public NextCommentCmd( ReviewPane reviewPane )
		{
			mPane = reviewPane;
		}
		#region ICommand Members

		public bool CanExecute( object parameter )
		{
			return true;
		}

		public void Execute( object parameter )
		{
			if ( mPane.Review == null || mPane.Review.Comments.Count == 0 )
			{
				return;
			}

			if ( mPane.SelectedComment == null )
			{
				mPane.SelectedComment = mPane.Review.Comments[0];
			}
			else
			{
				// Advancing the view rather than the list follows the view's own sort and filter
				// order.
				CollectionViewSource cvs = mPane.Resources[ "commentsSource" ] as CollectionViewSource;
				cvs.View.MoveCurrentToNext();
			}
		}

		#endregion
	}
}
