/*
 * Holds the single shared record of the signed-in review account for the whole process, exposed
 * through Instance, so every caller and data binding reads and changes the same object. Name and
 * Email can be set from anywhere and mark the record dirty when they change. The review limit,
 * expiry, validation state and IsDirty itself can only be set inside this assembly. Each change
 * raises PropertyChanged so bound views refresh.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Ralbevio.LannoRex.Dna.Ors
{
	public class OrsAccountInfo : INotifyPropertyChanged
	{
		private OrsAccountInfo()
		{
			mActiveReviews = new ObservableCollection<OrsActiveReview>();
		}
		/// <summary>
		/// Created eagerly when the type is first used, and the private constructor stops a second
		/// instance from being made.
		/// </summary>
		private static OrsAccountInfo mInstance = new OrsAccountInfo();
		public static OrsAccountInfo Instance
		{
			get { return mInstance; }
		}

		private string mName;
		public string Name
		{
			get { return mName; }
			set
			{
				if (mName != value)
				{
					mName = value;
					OnPropertyChanged( "Name" );
					// Set after the Name event, so handlers of that event still see the old
					// IsDirty value.
					IsDirty = true;
				}
			}
		}

		private string mEmail;
		public string Email
		{
			get { return mEmail; }
			set
			{
				if (mEmail != value)
				{
					mEmail = value;
					OnPropertyChanged( "Email" );
					IsDirty = true;
				}
			}
		}

		private bool mIsDirty;
		public bool IsDirty
		{
			get { return mIsDirty; }
			internal set
			{
				mIsDirty = value;
				OnPropertyChanged( "IsDirty" );
			}
		}

		private int mReviewLimit;
		public int ReviewLimit
		{
			get { return mReviewLimit; }
			internal set
			{
				mReviewLimit = value;
				OnPropertyChanged( "ReviewLimit" );
			}
		}

		private DateTimeOffset mRenewalDate;
		public DateTimeOffset ExpirationDate
		{
			get { return mRenewalDate; }
			internal set
			{
				mRenewalDate = value;
				OnPropertyChanged( "ExpirationDate" );
			}
		}

		private bool mEmailIsValidated;
		public bool EmailIsValidated
		{
			get { return mEmailIsValidated; }
			internal set
			{
				mEmailIsValidated = value;
				OnPropertyChanged( "EmailIsValidated" );
			}
		}

		private ObservableCollection<OrsActiveReview> mActiveReviews;
		public ObservableCollection<OrsActiveReview> ActiveReviews
		{
			get { return mActiveReviews; }
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged( string propertyName )
		{
			if (PropertyChanged != null)
			{
				PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
			}
		}
	}
}
