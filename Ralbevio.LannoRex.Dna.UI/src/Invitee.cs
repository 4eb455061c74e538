/*
 * Extends the review page's invitee with a lock flag that raises its own change notification, so
 * bindings can react to whether the entry is locked.
 */
using Ralbevio.LannoRex.Dna.Ors;

namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// Represents an invitee that can be locked.
    /// </summary>
    internal class Invitee : Ors.ReviewInvitePage.Invitee
    {
        private bool mIsLocked;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Invitee" /> class.
        /// </summary>
        public Invitee() { }
        /// <summary>
        /// Initializes a new instance of the <see cref="Invitee" /> class.
        /// </summary>
        /// <param name="invitee">The invitee.</param>
        public Invitee(OrsInvitee invitee) : base(invitee) { }

        #endregion

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Invitee" /> is locked.
        /// </summary>
        /// <value><c>true</c> if locked; otherwise, <c>false</c>.</value>
        public bool IsLocked
        {
            get { return mIsLocked; }
            // Unlike the base properties, this setter always raises IsLocked, even when the value
            // does not change.
            set
            {
                mIsLocked = value;
                OnPropertyChanged("IsLocked");
            }
        }
    }
}
