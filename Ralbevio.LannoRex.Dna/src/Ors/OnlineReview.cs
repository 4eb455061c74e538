/*
 * Represents one online review as a project item: it uploads a document to the review service,
 * keeps the review's number, title, duration and author, and answers comment, reviewer and status
 * queries from the service or from saved copies. Publishing runs on a thread-pool thread through a
 * delegate's BeginInvoke, reports progress and completion through an AsyncOperation, and is
 * guarded by mSync so only one publish runs at a time. The query and comment methods queue work on
 * the WPF dispatcher and call the service's event-based async methods. A failed reply sets
 * IsDisconnected, so later calls use the local copies. The serialization members write and read
 * all of this, collections included, with the project.
 */
using System.IO;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ServiceModel;
using Ralbevio.LannoRex.Dna.Actions;
using Ralbevio.LannoRex.Dna.Ors.Services.Publish;
using Ralbevio.LannoRex.Dna.Ors.Services.Review;
using Ralbevio.LannoRex.Dna.Serialization;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.Ors
{
    public class OnlineReview : ProjectItem, IDnaSerializable
    {
        /// <summary>
        /// Raised by doGetReview to get the document bytes for the review info; with no handler
        /// attached, doGetReview throws InvalidOperationException.
        /// </summary>
        public event EventHandler<GetReviewXpsEventArgs> GetReviewXps;

        /// <summary>
        /// Service connection shared by publishing and every query; the offline branches check it
        /// for null, but publishing and the add, delete and error-report paths use it directly.
        /// </summary>
        private OrsService mService;

        private long mReviewId;
        /// <summary>
        /// Together with mReviewId, holds the number the service returns after publishing:
        /// mReviewId gets the thousands and mSuffix the last three digits.
        /// </summary>
        private int mSuffix;
        private string mTitle;
        private string mInviteMsg = "";
        /// <summary>
        /// Reviewers to invite, sent with the upload and saved with the project.
        /// </summary>
        private ReviewerCollection mInvitees;
        /// <summary>
        /// Days the review stays open; the Duration setter keeps it in 1..14 and forces it to 1 for
        /// trial reviews, and the constructor sets it to 3.
        /// </summary>
        private int mDuration;
        private DateTimeOffset mPublishDate;
        /// <summary>
        /// True from the moment PublishDocumentAsync starts the worker until
        /// publishCompletedCallback clears it; read and written under mSync and exposed as IsBusy.
        /// </summary>
        private bool mPublishDocumentIsRunning;
        private bool mPrepareForClose;
        private bool mIsClosed;
        /// <summary>
        /// While true, the query methods answer from mComments and mReviewers, and the add, delete
        /// and report methods throw; it is set after any failed service reply.
        /// </summary>
        private bool mIsDisconnected;
        /// <summary>
        /// Set only after a publish that gets past the upload, or by Load.
        /// </summary>
        private string mPublishingAuthorEmail, mPublishingAuthorName;
        private string mPasscode;
        private bool mIsTrial;

        // stuff that is serialized
        private CommentInfoCollection mComments;
        /// <summary>
        /// Last reviewer list received from the service; GetReviewersAsync returns it when offline.
        /// </summary>
        private ReviewerInfoCollection mReviewers;

        // temp storage of document (but not serialized) so we can copy around local review documents.
        private Byte[] mTempDocumentStorage;

        /// <summary>
        /// Cancellation handle for the publish in progress; it is non-null only while a publish
        /// runs and is accessed under mSync.
        /// </summary>
        private PublishReviewAsyncContext mPublishReviewAsyncContext;
        /// <summary>
        /// Set by the worker thread for the length of one upload, so the progress handler can post
        /// to the caller's context.
        /// </summary>
        private AsyncOperation mAsync;

        /// <summary>
        /// Only a newly created review takes a fresh id here; a loaded review gets its id in Load
        /// through SetSpecificId. The default duration of 3 is written to the field directly, so it
        /// is not reduced for trial reviews until IsTrial is set.
        /// </summary>
        public OnlineReview(Project project, bool creatingNew)
            : base(project)
        {
            if (creatingNew)
                SetNewId(project.IdProvider);

            mInvitees = new ReviewerCollection();

            mDuration = 3;

            mComments = new CommentInfoCollection();
            mReviewers = new ReviewerInfoCollection();
        }

        /// <summary>
        /// Returns the live invitee list, so callers add and remove reviewers on it directly;
        /// PublishDocumentAsync rejects more than 20 entries.
        /// </summary>
        public List<Reviewer> Invitees
        {
            get
            {
                return mInvitees;
            }
        }

        public string InviteMsg
        {
            get { return mInviteMsg; }
            set
            {
                // Null is ignored, so InviteMsg is never null and starts as an empty string;
                // setting the same text again raises no change notification.
                if ((value != null) && (value != mInviteMsg))
                {
                    mInviteMsg = value;
                    OnPropertyChanged("InviteMsg");
                }
            }
        }

        public OrsService ReviewService
        {
            get
            {
                return mService;
            }
            set
            {
                mService = value;
            }
        }

        public long ReviewId
        {
            get { return mReviewId; }
        }

        public int Suffix
        {
            get { return mSuffix; }
        }

        /// <summary>
        /// Combined number as the service knows it. For example, ReviewId 1234 and Suffix 7 give
        /// 1234 * 1000 + 7 = 1234007. The split after publishing keeps Suffix below 1000.
        /// </summary>
        public long ReviewNumber
        {
            get
            {
                return mReviewId * 1000 + mSuffix;
            }
        }

        public string Title
        {
            get
            {
                return mTitle;
            }
            set
            {
                if (mTitle != value)
                {
                    mTitle = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        public int Duration
        {
            get
            {
                return mDuration;
            }
            set
            {
                // Values outside 1..14 are dropped silently, with no notification. A trial review
                // stores 1 for any accepted value, so setting 10 on a trial leaves Duration at 1.
                if ((value > 0) && (value <= 14))
                {
                    if (mIsTrial)
                        mDuration = 1;
                    else
                        mDuration = value;

                    OnPropertyChanged("Duration");
                }
            }
        }

        public DateTimeOffset PublishDate
        {
            get
            {
                return mPublishDate;
            }
        }

        /// <summary>
        /// Read by doGetComments: when true, the next online comment fetch tells the service this
        /// is the author's final retrieval and marks the review closed.
        /// </summary>
        public bool PrepareForClose
        {
            get { return mPrepareForClose; }
            set
            {
                mPrepareForClose = value;
                OnPropertyChanged("PrepareForClose");
            }
        }

        /// <summary>
        /// Set by doGetComments after the final retrieval and restored by Load; while true, every
        /// query uses the local copies.
        /// </summary>
        public bool IsClosed
        {
            get { return mIsClosed; }
            set 
            {
                mIsClosed = value;
                OnPropertyChanged("IsClosed");
            }
        }

        public bool IsTrial
        {
            get
            {
                return mIsTrial;
            }
            set
            {
                mIsTrial = value;
                // Turning trial on goes through the Duration setter, so listeners also see the
                // duration drop to 1; turning it off leaves the duration at 1 until it is set
                // again.
                if (mIsTrial)
                    Duration = 1;
                OnPropertyChanged("IsTrial");
            }
        }

        public bool IsDisconnected
        {
            get { return mIsDisconnected; }
            set
            {
                mIsDisconnected = value;
                // Going offline also marks the service as unauthenticated; setting IsDisconnected
                // back to false does not restore authentication.
                if (mIsDisconnected && (ReviewService != null))
                    ReviewService.IsAuthenticated = false;
                OnPropertyChanged("IsDisconnected");
            }
        }

        public string PublishingAuthorEmail
        {
            get
            {
                return mPublishingAuthorEmail;
            }
        }

        public string PublishingAuthorName
        {
            get
            {
                return mPublishingAuthorName;
            }
        }

        public override string IdType
        {
            get
            {
                return "ORS";
            }
        }

        /// <summary>
        /// When this is non-empty at publish time, the document is encrypted with it and the
        /// service is told a passcode is required; the setter accepts any value, null included.
        /// </summary>
        public string Passcode
        {
            get
            {
                return mPasscode; 
            }
            set
            {
                mPasscode = value;
                OnPropertyChanged("Passcode");
            }
        }

        /// <summary>
        /// Holds the uploaded bytes after a publish, or the slot bytes after a cached load; LoadXps
        /// returns it in preference to storage.
        /// </summary>
        public Byte[] TempDocumentStorage
        {
            get
            {
                return mTempDocumentStorage;
            }
        }

        public bool IsBusy
        {
            get
            {
                return mPublishDocumentIsRunning;
            }
        }

        /// <summary>
        /// Does nothing when no publish is running; the lock keeps it from racing
        /// publishCompletedCallback, which clears the context under the same lock.
        /// </summary>
        public void CancelAsync()
        {
            lock (mSync)
            {
                if (mPublishReviewAsyncContext != null)
                    mPublishReviewAsyncContext.Cancel();
            }
        }

        /// <summary>
        /// Load the Review doc from storage.
        /// </summary>
        public Byte[] LoadXps(ProjectStorage storage)
        {
            // Reads from storage without caching, unless a cached or just-published copy already
            // sits in mTempDocumentStorage.
            return LoadXps(storage, false);
        }


        /// <summary>
        /// When cache is true, the bytes read are kept in mTempDocumentStorage, so every later
        /// call, cached or not, returns that same array without reading storage.
        /// </summary>
        internal Byte[] LoadXps(ProjectStorage storage, bool cache)
        {
            // need to return tempStorage while we're doing an initial publish (i.e. the
            // Review doc hasn't been saved to the project at this point).
            
            if (mTempDocumentStorage != null)
                return mTempDocumentStorage;

            // The data slot is named after the item's serialized id pair, so the document is found
            // only while the id matches the one used when the slot was written.
            var slotName = XmlSerializationUtility.ToString(IdPair);

            if (storage.HasDataSlot(slotName))
            {
                using (var reviewStream = storage.ReadDataSlot(slotName))
                {
                    using (var memStream = new MemoryStream())
                    { 
                        // Copies in 4096-byte chunks until Read returns 0; for example, a
                        // 10000-byte slot takes reads of 4096, 4096 and 1808 bytes.
                        var buffer = new byte[4096];
                        int bytesRead;
                        while ((bytesRead = reviewStream.Read(buffer, 0, buffer.Length)) != 0)
                            memStream.Write(buffer, 0, bytesRead);

                        if (cache)
                        {
                            mTempDocumentStorage = memStream.ToArray();
                            return mTempDocumentStorage;
                        }
                        else
                        {
                            return memStream.ToArray();
                        }
                    }
                }
            }

           // Reached only when no temp copy exists and the project holds no slot for this id.
           throw new InvalidOperationException("Xps slot not found."); 
        }

        #region Publish Document

        public event AsyncCompletedEventHandler PublishDocumentCompleted;

        /// <summary>
        /// Occurs when progress is made sending data to the ORS server during a asynchronous PublishDocument operation
        /// </summary>
        public event ProgressChangedEventHandler PublishDocumentProgressChanged;

        /// <summary>
        /// Starts the upload of the file at tempDocPath on a thread-pool thread and returns at
        /// once. The caller learns the outcome from PublishDocumentCompleted, raised on the
        /// synchronization context current at this call. The file is consumed: it may be encrypted
        /// in place, and it is deleted after a successful upload.
        /// </summary>
        public void PublishDocumentAsync(string tempDocPath)
        {
            // These checks run before the lock and before the running flag is tested, so a missing
            // file or too many invitees throws even while another publish is running.
            if (!File.Exists(tempDocPath))
                throw new InvalidOperationException("doc file doesnt exist.");

            if (mInvitees.Count > 20)
                throw new InvalidOperationException("Too many reviewers.");

            var worker = new PublishDocumentWorkerDelegate(PublishDocumentWorker);
            var perAsync = new AsyncCallback(publishCompletedCallback);

            lock (mSync)
            {
                if (mPublishDocumentIsRunning)
                    throw new InvalidOperationException("A publish operation is currently in progress");

                // Create an instance of AsyncOperation to track the duration of the
                // asynchronous method invocation.
                var async = AsyncOperationManager.CreateOperation(null);

                bool cancelled;
                var publishReviewAsyncContext = new PublishReviewAsyncContext();
                // The same AsyncOperation goes to the worker, for progress posts, and serves as
                // the async state, which publishCompletedCallback uses to post the completion to
                // the caller's context.
                worker.BeginInvoke(publishReviewAsyncContext, out cancelled, async, tempDocPath, perAsync, async);

                // Setting the flag after BeginInvoke is still ordered: publishCompletedCallback
                // takes mSync before clearing it, so even a worker that ends at once cannot clear
                // the flag before it is set.
                mPublishDocumentIsRunning = true;
                mPublishReviewAsyncContext = publishReviewAsyncContext;
            }
        }

        /// <summary>
        /// This is the worker that does the transfer of the doc to the server.
        /// </summary>
        private void PublishDocumentWorker(PublishReviewAsyncContext context, out bool cancelled, AsyncOperation async, string filePath)
        {
            // Keeping async in a field lets the progress handler, which only receives the stream's
            // event args, post to the caller's context.
            mAsync = async;
            try
            {
                cancelled = false;

                var fi = new FileInfo(filePath);

                // encrypt if passcode present
                if (!string.IsNullOrEmpty(mPasscode))
                {
                    // Create a SymmetricEncryptionAes that can encrypt the document.
                    var sen = new SymmetricEncryptionAes(mPasscode);

                    // load doc file into memory
                    var docData = File.ReadAllBytes(filePath);

                    // now write encrypted file
                    File.WriteAllBytes(filePath, sen.Encrypt(docData));
                }

                // When a passcode is set, the file on disk already holds the encrypted bytes here,
                // so the encrypted form is what gets uploaded and later kept in
                // mTempDocumentStorage; the boolean argument tells the service a passcode is
                // needed.
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    // The wrapper receives the PublishReviewAsyncContext that CancelAsync cancels,
                    // and its ProgressChanged event fires as PublishDocument reads the file.
                    using (StreamWithProgress swp = new StreamWithProgress(fs, context))
                    {
                        swp.ProgressChanged += uploadStreamWithProgress_ProgressChanged;
    
                        // A FaultException<OrsFault> closes the publish and is rethrown, leaving
                        // the review number, date and author unset. It, other faults and
                        // communication errors escape to EndInvoke and reach
                        // PublishDocumentCompleted as its Error. The OrsFault catch must come
                        // first because it derives from FaultException, itself a
                        // CommunicationException.
                        try
                        {
                            mService.PublishDocument(Guid.NewGuid(),
                                mDuration, mInviteMsg, mInvitees, fi.Length, !string.IsNullOrEmpty(mPasscode), mTitle, swp);
                        
                            // The service reports the new number in a separate call after the
                            // upload; for example, 1234007 gives mReviewId 1234 and mSuffix 7.
                            var completedReviewNumber = mService.GetLastPublishedReviewNumber();
                            mReviewId = completedReviewNumber / 1000;
                            long remainder;
                            Math.DivRem(completedReviewNumber, 1000, out remainder);
                            mSuffix = Convert.ToInt32(remainder);
                            // The publish date comes from the local clock in UTC, not from the
                            // service.
                            mPublishDate = DateTime.UtcNow;

                            // The author details are taken from the account that made this upload
                            // and are saved with the project.
                            mPublishingAuthorEmail = mService.AccountInfo.Email;
                            mPublishingAuthorName = mService.AccountInfo.Name;
                        }
                        catch (FaultException<OrsFault>)
                        {
                            // The service refused the publish, so no review was created; the
                            // caller shows the fault.
                            mService.ClosePublish();
                            throw;
                        }
                        catch (FaultException)
                        {
                            // Don't swallow here since it's an application errorr.
                            throw;
                        }
                        catch (CommunicationException)
                        {
                            // Don't swallow here since it means creating a review isnt possible. The 
                            // caller should close the project.
                            throw;
                        }

                        // Runs after a success, and is skipped when a FaultException or
                        // CommunicationException is rethrown.
                        mService.ClosePublish();
                    }
                }

                // Update document slot from local file since it includes the password header

                mTempDocumentStorage = File.ReadAllBytes(filePath);
                // The temp file is deleted only on this path; when an exception escapes, the file
                // stays on disk.
                File.Delete(filePath);
            }
            catch (OperationCanceledException)
            {
                // A cancellation that surfaces as OperationCanceledException is reported as
                // cancelled rather than as an error; the file is then neither read back nor
                // deleted.
                cancelled = true;
            }
            finally
            {
                // Cleared on every exit, so mAsync is null whenever no upload is running.
                mAsync = null;
            }
        }

        void uploadStreamWithProgress_ProgressChanged(object sender, StreamWithProgress.ProgressChangedEventArgs e)
        {
            // The percentage is truncated to an integer: 1000 of 3000 bytes gives 33.3, and 33 is
            // posted.
            var args = new ProgressChangedEventArgs((int)((double)e.BytesRead / (double)e.Length * 100.0), null);
            // Post runs OnPublishDocumentProgressChanged on the context captured when the publish
            // started, such as the UI thread, rather than on the upload thread.
            mAsync.Post(delegate(object ev) { OnPublishDocumentProgressChanged((ProgressChangedEventArgs)ev); }, args);  
        }

        private void publishCompletedCallback(IAsyncResult ar)
        {
            // The cast to the remoting AsyncResult recovers the delegate that BeginInvoke was
            // called on, which EndInvoke needs.
            var worker = (PublishDocumentWorkerDelegate)((System.Runtime.Remoting.Messaging.AsyncResult)ar).AsyncDelegate;
            var async = (AsyncOperation)ar.AsyncState;

            var cancelled = false;
            Exception e = null;

            try
            {
                // EndInvoke rethrows any exception that left the worker and returns its cancelled
                // flag; the exception is kept and handed to subscribers instead of being thrown
                // here.
                worker.EndInvoke(out cancelled, ar);
            }
            catch (Exception exception)
            {
                e = exception;
            }
            finally
            {
                // Once this lock is released, a new PublishDocumentAsync can start, even before
                // subscribers see this completion.
                lock (mSync)
                {
                    mPublishDocumentIsRunning = false;
                    mPublishReviewAsyncContext = null;
                }
            }

            // package the results 
            var completedArgs = new AsyncCompletedEventArgs(e, cancelled, null);

            // PostOperationCompleted raises the event on the caller's context and ends the
            // AsyncOperation, so that operation cannot post again afterwards.
            async.PostOperationCompleted(delegate(object arg) { OnPublishDocumentCompleted((AsyncCompletedEventArgs)arg); }, completedArgs);
        }

        /// <summary>
        /// This adapter is here to make intellisense happier.
        /// </summary>
        protected virtual void OnPublishDocumentCompleted(AsyncCompletedEventArgs e)
        {
            if (PublishDocumentCompleted != null)
                PublishDocumentCompleted(this, e); 
        }

        /// <summary>
        /// This adapter is here to make intellisense happier.
        /// </summary>
        protected virtual void OnPublishDocumentProgressChanged(ProgressChangedEventArgs e)
        {
            if (PublishDocumentProgressChanged != null)
                PublishDocumentProgressChanged(this, e);
        }

        // a delegate is used so we can call BeginInvoke/EndInvoke to implement
        // async functionality
        private delegate void PublishDocumentWorkerDelegate(PublishReviewAsyncContext context, out bool cancelled, AsyncOperation async, string filePath);

        #endregion

        /// <summary>
        /// Shared delegate shape for the dispatcher-queued work methods that take only a user
        /// state.
        /// </summary>
        private delegate void doGetxxWork(object userState);

        #region GetComments
        internal event EventHandler<GetCommentsCompletedEventArgs> GetCommentsCompleted;
        // GetCommentsAsync
        internal void GetCommentsAsync(long reviewID, long startingId, object userState)
        {
            // Queues doGetComments on the application's dispatcher and returns. The reviewID
            // argument is not forwarded; the request always uses mReviewId.
            Application.Current.Dispatcher.BeginInvoke(new doGetCommentsAction(doGetComments), startingId, userState);
        }

        private delegate void doGetCommentsAction(long startingId, object userState);
        // do
        private void doGetComments(long startingId, object userState)
        {
            // A closed, disconnected or serviceless review answers from mComments, returning those
            // whose ServerID is at least startingId; for example, startingId 40 returns saved
            // comments 40, 41 and up. The event is raised synchronously inside this call.
            if (mIsClosed || mIsDisconnected || (mService == null))
            {
                // get from local store
                var sli = new List<CommentInfo>();

                foreach (CommentInfoEx comm in mComments)
                {
                    if (comm.ServerID >= startingId)
                        sli.Add(comm.ToCommentInfo());
                }

                if (GetCommentsCompleted != null)
                {
                    var args = new GetCommentsCompletedEventArgs(new object[] { sli }, null, false, userState);
                    GetCommentsCompleted(this, args);
                }
            }
            else
            {
                // The handler subscribes just before each call and unsubscribes first thing in its
                // reply, so each reply is handled by a single registration.
                mService.ReviewSvc.GetCommentsCompleted += ReviewSvc_GetCommentsCompleted;
                mService.ReviewSvc.GetCommentsAsync(mReviewId, startingId, userState);

                // The final-retrieval notice and IsClosed are set right after the request is sent,
                // without waiting for the reply, so every later comment call uses the local store.
                if (mPrepareForClose)
                {
                    mService.SetAuthorFinalRetrieval(this);
                    IsClosed = true;
                }
            }
        }

        void ReviewSvc_GetCommentsCompleted(object sender, GetCommentsCompletedEventArgs e)
        {
            mService.ReviewSvc.GetCommentsCompleted -= ReviewSvc_GetCommentsCompleted;
            if (e.Error == null)
            {
                // add comments not already added.
                var add = false;

                // Merges by ServerID: each returned comment is added unless a saved one has the
                // same ServerID, so a comment returned again is stored once. Subscribers then
                // receive the service's full result, including comments that were already stored.
                foreach (var comm in e.Result)
                {
                    foreach (var mc in mComments)
                    {
                        if (mc.ServerID == comm.ServerID)
                        {
                            add = true;
                            break;
                        }
                    }

                    if (!add)
                    {
                        var pc = ActionController.GetProjectController(Project);
                        // New comments are added through the project controller as an
                        // AddOrsCommentAction, rather than written straight into mComments.
                        pc.ExecuteDirect(new AddOrsCommentAction(context => mComments.Add(new CommentInfoEx(comm))));
                    }
                    add = false;
                }

                // pass the original event thru
                if (GetCommentsCompleted != null)
                    GetCommentsCompleted(this, e);
            }
            else
            {
                // On a failed reply the review goes offline, and the local fallback runs with
                // startingId 0. Subscribers then get every saved comment, not only those from the
                // requested start, with the original user state.
                IsDisconnected = true;
                // try local store
                doGetComments(0, e.UserState);
            }
        }
        #endregion

        #region GetReview
        internal event EventHandler<GetReviewCompletedEventArgs> GetReviewCompleted;
        // GetReviewAsync

        internal void GetReviewAsync(object userState)
        {
            // Queued on the dispatcher like the other queries, so doGetReview and the GetReviewXps
            // handler run on the UI thread.
            Application.Current.Dispatcher.BeginInvoke(new doGetxxWork(doGetReview), userState);
        }
        // do
        private void doGetReview(object userState)
        {
            // Need to find out if review is closed or not.
            if (!mIsClosed && !mIsDisconnected)
                mService.GetReviewStatus(this);

            // Every field of the returned info comes from this object, read after the status call
            // above.
            var sli = new ClientReviewInfo();

            sli.Title = Title;
            // PublishDate.UtcDateTime gives the instant in UTC, labelled as UTC, whatever the
            // stored offset.
            sli.CreateDate = PublishDate.UtcDateTime;
            sli.AuthorName = PublishingAuthorName;
            sli.Duration = Duration;
            sli.ReviewID = ReviewId;
            sli.Suffix = Suffix;
            // Only whether a passcode exists is reported, never the passcode itself.
            sli.PasscodeRequired = !string.IsNullOrEmpty(Passcode);

            var eargs = new GetReviewXpsEventArgs();

            if (GetReviewXps != null)
            {
                // The handler is called synchronously and is expected to fill XpsDoc; the
                // exception below is thrown on the dispatcher, not to the caller of
                // GetReviewAsync.
                GetReviewXps(this, eargs);

                sli.Document = eargs.XpsDoc;
            }
            else
                throw new InvalidOperationException("GetReviewXps event must be handled.");

            // There is no service reply to wait for here, so the completed event is raised within
            // the same dispatcher callback.
            var args = new GetReviewCompletedEventArgs(new object[] { sli }, null, false, userState);

            if (GetReviewCompleted != null)
                GetReviewCompleted(this, args);
            
        }
        #endregion

        #region GetReviewers
        internal event EventHandler<GetReviewersCompletedEventArgs> GetReviewersCompleted;

        // GetReviewersAsync
        internal void GetReviewersAsync(object userState)
        {
            Application.Current.Dispatcher.BeginInvoke(new doGetxxWork(doGetReviewers), userState);
        }
        // do
        private void doGetReviewers(object userState)
        {
            // Offline, all saved reviewers are returned in stored order, with no filter.
            if (mIsClosed || mIsDisconnected || (mService == null))
            {
                var sli = new List<ReviewerInfo>();

                foreach (ReviewerInfoEx rev in mReviewers)
                {
                    sli.Add(rev.ToReviewerInfo());
                }

                if (GetReviewersCompleted != null)
                {
                    var args = new GetReviewersCompletedEventArgs(new object[] { sli }, null, false, userState);
                    GetReviewersCompleted(this, args);
                }
            }
            else
            {
                mService.ReviewSvc.GetReviewersCompleted += ReviewSvc_GetReviewersCompleted;
                mService.ReviewSvc.GetReviewersAsync(mReviewId, userState);
            }
        }

        void ReviewSvc_GetReviewersCompleted(object sender, GetReviewersCompletedEventArgs e)
        {
            mService.ReviewSvc.GetReviewersCompleted -= ReviewSvc_GetReviewersCompleted;
            if (e.Error == null)
            {
                // update local store
                mReviewers.Clear();

                // A successful reply replaces the saved reviewers wholesale, unlike comments,
                // which are merged, so a reviewer missing from the reply is dropped locally.
                foreach (var rev in e.Result)
                {
                    mReviewers.Add(new ReviewerInfoEx(rev));
                }

                // pass the original event thru
                if (GetReviewersCompleted != null)
                    GetReviewersCompleted(this, e);
            }
            else
            {
                // Falls back to the saved reviewers with the same user state after marking the
                // review disconnected.
                IsDisconnected = true;
                // try local store
                doGetReviewers(e.UserState);
            }
        }
        #endregion

        #region GetReviewersStatus

        internal event EventHandler<GetReviewersStatusCompletedEventArgs> GetReviewersStatusCompleted;

        // GetReviewersStatusAsync
        internal void GetReviewersStatusAsync(object userState)
        {
            Application.Current.Dispatcher.BeginInvoke(new doGetxxWork(doGetReviewersStatus), userState);
        }
        // do
        private void doGetReviewersStatus(object userState)
        {
            // No status is saved locally, so offline subscribers receive an empty list.
            if (mIsClosed || mIsDisconnected || (mService == null))
            {
                if (GetReviewersStatusCompleted != null)
                {
                    var stat = new List<ReviewerStatus>();
                    var args = new GetReviewersStatusCompletedEventArgs(new object[] { stat }, null, false, userState);
                    GetReviewersStatusCompleted(this, args);
                }
            }
            else
            {
                mService.ReviewSvc.GetReviewersStatusCompleted += ReviewSvc_GetReviewersStatusCompleted;
                mService.ReviewSvc.GetReviewersStatusAsync(mReviewId, userState);
            }

        }

        void ReviewSvc_GetReviewersStatusCompleted(object sender, GetReviewersStatusCompletedEventArgs e)
        {
            mService.ReviewSvc.GetReviewersStatusCompleted -= ReviewSvc_GetReviewersStatusCompleted;

            if (e.Error == null)
            {
                // pass the original event thru
                if (GetReviewersStatusCompleted != null)
                    GetReviewersStatusCompleted(this, e);
            }
            else
            {
                // After a failed reply the fallback above is taken, so subscribers get an empty
                // list.
                IsDisconnected = true;
                // try local store
                doGetReviewersStatus(e.UserState);
            }
        }
        #endregion

        #region AddComments
        internal event EventHandler<AsyncCompletedEventArgs> AddCommentsCompleted;
        /// <summary>
        /// Shared by the add and delete paths, which both take the comment list and a user state.
        /// </summary>
        private delegate void doAddRemoveCommentsWork(List<CommentInfo> comments, object userState) ;

        // AddCommentsAsync
        
        internal void AddCommentsAsync(List<CommentInfo> comments, object userState)
        {
            // Only queues the call; the check and the service request both happen later on the
            // dispatcher.
            Application.Current.Dispatcher.BeginInvoke(new doAddRemoveCommentsWork(doAddComments), comments, userState);
        }
        // do
        private void doAddComments(List<CommentInfo> comments, object userState)
        {
            // Because this runs on the dispatcher, the exception surfaces there rather than to the
            // caller of AddCommentsAsync.
            if (mIsClosed || mIsDisconnected)
                throw new InvalidOperationException("cannot add comments while disconnected");

            mService.ReviewSvc.AddCommentsCompleted += ReviewSvc_AddCommentsCompleted;
            mService.ReviewSvc.AddCommentsAsync(comments, mReviewId, userState);
        }

        void ReviewSvc_AddCommentsCompleted(object sender, AsyncCompletedEventArgs e)
        {
            mService.ReviewSvc.AddCommentsCompleted -= ReviewSvc_AddCommentsCompleted;

            // AddCommentsCompleted is raised only on success; a failed reply only sets
            // IsDisconnected.
            if (e.Error == null)
            {
                if (AddCommentsCompleted != null)
                    AddCommentsCompleted(this, e);
            }
            else
            {
                // Could not reach server.
                IsDisconnected = true;
            }
        }
        #endregion

        #region DeleteComments
        internal event EventHandler<AsyncCompletedEventArgs> DeleteCommentsCompleted;

        // DeleteCommentsAsync
        internal void DeleteCommentsAsync(List<CommentInfo> comments, object userState)
        {
            Application.Current.Dispatcher.BeginInvoke(new doAddRemoveCommentsWork(doRemoveComments), comments, userState);
        }
        // do
        private void doRemoveComments(List<CommentInfo> comments, object userState)
        {
            // As with adding, this throws on the dispatcher thread, not to the caller of
            // DeleteCommentsAsync.
            if (mIsClosed || mIsDisconnected)
                throw new InvalidOperationException("cannot remove comments while disconnected");

            mService.ReviewSvc.DeleteCommentsCompleted += ReviewSvc_DeleteCommentsCompleted;
            mService.ReviewSvc.DeleteCommentsAsync(comments, ReviewId, userState);
        }


        void ReviewSvc_DeleteCommentsCompleted(object sender, AsyncCompletedEventArgs e)
        {
            mService.ReviewSvc.DeleteCommentsCompleted -= ReviewSvc_DeleteCommentsCompleted;

            // DeleteCommentsCompleted is raised only on success; a failed reply only sets
            // IsDisconnected.
            if (e.Error == null)
            {
                if (DeleteCommentsCompleted != null)
                    DeleteCommentsCompleted(this, e);
            }
            else
            {
                // Could not reach server.
                IsDisconnected = true;
            }
        }

        #endregion

        #region ReportError
        /// <summary>
        /// A plain delegate field rather than an event, so any code in the assembly can assign or
        /// invoke it. It is raised for failed replies too, and a failure here does not set
        /// IsDisconnected.
        /// </summary>
        internal EventHandler<AsyncCompletedEventArgs> ReportErrorCompleted;
        
        // ReportErrorAsync
        internal void ReportErrorAsync(string info, object userState)
        {
            // The report is sent with the text as given and carries no review id.
            Application.Current.Dispatcher.BeginInvoke(new doReportErrorWork(doReportError), info, userState);
        }
        private delegate void doReportErrorWork(string info, object userState);
        // do
        private void doReportError(string info, object userState)
        {
            if (mIsClosed || mIsDisconnected)
            {
                throw new InvalidOperationException("disconnected");
            }

            mService.ReviewSvc.ReportErrorCompleted += ReviewSvc_ReportErrorCompleted;
            mService.ReviewSvc.ReportErrorAsync(info, userState);
        }

        void ReviewSvc_ReportErrorCompleted(object sender, AsyncCompletedEventArgs e)
        {
            mService.ReviewSvc.ReportErrorCompleted -= ReviewSvc_ReportErrorCompleted;

            if (ReportErrorCompleted != null)
                ReportErrorCompleted(this, e);
        }
        #endregion
        
        #region Serialization

        /// <summary>
        /// Writes the scalar fields by name first and the three collections as nested items last;
        /// Load reads data by name and then walks the items, so both sides must keep these names.
        /// mInviteMsg and mTempDocumentStorage are not saved.
        /// </summary>
        void IDnaSerializable.Save(IDnaSerializationContext context)
        {
            context.WriteData("Id", IdPair);
            context.WriteData("ReviewId", mReviewId);
            context.WriteData("Title", mTitle);
            context.WriteData("Duration", mDuration);
            context.WriteData("PublishDate", mPublishDate);
            context.WriteData("IsClosed", mIsClosed);
            context.WriteData("PublishingAuthorEmail", mPublishingAuthorEmail);
            context.WriteData("PublishingAuthorName", mPublishingAuthorName);
            
            // A passcode is stored encrypted with SymmetricEncryption under a key built into this
            // code; no passcode is written as an empty string, which Load reads as no passcode.
            if (!string.IsNullOrEmpty( mPasscode))
            {
                var sen = new SymmetricEncryption("PASSCODE_KEY_PLACEHOLDER");
                context.WriteData("Passcode", sen.Encrypt(mPasscode));
            }
            else
                context.WriteData("Passcode", string.Empty);

            context.WriteData("Suffix", mSuffix);
            context.WriteData("IsTrial", mIsTrial);

            // Each collection writes its own children as nested items through its own Save.
            context.WriteItem("Invitees", mInvitees);
            context.WriteItem("Comments", mComments);
            context.WriteItem("Reviewers", mReviewers);
 
        }

        /// <summary>
        /// Values go straight into the backing fields, so no change notifications fire, and the
        /// Duration range and trial checks are not applied to saved values.
        /// </summary>
        void IDnaSerializable.Load(IDnaDeserializationContext context)
        {
            // The saved id is read through the project's IdProvider mapping and applied with
            // SetSpecificId, which matches the constructor not calling SetNewId when loading.
            SetSpecificId(context.ReadMappedId("Id", Project.IdProvider).Value);
            mReviewId = context.ReadInt64("ReviewId");
            mTitle = context.ReadString("Title");
            mDuration = context.ReadInt32("Duration");
            mPublishDate = context.ReadDateTimeOffset("PublishDate");
            mIsClosed = context.ReadBoolean("IsClosed");
            mPublishingAuthorEmail = context.ReadString("PublishingAuthorEmail");
            mPublishingAuthorName = context.ReadString("PublishingAuthorName");
            mSuffix = context.ReadInt32("Suffix");
            mIsTrial = context.ReadBoolean("IsTrial");

            var dodPass = context.ReadString("Passcode");
            // An empty value leaves mPasscode as it was, which is null for a freshly constructed
            // review.
            if (!string.IsNullOrEmpty(dodPass))
            {
                // Decrypt it
                var sen = new SymmetricEncryption("PASSCODE_KEY_PLACEHOLDER");
                mPasscode = sen.Decrypt(dodPass);
            }

            string type;
            // Items are matched by name in whatever order they appear, and an item with another
            // name is not read here; each collection's Load appends to what its list already
            // holds.
            while ((type = context.NextItem()) != null)
            {
                if (type == "Invitees")
                    context.ReadItem(mInvitees);
                if (type == "Comments")
                    context.ReadItem(mComments);
                if (type == "Reviewers")
                    context.ReadItem(mReviewers);
            }
        }

        #endregion

        /// <summary>
        /// Guards mPublishDocumentIsRunning and mPublishReviewAsyncContext across the calling
        /// thread, the completion callback and CancelAsync.
        /// </summary>
        private readonly object mSync = new object();

        /// <summary>
        /// Exposed as List&lt;Reviewer&gt; through Invitees; it saves each reviewer as a nested
        /// "Reviewer" item and reads them back in order.
        /// </summary>
        private class ReviewerCollection : List<Reviewer>, IDnaSerializable
        {
            public void Save(IDnaSerializationContext context)
            {
                foreach (Reviewer reviewer in this)
                {
                    context.WriteItem("Reviewer", reviewer);
                }
            }

            public void Load(IDnaDeserializationContext context)
            {
                // Reads nested items until NextItem returns null and creates a fresh Reviewer for
                // each, so the list keeps the saved order.
                while (context.NextItem() != null)
                {
                    Reviewer reviewer = new Reviewer();

                    context.ReadItem(reviewer);

                    Add(reviewer);
                }
            }
        }

        /// <summary>
        /// Backing store for offline comment queries and for the online merge; each comment is
        /// saved as a nested "Comment" item.
        /// </summary>
        private class CommentInfoCollection : List<CommentInfoEx>, IDnaSerializable
        {
            void IDnaSerializable.Save(IDnaSerializationContext context)
            {
                foreach (CommentInfoEx comm in this)
                {
                    context.WriteItem("Comment", comm);
                }
            }

            void IDnaSerializable.Load(IDnaDeserializationContext context)
            {
                // Appends to the list, so entries already present are kept alongside the loaded
                // ones.
                while (context.NextItem() != null)
                {
                    var cie = new CommentInfoEx();

                    context.ReadItem(cie);

                    Add(cie);
                }
            }
        }

        /// <summary>
        /// Saved reviewer details, written as "Reviewer" items like the invitee list but holding
        /// ReviewerInfoEx; each successful reviewer fetch replaces them wholesale.
        /// </summary>
        private class ReviewerInfoCollection : List<ReviewerInfoEx>, IDnaSerializable
        {
            void IDnaSerializable.Save(IDnaSerializationContext context)
            {
                foreach (ReviewerInfoEx rev in this)
                {
                    context.WriteItem("Reviewer", rev);
                }
            }

            void IDnaSerializable.Load(IDnaDeserializationContext context)
            {
                while (context.NextItem() != null)
                {
                    var cie = new ReviewerInfoEx();

                    context.ReadItem(cie);

                    Add(cie);
                }
            }
        }

    }
}
