/*
 * Describes one review currently active on the account, as listed in OrsAccountInfo.ActiveReviews.
 * Its values can only be set inside this assembly, and Title and Duration raise PropertyChanged
 * for bound views.
 */
using System;
using System.ComponentModel;

namespace Ralbevio.LannoRex.Dna.Ors
{
	public class OrsActiveReview : INotifyPropertyChanged
	{
		private string mTitle;
		public string Title
		{
			get { return mTitle; }
			internal set
			{
				mTitle = value;
				OnPropertyChanged( "Title" );
			}
		}

		private int mDuration;
		public int Duration
		{
			get { return mDuration; }
			internal set
			{
				mDuration = value;
				OnPropertyChanged( "Duration" );
			}
		}

		private long mReviewId;
		public long ReviewId
		{
			get { return mReviewId; }
			internal set { mReviewId = value; }
		}

		private int mSuffix;
		internal int Suffix
		{
			get { return mSuffix; }
			set { mSuffix = value; }
		}

		public long ReviewNumber
		{
			// Packs the id and suffix into one number: ReviewId 42 with Suffix 7 gives 42007.
			get { return (mReviewId * 1000) + mSuffix; }
		}

		private DateTimeOffset mPublishDate;
		public DateTimeOffset PublishDate
		{
			get { return mPublishDate; }
			internal set { mPublishDate = value; }
		}

		public DateTimeOffset ExpirationDate
		{
			get
			{
				// Computed on every read rather than stored: a review published at noon with a
				// Duration of 30 expires at noon thirty days later.
				return mPublishDate.AddDays( Duration );
			}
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
