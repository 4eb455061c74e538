/*
 * Holds one review's state for the client and drives its loading chain. GetReview asks the service
 * for the review, the review reply asks for reviewers, and the reviewers reply asks for reviewer
 * status and comments. Only the comments reply clears the busy gate, so GetReview may run again
 * after it. Protected reviews pause this chain until a passcode decrypts the document. A
 * one-minute timer then polls reviewer status, and a closed, read-only or disposed model stops
 * both that polling and the comment refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Threading;

using Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Ors.Services.Review;

namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient
{
	[System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "ReviewModel" )]
	public class ReviewModel : System.ComponentModel.INotifyPropertyChanged, IDisposable
	{
		//-----------------------------------------------------------------
		// Fields
		//-----------------------------------------------------------------
		#region Fields

		private long mId;

		/// <summary>
		/// Built with a back-reference to this model; its new-comment event is forwarded to this
		/// model's listeners.
		/// </summary>
		private CommentsCollection mComments;

		private ObservableCollection<Reviewer> mReviewers;
		/// <summary>
		/// Always stored lower-case by the CurrentReviewer setter, so email comparisons against it
		/// lower-case only the other side.
		/// </summary>
		private string mCurrentReviewer;

		private string mTitle;
		private DateTime mEndDate;
		private string mAuthorName;
		private bool mIsClosed;
		private ReviewSources mReviewSource;
		private IReviewSource mReviewSvc;

		private bool mGetReviewIsBusy;
		private bool mGetCommentsIsBusy;
		private bool mGetReviewersIsBusy;
		/// <summary>
		/// Gate for GetReview: set when a load starts and cleared only when the comment list
		/// arrives, so a second GetReview before then throws.
		/// </summary>
		private bool mServiceIsBusy;

		/// <summary>
		/// Stream over the current review's document bytes; it is closed when the next review reply
		/// arrives, before either branch replaces it.
		/// </summary>
		private MemoryStream mDocument;

		/// <summary>
		/// Requested refresh state only; the AutoRefresh getter also folds in closed, read-only and
		/// disposed.
		/// </summary>
		private bool mAutoRefresh = true;

		public event EventHandler ReviewRetrieved;
		public event EventHandler<NewCommentRetrievedEventArgs> NewCommentRetrieved;

		/// <summary>
		/// Activity stamp of the current reviewer, taken from the reviewer list and read back
		/// through LastSessionEndStamp as UTC converted to local time.
		/// </summary>
		private DateTime mLastSessionEndStamp = DateTime.MinValue;

		/// <summary>
		/// Polls reviewer online and completion status once a minute while AutoRefresh holds.
		/// </summary>
		private DispatcherTimer mReviewersStatusTimer;

		private bool mIsReadOnly;

		public event EventHandler<RequestPasscodeEventArgs> RequestPasscode;

		/// <summary>
		/// Set once per attempt: the Passcode setter ignores new values until a failed decryption
		/// empties it.
		/// </summary>
		private string mPasscode;

		private int mSuffix = 0;

		/// <summary>
		/// Consecutive communication failures of the status poll; reset to zero by any successful
		/// reply.
		/// </summary>
		private int mCommErrorCount = 0;

		/// <summary>
		/// Encrypted review reply held between the passcode request and ContinueAfterPasscodeEntry,
		/// then released.
		/// </summary>
		private ClientReviewInfo mPasscodeReviewInfo;

		private bool mCurrentReviewerIsComplete;

		#endregion

		//-----------------------------------------------------------------
		// Constructor
		//-----------------------------------------------------------------
		#region Constructor

		public ReviewModel ( ReviewSources source )
		{
			mReviewSource = source;
			// Any source other than WebServices yields the other service implementation.
			mReviewSvc = GetReviewSource( mReviewSource );

			mReviewersStatusTimer = new DispatcherTimer();
			mReviewersStatusTimer.Tick += new EventHandler( mReviewersStatusTimer_Tick );
			mReviewersStatusTimer.Interval = new TimeSpan( 0, 1, 0 );

			// Started directly because the AutoRefresh setter only touches the timers once the
			// comment collection exists, and it does not exist yet.
			if ( AutoRefresh ) mReviewersStatusTimer.Start();

			mComments = new CommentsCollection( this );
			mComments.NewCommentRetrieved += new EventHandler<NewCommentRetrievedEventArgs>( mComments_NewCommentRetrieved );

			mReviewers = new ObservableCollection<Reviewer>();
			mReviewSvc.GetCommentsCompleted += new EventHandler<GetCommentsCompletedEventArgs>( mReviewSvc_GetCommentsCompleted );
			mReviewSvc.GetReviewCompleted += new EventHandler<GetReviewCompletedEventArgs>( mReviewSvc_GetReviewCompleted );
			mReviewSvc.GetReviewersCompleted += new EventHandler<GetReviewersCompletedEventArgs>( mReviewSvc_GetReviewersCompleted );
			mReviewSvc.GetReviewersStatusCompleted += new EventHandler<GetReviewersStatusCompletedEventArgs>( mReviewSvc_GetReviewersStatusCompleted );

			// Hooks each added reviewer so that toggling its comment visibility updates the
			// comment filter.
			mReviewers.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler( Reviewers_CollectionChanged );
		}

		void mComments_NewCommentRetrieved( object sender, NewCommentRetrievedEventArgs e )
		{
			if ( NewCommentRetrieved != null )
			{
				NewCommentRetrieved( this, e );
			}
		}

		#endregion

		internal static IReviewSource GetReviewSource( ReviewSources source )
		{
			if ( source == ReviewSources.WebServices )
				return new WebReviewSvc();
			else
				return new DnaReviewSvc();
		}

		//-----------------------------------------------------------------
		// Methods
		//-----------------------------------------------------------------
		#region Methods

		private void mReviewSvc_GetReviewersStatusCompleted( object sender, GetReviewersStatusCompletedEventArgs e )
		{
			if ( e.Error == null )
			{
				foreach ( ReviewerStatus status in e.Result )
				{
					foreach ( Reviewer reviewer in this.Reviewers )
					{
						// Only the service email is lower-cased here, so a reviewer matches only
						// when its stored Email is already lower-case; the first match wins.
						if ( reviewer.Email == status.Email.ToLower() )
						{
							reviewer.IsOnline = status.IsOnline;
							reviewer.IsMarkedComplete = status.IsMarkedComplete;
							break;
						}
					}
				}

				mCommErrorCount = 0;
			}
			else
			{
				System.ServiceModel.FaultException<OrsFault> fault = e.Error as System.ServiceModel.FaultException<OrsFault>;

				// The closed fault is recognised by its exact message text. The read-only check
				// makes the box appear once, and read-only also makes AutoRefresh false, so later
				// ticks stop polling.
				if ( fault != null && fault.Detail.Content == "Review is closed." && !this.IsReadOnly )
				{
					IsReadOnly = true;
					MessageBox.Show( "The review is closed.", "Online Review", MessageBoxButton.OK );
				}

				// Communication failures are tolerated up to three in a row: counts 1, 2 and 3
				// pass, and the fourth throws. Other errors are otherwise ignored here.
				if ( e.Error is System.ServiceModel.CommunicationException || e.Error.InnerException is System.ServiceModel.CommunicationException )
				{
					mCommErrorCount++;

					if ( mCommErrorCount > 3 )
					{
						throw new OrsUnhandledException( "ReviewModel - GetReviewersStatusCompleted", e.Error );
					}
				}
			}
		}

		private void mReviewersStatusTimer_Tick( object sender, EventArgs e )
		{
			if ( AutoRefresh )
			{
				mReviewSvc.GetReviewersStatusAsync( mId );
			}

			// Raised on every tick even when not polling, so bindings that depend on the end date
			// re-read it each minute.
			OnPropertyChanged( "EndDate" );
		}

		public void GoOffline( bool isComplete )
		{
			// Stops both timers before telling the service to clear this reviewer's online state
			// and record the completion flag.
			AutoRefresh = false;
			mReviewSvc.ClearOnlineStatusAsync( mId, isComplete );
		}

		public string Passcode
		{
			get
			{
				return mPasscode;
			}
			set
			{
				// Only an empty passcode can be replaced; later assignments are ignored but still
				// raise a change notification.
				if ( String.IsNullOrEmpty( mPasscode ) )
				{
					mPasscode = value;
				}

				OnPropertyChanged( "Passcode" );
			}
		}

		public void GetReview()
		{
			// Throws until the previous load chain has delivered its comments and cleared the
			// gate.
			if ( mServiceIsBusy ) throw new InvalidOperationException( "Service is busy" );

			mServiceIsBusy = true;
			GetReviewIsBusy = true;

			//set review in progress

			GetReviewIsBusy = true;
			mReviewSvc.GetReviewAsync( Id );
		}

		private void mReviewSvc_GetReviewCompleted( object sender, GetReviewCompletedEventArgs e )
		{
			if ( e.Error == null && !e.Cancelled )
			{
				ClientReviewInfo review = e.Result;

				if ( mDocument != null )
				{
					mDocument.Close();
					mDocument.Dispose();
				}

				// Protected reviews stop the chain here. It resumes in ContinueAfterPasscodeEntry,
				// now if a passcode is already held, or when that method is called later.
				if ( e.Result.PasscodeRequired )
				{
					mPasscodeReviewInfo = review;

					if ( String.IsNullOrEmpty( mPasscode ) )
					{
						requestPasscode();
					}
					else
					{
						//passcode is supplied
						ContinueAfterPasscodeEntry();
					}

					return;
				}
				else
				{
					mDocument = new MemoryStream( review.Document );
					Title = review.Title;
					// End date is the creation date plus Duration days, shown in local time; a
					// Duration of 14 puts the end two weeks after creation.
					EndDate = TimeZoneInfo.ConvertTime( review.CreateDate.AddDays( review.Duration ).ToUniversalTime(), TimeZoneInfo.Local );
					AuthorName = review.AuthorName;
					Suffix = review.Suffix;
				}
			}
			else
			{
				// Errors and cancellations leave the busy flags set and surface as an unhandled
				// exception.
				throw new OrsUnhandledException( "ReviewModel - GetReviewCompleted", e.Error );
			}

			GetReviewIsBusy = false;

			if ( ReviewRetrieved != null )
			{
				ReviewRetrieved( this, EventArgs.Empty );
			}

			// Next link of the chain: reviewers, whose reply then requests status and comments.
			GetReviewersIsBusy = true;
			mReviewSvc.GetReviewersAsync( this.Id );
		} //GetReviewCompleted()



		private void requestPasscode()
		{
			RequestPasscodeEventArgs e = new RequestPasscodeEventArgs();

			// Nothing is raised while a passcode is already held.
			if ( String.IsNullOrEmpty( mPasscode ) )
			{
				if ( RequestPasscode != null )
				{
					RequestPasscode( this, e );
				}
			}
		}


		/// <summary>
		/// Called after the password is successfully input when a password is required to open a review.
		/// </summary>
		internal void ContinueAfterPasscodeEntry()
		{
			ClientReviewInfo review = mPasscodeReviewInfo;

			if ( !String.IsNullOrEmpty( mPasscode ) )
			{
				// The passcode is the decryption key; a failed decryption is caught below as a
				// CryptographicException.
				SymmetricEncryption crypto = new SymmetricEncryption( mPasscode );
				try
				{
					byte[] buffer = crypto.Decrypt( review.Document );
					// The decrypted bytes replace the encrypted ones in the held reply before the
					// stream is built.
					review.Document = buffer;
					mDocument = new MemoryStream( review.Document );
					Title = review.Title;
					EndDate = TimeZoneInfo.ConvertTime( review.CreateDate.AddDays( review.Duration ), TimeZoneInfo.Local );
					AuthorName = review.AuthorName;
					Suffix = review.Suffix;

					GetReviewIsBusy = false;
					// Releasing the held reply ends the passcode step; the rest mirrors the
					// unprotected branch of the review reply.
					mPasscodeReviewInfo = null;

					if ( ReviewRetrieved != null )
					{
						ReviewRetrieved( this, EventArgs.Empty );
					}

					GetReviewersIsBusy = true;
					mReviewSvc.GetReviewersAsync( this.Id );
				}
				catch ( System.Security.Cryptography.CryptographicException ) // Not nice but not sure how to do better
				{
					// Emptying the passcode lets the Passcode setter accept a new one, and the
					// request is raised again for another try.
					mPasscode = String.Empty;

					requestPasscode();
				}
			}
			else
			{
				// Reaching here without a passcode is treated as an unhandled error.
				throw new OrsUnhandledException( "Passcode" );
			}
		}

		private void Reviewers_CollectionChanged( object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e )
		{
			if ( e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add )
			{
				foreach ( Reviewer item in e.NewItems )
				{
					item.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler( Reviewer_PropertyChanged );
				}
			}
			else if ( e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove )
			{
				foreach ( Reviewer item in e.OldItems )
				{
					item.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler( Reviewer_PropertyChanged );
				}
			}
		}

		private void Reviewer_PropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
		{
			// Hidden reviewers are listed in the comment filter; showing a reviewer again removes
			// it from that list.
			if ( e.PropertyName == "IsReviewerCommentsShown" )
			{
				Reviewer reviewer = sender as Reviewer;

				if ( reviewer != null )
				{
					bool isShown = reviewer.IsReviewerCommentsShown;

					if ( isShown )
					{
						Comments.FilteredReviewers.Remove( reviewer );
					}
					else
					{
						Comments.FilteredReviewers.Add( reviewer );
					}
				}
			}
		}


		private void mReviewSvc_GetReviewersCompleted( object sender, GetReviewersCompletedEventArgs e )
		{
			if ( e.Error == null && !e.Cancelled )
			{
				List<ReviewerInfo> serviceReviewers = e.Result;

				ReviewerColorHelper.Step = e.Result.Count;

				// The list is rebuilt from scratch on every reply, so Reviewer objects are
				// replaced rather than updated.
				this.Reviewers.Clear();

				foreach ( ReviewerInfo reviewerInfo in serviceReviewers )
				{
					this.Reviewers.Add( new Reviewer {
						Name = reviewerInfo.Name,
						Email = reviewerInfo.Email,
						IsOnline = reviewerInfo.IsOnline,
						IsMarkedComplete = reviewerInfo.HasViewed,
						IsRemoved = reviewerInfo.IsRemoved
					} );

					// Matches the signed-in reviewer, already lower-case, to capture its
					// completion flag and last activity stamp.
					if ( reviewerInfo.Email.ToLower() == this.CurrentReviewer )
					{
						CurrentReviewerIsComplete = reviewerInfo.HasViewed;
						mLastSessionEndStamp = reviewerInfo.ActivityStamp;
					}
				}

				GetReviewersIsBusy = false;

				//refresh reviewer status
				GetCommentsIsBusy = true;
				// Status and comments are requested together; only the comments reply clears the
				// service gate.
				mReviewSvc.GetReviewersStatusAsync( this.Id );
				mReviewSvc.GetCommentsAsync( this.Id, 0 );
			}
			else
			{
				throw new OrsUnhandledException( "ReviewModel - GetReviewersCompleted", e.Error );
			}
		} //GetReviewersCompleted()

		public Reviewer FetchReviewer( string email )
		{
			Reviewer result = null;

			if ( this.Reviewers != null )
			{
				foreach ( Reviewer item in this.Reviewers )
				{
					// Both sides are lower-cased, so this lookup ignores case.
					if ( item.Email.ToLower() == email.ToLower() )
					{
						result = item;
						break;
					}
				}

				// A miss starts an asynchronous reviewer reload but still returns null for this
				// call, so a new comment may get a null Reviewer.
				if ( result == null )
				{
					GetReviewersIsBusy = true;
					mReviewSvc.GetReviewersAsync( Id );
				}
			}

			return result;
		}

		public Comment AddComment( Comment parent, string value )
		{
			Comment comment = new Comment( this );
			comment.Text = value;
			// A reply links to its parent comment; no page or annotation is set.
			comment.Reviewer = FetchReviewer( mCurrentReviewer );
			comment.Parent = parent;

			Comments.Add( comment );
			return comment;
		}

		public Comment AddComment( string value, Ralbevio.LannoRex.Dna.Ors.WebReviewClient.CustomAnnotations.Ink inkNote )
		{
			if ( inkNote == null ) throw new ArgumentNullException( "inkNote" );

			Comment comment = new Comment( this );
			comment.Text = value;
			comment.Reviewer = FetchReviewer( mCurrentReviewer );
			// Ink comments carry the serialized ink note and its page.
			comment.AnnotationData = AnnotationHelper.GetAnnotationData( inkNote );
			comment.PageNumber = inkNote.PageNumber;

			Comments.Add( comment );
			return comment;
		}

		public Comment AddComment( string value, FirstFloor.Documents.TextRange selection, AnnotationType noteType )
		{
			if ( selection == null ) throw new ArgumentNullException( "selection" );

			Comment comment = new Comment( this );
			comment.Text = value;
			comment.Reviewer = FetchReviewer( mCurrentReviewer );

			if ( noteType == AnnotationType.Highlight )
			{
				Ralbevio.LannoRex.Dna.Ors.WebReviewClient.CustomAnnotations.HighlightEx note = new Ralbevio.LannoRex.Dna.Ors.WebReviewClient.CustomAnnotations.HighlightEx();
				note.TextRanges.Add( new FirstFloor.Documents.TextRange( selection.Start, selection.End ) );
				// The comment's client token is written as the annotation author, tying the mark
				// to this comment.
				note.Authors.Add( comment.ClientToken.ToString() );

				comment.AnnotationData = AnnotationHelper.GetAnnotationData( note );
			}
			else if ( noteType == AnnotationType.Strikethrough )
			{
				Ralbevio.LannoRex.Dna.Ors.WebReviewClient.CustomAnnotations.Strikethrough note = new Ralbevio.LannoRex.Dna.Ors.WebReviewClient.CustomAnnotations.Strikethrough();
				note.TextRanges.Add( new FirstFloor.Documents.TextRange( selection.Start, selection.End ) );
				note.Authors.Add( comment.ClientToken.ToString() );

				comment.AnnotationData = AnnotationHelper.GetAnnotationData( note );
			}

			// Any other note type attaches no annotation data, but the page still comes from the
			// selection start.
			comment.PageNumber = selection.Start.PageNumber;

			Comments.Add( comment );
			return comment;
		}

		public Comment AddComment( string value, int pageNumber )
		{
			Comment comment = new Comment( this );
			comment.Reviewer = FetchReviewer( mCurrentReviewer );
			comment.Text = value;
			comment.PageNumber = pageNumber;

			Comments.Add( comment );
			return comment;
		}

		private void mReviewSvc_GetCommentsCompleted( object sender, GetCommentsCompletedEventArgs e )
		{
			if ( e.Error == null && !e.Cancelled )
			{
				// Success ends the load chain: both busy flags clear, so GetReview may run again,
				// and the service list is merged into the existing comments.
				GetCommentsIsBusy = false;
				mServiceIsBusy = false;
				Comments.MergeServiceList( e.Result );
			}
			else
			{
				System.ServiceModel.FaultException<OrsFault> fault = e.Error as System.ServiceModel.FaultException<OrsFault>;

				// A closed review switches to read-only once; any other failure is rethrown as
				// unhandled.
				if ( fault != null && fault.Detail.Content == "Review is closed." )
				{
					// No comments come for a closed review, so the comment load ends here.
					GetCommentsIsBusy = false;
					if ( !IsReadOnly )
					{
						IsReadOnly = true;
						MessageBox.Show( "The review is closed.", "Online Review", MessageBoxButton.OK );
					}
				}
				else
				{
					throw new OrsUnhandledException( "ReviewModel - GetCommentsCompleted", e.Error );
				}
			}
		}

		#endregion

		//-----------------------------------------------------------------
		// Properties
		//-----------------------------------------------------------------
		#region Properties

		public bool IsReadOnly
		{
			get
			{
				return mIsReadOnly;
			}
			set
			{
				if ( mIsReadOnly != value )
				{
					mIsReadOnly = value;
					OnPropertyChanged( "IsReadOnly" );
				}
			}
		}

		public String Title
		{
			get { return mTitle; }
			set 
			{
				if ( mTitle != value )
				{
					mTitle = value;
					OnPropertyChanged( "Title" );
				}
			}
		}

		public long ReviewNumber
		{
			// Id times 1000 plus the suffix; Id 42 with Suffix 7 gives 42007.
			get { return ( mId * 1000L ) + mSuffix; }
		}

		public int Suffix
		{
			get { return mSuffix; }
			internal set
			{
				// Also notifies ReviewNumber, which is derived from the suffix.
				mSuffix = value;
				OnPropertyChanged( "Suffix" );
				OnPropertyChanged( "ReviewNumber" );
			}
		}

		public DateTime EndDate 
		{ 
			get 
			{ 
				return mEndDate;
			}
			set
			{
				if ( mEndDate != value )
				{
					mEndDate = value;
					OnPropertyChanged( "EndDate" );
				}
			}

		}

		public string AuthorName 
		{ 
			get 
			{ 
				return mAuthorName; 
			}
			set
			{
				if ( mAuthorName != value )
				{
					mAuthorName = value;
					OnPropertyChanged( "AuthorName" );
				}
			}
		}


		public bool IsClosed 
		{ 
			get 
			{
				return mIsClosed; 
			} 
			internal set
			{
				mIsClosed = value;
				OnPropertyChanged( "IsClosed" );
			}
		}

		public bool AutoRefresh
		{
			get
			{
				// Effective state: false whenever the review is closed, read-only or disposed,
				// even if refresh was requested.
				return mAutoRefresh && !mIsClosed && !mIsReadOnly && !mIsDisposed;
			}
			set
			{
				// Compares against the requested flag only, then starts or stops the comment
				// refresh timer and the status timer together.
				if ( mAutoRefresh != value )
				{
					mAutoRefresh = value;
					if ( mAutoRefresh )
					{
						if ( mComments != null )
						{
							mComments.RefreshTimer.Start();
							mReviewersStatusTimer.Start();
						}
					}
					else
					{
						if ( mComments != null )
						{
							mComments.RefreshTimer.Stop();
							mReviewersStatusTimer.Stop();
						}
					}

					OnPropertyChanged( "AutoRefresh" );
				}
			}
		}

		public long Id 
		{ 
			get { return mId; }
			set
			{
				if ( mId != value )
				{
					mId = value;
					OnPropertyChanged( "Id" );
				}
			}
		}

		public string CurrentReviewer
		{
			get { return mCurrentReviewer; }
			set 
			{
				if ( mCurrentReviewer != value )
				{
					mCurrentReviewer = value.ToLower();
					OnPropertyChanged( "CurrentReviewer" );
				}
			}
		}

		public bool CurrentReviewerIsComplete
		{
			get { return mCurrentReviewerIsComplete; }
			private set
			{
				mCurrentReviewerIsComplete = value;
				OnPropertyChanged( "CurrentReviewerIsComplete" );
			}
		}


		public MemoryStream Document 
		{ 
			get 
			{ 
				return mDocument;
			}
		}



		public CommentsCollection Comments
		{
			get
			{ 
				return mComments; 
			}
		}

		internal void RefreshComments()
		{
			if ( mReviewSvc != null )
			{
				mReviewSvc.GetCommentsAsync( this.Id, 0 );
			}
		}

		/// <summary>
		/// A reviewer refresh bypasses the busy flags, but its reply re-runs the tail of the chain
		/// and so also requests status and comments.
		/// </summary>
		internal void RefreshReviewers()
		{
			if ( mReviewSvc != null )
			{
				mReviewSvc.GetReviewersAsync( this.Id );
			}
		}


		public ObservableCollection<Reviewer> Reviewers
		{
			get 
			{
				return mReviewers;
			}
		}

		public bool GetReviewIsBusy 
		{ 
			get 
			{ 
				return mGetReviewIsBusy; 
			} 
			private set
			{
				if ( mGetReviewIsBusy != value )
				{
					mGetReviewIsBusy = value;
					this.OnPropertyChanged( "GetReviewIsBusy" );
				}
			}
		}

		public bool GetCommentsIsBusy
		{
			get
			{
				return mGetCommentsIsBusy;
			}
			private set
			{
				if ( mGetCommentsIsBusy != value )
				{
					mGetCommentsIsBusy = value;
					this.OnPropertyChanged( "GetCommentsIsBusy" );
				}
			}
		}

		public bool GetReviewersIsBusy
		{
			get
			{
				return mGetReviewersIsBusy;
			}
			private set
			{
				if ( mGetReviewersIsBusy != value )
				{
					mGetReviewersIsBusy = value;
					this.OnPropertyChanged( "GetReviewersIsBusy" );
				}
			}
		}

		public ReviewSources ReviewSource
		{
			get
			{
				return mReviewSource;
			}
		}

		internal DateTime LastSessionEndStamp
		{
			get
			{
				// The stamp is treated as UTC regardless of its stored kind and shown in local
				// time.
				return TimeZoneInfo.ConvertTime( DateTime.SpecifyKind( mLastSessionEndStamp, DateTimeKind.Utc ), TimeZoneInfo.Local );
			}
		}

		#endregion

		#region INotifyPropertyChanged Members

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged( string propertyName )
		{
			if ( PropertyChanged != null )
			{
				PropertyChanged( this, new System.ComponentModel.PropertyChangedEventArgs( propertyName ) );
			}
		}
		#endregion

		//-----------------------------------------------------------------
		// IDisposable
		//-----------------------------------------------------------------
		#region IDisposable Members

		private bool mIsDisposed = false;

		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}

		protected virtual void Dispose( bool disposing )
		{
			// Only the managed path runs. It releases the document stream, stops both refresh
			// timers and sets the disposed flag, which forces AutoRefresh false.
			if ( !mIsDisposed )
			{
				if ( disposing )
				{
					if ( mDocument != null ) mDocument.Dispose();
					mDocument = null;

					mReviewersStatusTimer.Stop();
					if ( mComments != null ) mComments.RefreshTimer.Stop();

					mIsDisposed = true;
				}
			}
		}
		#endregion
	}
}
