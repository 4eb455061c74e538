/*
 * Builds the reviewer list for an online review from the project's saved contacts and lets the
 * user add, remove and check or uncheck reviewers. OnShowing fills mAvailableInvitees once. The
 * button handlers edit that collection and record additions and removals in two pending lists.
 * Moving to the next page or finishing first rejects more than twenty checked reviewers. It then
 * calls transferInvitees, which rebuilds the review's reviewer list from the checked entries and
 * applies the pending changes to the project's saved contacts. Invitee wraps one contact with
 * change notification, so the bound list refreshes when a check box or field changes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Ralbevio.LannoRex.Dna.Ors;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.ComponentModel;

namespace Ralbevio.LannoRex.Dna.UI.Ors
{
    /// <summary>
    /// Interaction logic for ReviewInvitePage.xaml
    /// </summary>
    internal partial class ReviewInvitePage : WizardPage
    {
        /// <summary>
        /// Reviewers created with the add button during this visit, waiting to be saved as project
        /// contacts by transferInvitees.
        /// </summary>
        private List<Invitee> mAddedInvitees;
        /// <summary>
        /// Reviewers taken off the list, waiting for transferInvitees to delete the matching saved
        /// contacts.
        /// </summary>
        private List<Invitee> mRemovedInvitees;
        private ObservableCollection<Invitee> mAvailableInvitees;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReviewInvitePage"/> class.
        /// </summary>
        public ReviewInvitePage()
        {
            InitializeComponent();
            mAvailableInvitees = new ObservableCollection<Invitee>();
            mAddedInvitees = new List<Invitee>();
            mRemovedInvitees = new List<Invitee>();

            // All navigation starts enabled; the twenty-reviewer limit is enforced in
            // OnMovingToNextPage and OnFinishing instead.
            this.CanMoveToNextPage = true;
            this.CanMoveToPreviousPage = true;
            this.CanFinish = true;
        }

        /// <summary>
        /// Handles the Showing event of the Page control.
        /// This is called prior to this page being shown.
        /// </summary>
        /// <param name="e">EventArgs containing event data.</param>
        protected override void OnShowing(EventArgs e)
        {
            // Loading only into an empty collection means that returning to this page keeps the
            // user's unsaved checks and additions instead of reloading the saved contacts.
            if (SharedData["Ctx"] != null && mAvailableInvitees.Count == 0)
            {
                foreach (OrsInvitee oi in (SharedData["Ctx"] as ApplicationContext).Project.OrsInvitees)
                    mAvailableInvitees.Add(new Invitee(oi));
            }

            // The list is bound directly to the observable collection, so later Add and Remove
            // calls show up without rebinding.
            lstInvitees.ItemsSource = mAvailableInvitees;
        }

        /// <summary>
        /// Called just before moving to the next page.
        /// Data validation for this page is done here.
        /// Always call the event first thing, it will validate all data.
        /// </summary>
        /// <param name="e">The <see cref="Ralbevio.LannoRex.Dna.UI.GetPageEventArgs"/> instance containing the event data.</param>
        protected override void OnMovingToNextPage(GetPageEventArgs e)
        {
            // Check that we have no more than 20 invitees
            // if we do, breakout as there is nothing to save at the moment.
            if (checkInviteeCount())
                return;

            // Save changes to persisted invitees.
            transferInvitees();

            // The next page is picked only after validation and transfer have succeeded.
            e.Page = GetPage<InviteNotePage>();
            base.OnMovingToNextPage(e);
        }

        /// <summary>
        /// Rebuilds the review's reviewers from the checked entries, then applies the pending
        /// additions and removals to the project; both pending lists are emptied afterwards.
        /// </summary>
        private void transferInvitees()
        {
            OnlineReview review = (OnlineReview)SharedData["Review"];
            ApplicationContext ctx = (ApplicationContext)SharedData["Ctx"];

            // Transfer reviewers.
            review.Invitees.Clear();

            // Unchecked entries stay on the page but are left out of review.Invitees, which was
            // cleared just above.
            foreach (Invitee i in mAvailableInvitees)
            {
                if (i.IsChecked)
                {
                    Reviewer reviewer = new Reviewer(i.Name, i.Email, false);
                    review.Invitees.Add(reviewer);
                }
            }

            // Persist invitees.
            // Add invitees from review to ORS invitees.
            foreach (Invitee i in mAddedInvitees)
            {
                // Every added reviewer is saved as a project contact, whether or not it is still
                // checked.
                OrsInvitee oi = new OrsInvitee(ctx.Project, true);
                oi.Name = i.Name;
                oi.Email = i.Email;

                ctx.Project.AddOrsInvitee(oi);
            }
            // Clearing prevents a second transfer, for example next-page and then finish, from
            // saving the same contacts twice.
            mAddedInvitees.Clear();

            // Check for invitees to be removed from review. 
            // If these invitees have been persisted, then remove them from the ORS invitees.
            foreach (Invitee i in mRemovedInvitees)
            {
                // Only entries loaded from a saved contact carry a nonzero GlobalId; reviewers
                // added on this page keep the default 0 and are matched by email instead.
                if (i.GlobalId > 0)
                {
                    ctx.Project.RemoveOrsInvitee(ctx.Project.OrsInvitees.GetById(i.GlobalId));
                }
                else
                {
                    OrsInvitee saved = null;
                    foreach (OrsInvitee oi in ctx.Project.OrsInvitees)
                    {
                        if (String.Equals(oi.Email, i.Email, StringComparison.OrdinalIgnoreCase))
                            saved = oi;
                    }
                    if (saved != null)
                        ctx.Project.RemoveOrsInvitee(saved);
                }
            }
            // Cleared for the same reason as mAddedInvitees, so that a removal is applied only
            // once.
            mRemovedInvitees.Clear();
        }

        /// <summary>
        /// Called just before returning back to the previous page.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected override void OnMovingToPreviousPage(EventArgs e)
        {
            // No limit check or transfer happens when going back; edits stay in mAvailableInvitees
            // and are saved on a later next or finish.
            base.OnMovingToPreviousPage(e);
        }

        /// <summary>
        /// Called just before finishing the wizard.
        /// </summary>
        /// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
        protected override void OnFinishing(CancelEventArgs e)
        {
            // Check that we have no more than 20 invitees
            // if we do, breakout as there is nothing to save at the moment.
            if (checkInviteeCount())
            {
                // Cancelling keeps the wizard open so the user can uncheck reviewers.
                e.Cancel = true;
                return;
            }

            // Save changes to persisted invitees.
            transferInvitees();

            base.OnFinishing(e);
        }


        /// <summary>
        /// Returns true when the limit is exceeded, after warning the user. For example, 21 checked
        /// entries show the message and return true, while exactly 20 return false.
        /// </summary>
        private bool checkInviteeCount()
        {
            // Check that we have no more than 20 invitees
            // if we do, breakout as there is nothing to save at the moment.
            int checkedInvitees = 0;
            foreach (Invitee i in mAvailableInvitees)
            {
                if (i.IsChecked)
                    checkedInvitees++;
            }
            if (checkedInvitees > 20)
            {
                MessageBox.Show("The maximum of twenty reviewers has been exceeded.", "Limit Exceeded", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return true;
            }

            return false;
        }

        private void btnAddReviewer_Click(object sender, RoutedEventArgs e)
        {
            ApplicationContext ctx = (ApplicationContext)SharedData["Ctx"];

            // A new reviewer starts checked, so it is included in the review as soon as it is
            // added.
            Invitee newReviewer = new Invitee() { IsChecked = true };

            AddReviewerDialog dlg = new AddReviewerDialog();
            dlg.DataContext = newReviewer;

            // Without an application context no dialog is shown and nothing is added.
            if (ctx != null)
            {
                if (ctx.ShowDialog(dlg) == true)
                {
                    Invitee i;
                    for (int j = 0; j < mAvailableInvitees.Count; j++)
                    {
                        i = mAvailableInvitees[j];
                        // Emails are compared case-insensitively. If an entry already has the same
                        // address, that entry is checked and selected, and the new one is
                        // discarded instead of being added twice.
                        if (i.Email.ToLowerInvariant() == newReviewer.Email.ToLowerInvariant())
                        {
                            i.IsChecked = true;
                            lstInvitees.SelectedItem = i;
                            return;
                        }
                    }

                    // Goes on both lists: onto the page for display and into the pending additions
                    // for saving.
                    mAvailableInvitees.Add(newReviewer);
                    mAddedInvitees.Add(newReviewer);
                }
            }
        }

        private void btnRemoveReviewer_Click(object sender, RoutedEventArgs e)
        {
            // Records the removal before taking the entry off the page, so transferInvitees can
            // still read its GlobalId.
            Invitee selected = (Invitee)lstInvitees.SelectedItem;
            if (selected == null)
                return;
            // Reviewers not yet saved only leave the pending additions.
            if (!mAddedInvitees.Remove(selected))
                mRemovedInvitees.Add(selected);
            mAvailableInvitees.Remove(selected);
        }

        private void btnAll_Click(object sender, RoutedEventArgs e)
        {
            // Each change raises IsChecked notifications, so the bound check boxes update.
            foreach (Invitee i in mAvailableInvitees)
            {
                i.IsChecked = true;
            }
        }

        private void btnNone_Click(object sender, RoutedEventArgs e)
        {
            // Unchecked entries stay listed; they are only left out when the review's reviewers
            // are rebuilt.
            foreach (Invitee i in mAvailableInvitees)
            {
                i.IsChecked = false;
            }
        }

        /// <summary>
        /// Bindable view of one reviewer, holding a name, email, check state and the id of the
        /// saved contact it came from.
        /// </summary>
        internal class Invitee : INotifyPropertyChanged
        {
            private string mName;
            private string mEmail;
            private bool mIsChecked;
            private long mGlobalId;

            public Invitee() { }
            public Invitee(OrsInvitee globalInvitee)
            {
                mName = globalInvitee.Name;
                mEmail = globalInvitee.Email;
                // Keeps the saved contact's Id so that a later removal can find that contact
                // again.
                mGlobalId = globalInvitee.Id;
            }

            public string Name
            {
                get { return mName; }
                set
                {
                    // Also raises IsValid, because validity depends on both the name and the
                    // email.
                    if (mName != value)
                    {
                        mName = value;
                        OnPropertyChanged("Name");
                        OnPropertyChanged("IsValid");
                    }
                }
            }

            public string Email
            {
                get { return mEmail; }
                set
                {
                    if (mEmail != value)
                    {
                        if (!String.IsNullOrEmpty(value)
                            && !Regex.IsMatch(value.Trim(), @"^[a-zA-Z0-9\.\-_]+@([a-zA-Z0-9\.\-_]+\.)+[a-zA-Z0-9]{2,4}$"))
                        {
                            throw new ArgumentException("Invalid Email Address.");
                        }

                        // The trimmed address is stored, so leading and trailing spaces never
                        // reach the duplicate check or the saved contact.
                        mEmail = value.Trim();
                        OnPropertyChanged("Email");
                        OnPropertyChanged("IsValid");
                    }
                }
            }

            public bool IsChecked
            {
                get { return mIsChecked; }
                set
                {
                    if (mIsChecked != value)
                    {
                        mIsChecked = value;
                        OnPropertyChanged("IsChecked");
                    }
                }
            }

            public long GlobalId
            {
                get { return mGlobalId; }
            }

            /// <summary>
            /// True only when both the name and the email are non-empty.
            /// </summary>
            public bool IsValid
            {
                get { return !String.IsNullOrEmpty(mName) && !String.IsNullOrEmpty(mEmail); }
            }
            /// <summary>
            /// Formats as "name (email)" using the current culture.
            /// </summary>
            public string DisplayString
            {
                get { return String.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} ({1})", mName, mEmail); }
            }

            #region INotifyPropertyChanged Members
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Copies nothing; raises the event only when at least one handler is attached.
            /// </summary>
            protected void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            #endregion
        }
    }
}
