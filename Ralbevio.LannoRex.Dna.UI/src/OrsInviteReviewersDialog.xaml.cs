/*
 * Lets the user pick reviewers from a working copy of the project's contacts, then reports how
 * that pick differs from the review's current reviewers. The constructor wraps each project
 * contact in an Invitee row. SetCurrentReviewers then marks rows that are already reviewers as
 * locked and checked. Locked rows cannot be removed, and All and None leave them alone. Every list
 * change or IsChecked change re-runs enableOkButton. OK first writes added and removed contacts
 * back to the project, then fills NewReviewers and DeletedReviewers, so those lists hold results
 * only after OK.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Ralbevio.LannoRex.Dna.Ors;
using Ralbevio.LannoRex.Dna.UI.Ors;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Interaction logic for OrsInviteReviewersDialog.xaml
	/// </summary>
	internal partial class OrsInviteReviewersDialog : Window, IWeakEventListener
	{
		private List<Invitee> mAddedInvitees;
		private List<Invitee> mRemovedInvitees;
		private List<Reviewer> mNewReviewers;
		private List<Reviewer> mDeletedReviewers;
		private ApplicationContext mContext;
		private ObservableCollection<Invitee> mAvailableInvitees;

		public OrsInviteReviewersDialog( ApplicationContext context )
		{
			InitializeComponent();
			mContext = context;
			mAvailableInvitees = new ObservableCollection<Invitee>();
			mNewReviewers = new List<Reviewer>();
			mDeletedReviewers = new List<Reviewer>();
			mAddedInvitees = new List<Invitee>();
			mRemovedInvitees = new List<Invitee>();
			mAvailableInvitees.CollectionChanged += new NotifyCollectionChangedEventHandler( mAvailableInvitees_CollectionChanged );
			foreach ( OrsInvitee invitee in context.Project.OrsInvitees )
			{
				Invitee copiedInvitee = new Invitee( invitee );
				// Each row gets a weak IsChecked listener so checkbox clicks reach
				// ReceiveWeakEvent without the event manager keeping this dialog alive through the
				// rows.
				PropertyChangedEventManager.AddListener( copiedInvitee, this, "IsChecked" );
				mAvailableInvitees.Add( copiedInvitee );
			}
			lstInvitees.ItemsSource = mAvailableInvitees;
		}

		public void SetCurrentReviewers( OnlineReview review )
		{
			bool localContains = false;
			foreach ( Reviewer reviewer in review.Invitees )
			{
				localContains = false;
				foreach ( Invitee invitee in mAvailableInvitees )
				{
					if ( invitee.Email.ToLowerInvariant() == reviewer.Email.ToLowerInvariant() )
					{
						// reviewer is in the set and should be locked
						invitee.IsLocked = true;
						invitee.IsChecked = true;
						localContains = true;
						break;
					}
				}
				// they might need to be added
				if ( !localContains )
				{
					// A reviewer who is not among the project's contacts becomes a locked row but
					// is not put in mAddedInvitees, so OK does not save it as a contact.
					Invitee invitee = new Invitee() { Name = reviewer.Name, Email = reviewer.Email, IsChecked = true, IsLocked = true };
					PropertyChangedEventManager.AddListener( invitee, this, "IsChecked" );
					mAvailableInvitees.Add( invitee );
				}
			}
		}

		public List<Reviewer> NewReviewers
		{
			get
			{
				return mNewReviewers;
			}
		}
		public List<Reviewer> DeletedReviewers
		{
			get
			{
				return mDeletedReviewers;
			}
		}

		private void mAvailableInvitees_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
		{
			enableOkButton();
		}

		/// <summary>
		/// OK is enabled only when something would change and no more than 20 rows are checked,
		/// locked rows included. A change is an unlocked checked row (a new reviewer) or a locked
		/// unchecked row (a dropped reviewer). Example: 5 locked checked rows plus 16 new checked
		/// rows give 21, so OK stays disabled.
		/// </summary>
		private void enableOkButton()
		{
			bool enableOk = false;
			int checkedCount = 0;
			foreach ( Invitee invitee in mAvailableInvitees )
			{
				if ( invitee.IsChecked )
				{
					checkedCount++;
				}
				if ( invitee.IsChecked && !invitee.IsLocked )
				{
					enableOk = true;
				}
				if ( invitee.IsLocked && !invitee.IsChecked )
				{
					enableOk = true;
				}
			}
			if ( checkedCount > 20 )
			{
				enableOk = false;
			}
			btnOk.IsEnabled = enableOk;
		}

		private void btnAddReviewer_Click( object sender, RoutedEventArgs e )
		{
			// Starts checked so the contact becomes a new reviewer if OK is pressed.
			Invitee newInvitee = new Invitee() { IsChecked = true };
			AddReviewerDialog dialog = new AddReviewerDialog();
			dialog.DataContext = newInvitee;
			if ( mContext != null )
			{
				if ( mContext.ShowDialog( dialog ) == true )
				{
					// If the email is already listed, ignoring case, the existing row is checked
					// and selected instead, and the entered contact is dropped, so no duplicate
					// row appears.
					foreach ( Invitee invitee in mAvailableInvitees )
					{
						if ( invitee.Email.ToLowerInvariant() == newInvitee.Email.ToLowerInvariant() )
						{
							invitee.IsChecked = true;
							lstInvitees.SelectedItem = invitee;
							return;
						}
					}
					PropertyChangedEventManager.AddListener( newInvitee, this, "IsChecked" );
					mAvailableInvitees.Add( newInvitee );
					// Recorded so OK saves it to the project as a new contact.
					mAddedInvitees.Add( newInvitee );
				}
			}
		}

		private void btnRemoveReviewer_Click( object sender, RoutedEventArgs e )
		{
			// Locked rows are current reviewers and stay in the list; unchecking them is the only
			// way to drop them.
			if ( lstInvitees.SelectedItem != null && !( ( (Invitee)lstInvitees.SelectedItem ).IsLocked ) )
			{
				if ( !mAddedInvitees.Remove( (Invitee)lstInvitees.SelectedItem ) )
				{
					mRemovedInvitees.Add( (Invitee)lstInvitees.SelectedItem );
				}
				// The listener is detached before the row leaves the list, so the removed row can
				// no longer change the OK button.
				PropertyChangedEventManager.RemoveListener( ( (Invitee)lstInvitees.SelectedItem ), this, "IsChecked" );
				mAvailableInvitees.Remove( (Invitee)lstInvitees.SelectedItem );
			}
		}

		private void btnAll_Click( object sender, RoutedEventArgs e )
		{
			foreach ( Invitee invitee in mAvailableInvitees )
			{
				if ( !invitee.IsLocked )
				{
					invitee.IsChecked = true;
				}
			}
		}

		private void btnNone_Click( object sender, RoutedEventArgs e )
		{
			foreach ( Invitee invitee in mAvailableInvitees )
			{
				if ( !invitee.IsLocked )
				{
					invitee.IsChecked = false;
				}
			}
		}

		private void btnCancel_Click( object sender, RoutedEventArgs e )
		{
			DialogResult = false;
			Close();
		}

		private void btnOk_Click( object sender, RoutedEventArgs e )
		{
			DialogResult = true;
			// add and remove OrsInvitees
			foreach ( Invitee invitee in mAddedInvitees )
			{
				OrsInvitee newInvitee = new OrsInvitee( mContext.Project, true );
				newInvitee.Name = invitee.Name;
				newInvitee.Email = invitee.Email;
				mContext.Project.AddOrsInvitee( newInvitee );
			}
			foreach ( Invitee invitee in mRemovedInvitees )
			{
				// A contact is removed only if the project still holds one with this GlobalId;
				// other contacts are skipped.
				if ( mContext.Project.OrsInvitees.ContainsId( invitee.GlobalId ) )
				{
					mContext.Project.RemoveOrsInvitee( mContext.Project.OrsInvitees.GetById( invitee.GlobalId ) );
				}
			}
			// Runs after the project update and reads the final check state of every row, not the
			// added and removed lists.
			transferInvitees();
			Close();
		}

		/// <summary>
		/// The result follows the same two rules as enableOkButton, so OK is only enabled when at
		/// least one of these lists will get an entry.
		/// </summary>
		private void transferInvitees()
		{
			// fill the Invitees list with only the checked, and not locked... and the locked but not checked.
			mNewReviewers.Clear();
			Reviewer newReviewer;
			Reviewer deletedReviewer;
			foreach ( Invitee invitee in mAvailableInvitees )
			{
				if ( invitee.IsChecked && !invitee.IsLocked )
				{
					newReviewer = new Reviewer( invitee.Name, invitee.Email, false );
					mNewReviewers.Add( newReviewer );
				}
				if ( !invitee.IsChecked && invitee.IsLocked )
				{
					deletedReviewer = new Reviewer( invitee.Name, invitee.Email, false );
					mDeletedReviewers.Add( deletedReviewer );
				}
			}
		}

		public bool ReceiveWeakEvent( Type managerType, object sender, EventArgs e )
		{
			// Only IsChecked changes sent by Invitee rows re-evaluate the OK button; every event
			// is reported as handled.
			if ( managerType == typeof( PropertyChangedEventManager ) )
			{
				Invitee reviewer = sender as Invitee;
				if ( reviewer != null )
				{
					enableOkButton();
				}
			}
			return true;
		}

		private void Window_Closed( object sender, EventArgs e )
		{
			// Detaches the listener of every remaining row so the event manager no longer holds
			// entries for this dialog.
			foreach ( Invitee invitee in mAvailableInvitees )
			{
				PropertyChangedEventManager.RemoveListener( invitee, this, "IsChecked" );
			}
		}
	}
}
