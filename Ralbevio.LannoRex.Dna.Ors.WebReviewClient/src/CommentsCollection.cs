/*
 * Keeps an observable list of review comments in step with the review service. Local adds and
 * removes raised through OnCollectionChanged are posted or deleted on the server, encrypted when
 * the review has a passcode. Each successful add or delete, and each 45-second timer tick, fetches
 * the comments newer than the highest server ID seen so far. MergeServiceList folds those comments
 * into the tree of top-level comments and replies. The same change handler also keeps a second,
 * bindable list of visible top-level comments and the annotation store in step, leaving out
 * reviewers in the filtered list.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using FirstFloor.Documents;
using System.ServiceModel;
using System.Windows.Documents;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Windows.Threading;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Ors.Services.Review;
using FirstFloor.Documents.Annotations.Storage;

namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient
{
    /// <summary>
    /// Holds a collection of comments for a review.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "CommentsCollection")]
    public class CommentsCollection:ObservableCollection<Comment>
    {
        private ReviewModel mParent;
        /// <summary>
        /// Highest ServerId merged so far; fetches ask for IDs from this value plus one, so a value
        /// of 41 requests 42 onward.
        /// </summary>
        private long mLastRecievedID;
        /// <summary>
        /// True only while MergeServiceList runs; it stops merged comments from being posted back
        /// and postpones the page-header pass.
        /// </summary>
        private bool mIsMerging;
        /// <summary>
        /// Set when new comments are posted and cleared when the later fetch ends; while it is true,
        /// removals throw and adds wait to be posted after that fetch succeeds.
        /// </summary>
        private bool mIsSending;
        private bool mSendingQued;
        /// <summary>
        /// Top-level comments of reviewers not in the filtered list; this is what the view binds
        /// to, while the collection itself also holds filtered comments.
        /// </summary>
        private ObservableCollection<Comment> mBindedCommentsCollection;
        private AnnotationStore mAnnotationsStore;
        private ObservableCollection<Reviewer> mFilteredReviewers;
        private IReviewSource mReviewSvc;
        private DispatcherTimer mCommentRefreshTimer;
        internal event EventHandler<NewCommentRetrievedEventArgs> NewCommentRetrieved;
        /// <summary>
        /// Set after the first merge ends, so the first load raises no NewCommentRetrieved events.
        /// </summary>
        private bool mFirstMergeCompleted;
        private SymmetricEncryption mEncryptor;

        /// <summary>
        /// Consecutive communication failures on fetches; reset by any successful fetch.
        /// </summary>
        private int mCommErrorCount = 0;

        #region Public Properties

        internal DispatcherTimer RefreshTimer
        {
            get { return mCommentRefreshTimer; }
        }

        /// <summary>
        /// Gets a collection of reviewers that are filtered from the view
        /// </summary>
        public ObservableCollection<Reviewer> FilteredReviewers
        {
            get { return this.mFilteredReviewers; }
        }

        /// <summary>
        /// Gets the annotation store of the comments (used to populate the FlowDocumentReader)
        /// </summary>
        public AnnotationStore AnnotationStore
        {
            get { return mAnnotationsStore; }
        }

        /// <summary>
        /// Gets bindable comments collection.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId="CommentsCollection")]
        public ObservableCollection<Comment> BindableCommentsCollection
        {
            get { return mBindedCommentsCollection; }
        }

        /// <summary>
        /// Gets a specified comment from the underlying collection of comments.
        /// </summary>
        /// <param name="clientToken"></param>
        /// <returns></returns>
        public Comment this[string clientToken]
        {
            get 
            {
                // Guid.Parse throws for a string that is not a GUID, and only top-level items are
                // searched, not nested replies.
                Guid token = Guid.Parse(clientToken);
                foreach(Comment comment in this.Items)
                {
                    if(comment.ClientToken == token)
                    {
                        return comment;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Gets whether a user is currently waiting on the client server comments synchronised.
        /// </summary>
        public bool IsSending
        {
            get { return mIsSending; }
            private set
            {
                mIsSending = value;
                OnPropertyChanged(new PropertyChangedEventArgs("IsSending"));
            }
        }


        #endregion

        #region Private Methods

        /// <summary>
        /// Built once from the passcode of the first call and reused afterwards, so later calls
        /// ignore their argument.
        /// </summary>
        private SymmetricEncryption getEncryptor(string passcode)
        {
            if(mEncryptor == null)
            {
                mEncryptor = new SymmetricEncryption(passcode);
            }
            return mEncryptor;
        }

        /// <summary>
        /// Posts those of the given comments that have no server ID yet: new comments, or all of
        /// them once a post that was awaiting its confirming fetch has been confirmed.
        /// </summary>
        private void postComments(System.Collections.IEnumerable comments)
        {
            List<CommentInfo> sentlist = new List<CommentInfo>();
            foreach (Comment comment in comments)
            {
                // Only comments without a server ID are posted, so comments that already
                // came from the server are not sent again.
                if (comment.ServerId == 0)
                    sentlist.Add(comment.GetServerCommentInfo());
            }
            if (sentlist.Count > 0)
            {
                this.IsSending = true;
                if (!String.IsNullOrEmpty(mParent.Passcode))
                {
                    foreach (CommentInfo ci in sentlist)
                    {                                
                        // The text is encrypted per CommentInfo before sending, matching
                        // the decryption in deserializeInnerServerComment.
                        ci.Comment = getEncryptor(mParent.Passcode).Encrypt(ci.Comment);
                    }
                }
                mReviewSvc.AddCommentsAsync(sentlist, mParent.Id);
            }
        }

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent"></param>
        public CommentsCollection(ReviewModel parent)    
        {
            mBindedCommentsCollection = new ObservableCollection<Comment>();
            mFilteredReviewers = new ObservableCollection<Reviewer>();
            mFilteredReviewers.CollectionChanged += mFilteredReviewers_CollectionChanged;

            mParent = parent;
                  
            // Add and delete completions share one handler, which on success starts a fetch whose
            // result arrives in mReviewSvc_GetCommentsCompleted.
            mReviewSvc = ReviewModel.GetReviewSource(mParent.ReviewSource);

            mCommentRefreshTimer = new DispatcherTimer();
            mCommentRefreshTimer.Tick += mCommentRefreshTimer_Tick;
            mCommentRefreshTimer.Interval = new TimeSpan(0, 0, 45);
            // The timer starts only if auto refresh is on at construction; each tick checks
            // AutoRefresh again.
            if(mParent.AutoRefresh)
            {
                mCommentRefreshTimer.Start();
            }
            mAnnotationsStore = new AnnotationStore();

            mReviewSvc.AddCommentsCompleted += mReviewSvc_AddRemoveCommentsCompleted;
            mReviewSvc.DeleteCommentsCompleted += mReviewSvc_AddRemoveCommentsCompleted;
            mReviewSvc.GetCommentsCompleted += mReviewSvc_GetCommentsCompleted;
        }

        /// <summary>
        /// Looks though the collection of comments searching for comments with the matching ClientToken
        /// </summary>
        /// <param name="clientToken"></param>
        /// <returns></returns>
        internal Comment FindComment(Guid clientToken)
        {
            // Depth-first search: each top-level comment is checked, then all of its descendants,
            // before moving to the next top-level comment.
            foreach (Comment comment in this)
            {
                if(comment.ClientToken == clientToken)
                {
                    return comment;
                }
                
                Comment subComment = findComment(comment,clientToken);
                if(subComment!=null)
                {
                    return subComment;
                }
            }
            return null;
        }

        /// <summary>
        /// Merges a list of comments retrieved from the server
        /// </summary>
        /// <param name="serverComments"></param>
        internal void MergeServiceList(List<CommentInfo> serverComments)
        {
            // While this flag is set, OnCollectionChanged neither posts the merged comments back
            // to the server nor recomputes page headers.
            mIsMerging = true;
            if (mParent != null)
            {
                mAnnotationsStore.BeginEdit();
            }
            try
            {
                // Comments we have recieved but don't yet have a parent for.
                List<Comment> unparentedComments = new List<Comment>();
                // Server comments are processed in list order; a reply whose parent has not been
                // placed yet is held back in unparentedComments.
                foreach (CommentInfo serverComment in serverComments)
                {
                    // If we don't have a comment with the received token then add it.
                    if (this[serverComment.ClientToken.ToString()] == null)
                    {
                        // Create a new comment using the info from the service.
                        Comment comment = new Comment(mParent) { 
                            ClientToken = serverComment.ClientToken,
                            ServerId = serverComment.ServerID,
                            ParentCommentToken = serverComment.ParentID
                        };
                        // Deserializing also sets Postdate, and the next line replaces it with the
                        // server time converted to local time, so the server timestamp wins.
                        this.deserializeInnerServerComment(comment, serverComment.Comment);
                        comment.Postdate = new DateTimeOffset(serverComment.PostServerUtcTime.ToLocalTime());
                        
                        // The comment will have a null reviewer if this reviewer was not found.
                        if (comment.Reviewer == null)
                        {
                            break;
                        }

                        // The ID is recorded before the duplicate check below, so the next fetch
                        // skips this comment even if it is not added.
                        if (comment.ServerId > mLastRecievedID)
                        {
                            mLastRecievedID = comment.ServerId;
                        }

                        // If we already have the comment within our collection, abort the merge.
                        if (this.FindComment(comment.ClientToken) != null)
                        {
                            break;
                        }
                        // Comments posted after the previous session ended are marked as new to
                        // this user.
                        if (comment.Postdate.ToUniversalTime() > mParent.LastSessionEndStamp.ToUniversalTime())
                        {
                            comment.IsMergedAfterLoad = true;
                        }

                        if (comment.ParentCommentToken == Guid.Empty)
                        {                        
                            // Adding raises OnCollectionChanged, which puts the comment into the
                            // bindable list and the annotation store unless its reviewer is
                            // filtered.
                            this.Add(comment);
                        }
                        else
                        {
                            Comment parent = this.FindComment(comment.ParentCommentToken);
                            if (parent != null)
                            {
                                comment.Parent = parent;
                                parent.SubComments.Add(comment);
                                parent.SubComments.BubbleSort();
                            }
                            else
                            {
                                unparentedComments.Add(comment);
                            }
                        }

                        // Only merges after the first one raise this event, and only when a
                        // handler is attached.
                        if (NewCommentRetrieved != null && mFirstMergeCompleted)
                        {
                            comment.IsMergedAfterLoad = true;
                            NewCommentRetrieved(this, new NewCommentRetrievedEventArgs(comment));
                        }
                    }
                    else
                    {
                        // If the comment has no parent token then just update the server token (code above already took care of creating new comments)
                        if (serverComment.ParentID == Guid.Empty)
                        {
                            // The token is a top-level item, so this is a comment posted from this
                            // client, and the server now supplies its ServerId.
                            this[serverComment.ClientToken.ToString()].ServerId = serverComment.ServerID;
                        }
                        // This comment has a parent in which case we need to find the parent in this hierarchy.
                        else
                        {
                            // Find the parent and update the comment.
                            Comment parent = this.FindComment(serverComment.ParentID);
                            if (parent != null)
                            {
                                foreach (Comment subComment in parent.SubComments)
                                {
                                    if (subComment.ClientToken == serverComment.ClientToken)
                                    {
                                        subComment.ServerId = serverComment.ServerID;
                                    }
                                }
                            }
                            else
                            {
                                // The exception escapes the merge after the finally block has
                                // closed the annotation store edit.
                                throw new InvalidOperationException("Cannot find parent comment");
                            }
                        }
                    }
                }
                                
                // Repeats passes until one places nothing; a reply whose parent was itself waiting
                // gets placed in a later pass. Replies whose parents never arrive stay unplaced.
                bool foundAll = false;
                while (!foundAll && unparentedComments.Count > 0)
                {
                    foundAll = true;
                    // Iterating backwards lets entries be removed inside the loop without skipping
                    // the ones not yet visited.
                    for (int i = unparentedComments.Count-1; i >= 0; i--)
                    {
                        Comment parent = this.FindComment(unparentedComments[i].ParentCommentToken);
                        if (parent != null)
                        {
                            foundAll = false;
                            unparentedComments[i].Parent = parent;
                            parent.SubComments.Add(unparentedComments[i]);
                            unparentedComments.Remove(unparentedComments[i]);
                        }
                    }
                }            
            }
            finally
            {
                mIsMerging = false;
                if (mParent != null)
                {
                    mAnnotationsStore.EndEdit();
                }
                // Set in the finally block, so even a failed first merge counts as the initial
                // load.
                if (!mFirstMergeCompleted)
                {
                    mFirstMergeCompleted = true;
                }
            }
            // Runs after mIsMerging is cleared; while the flag is set the method does nothing.
            setPageHeaderVisibilityProperty();
        }

        /// <summary>
        /// Marks the first comment of each page in page order, for example pages 2, 2, 5 give true,
        /// false, true; OrderBy is stable, so ties keep their bindable order. A comment on page 0
        /// or below is never marked first.
        /// </summary>
        private void setPageHeaderVisibilityProperty()
        {
            if (!mIsMerging)
            {
                ObservableCollection<Comment> sortedComments = new ObservableCollection<Comment>(mBindedCommentsCollection.OrderBy(comment => comment.PageNumber));
                int lowest = 0;
                foreach (Comment comment in sortedComments)
                {
                    if (comment.PageNumber > lowest)
                    {
                        comment.IsFirstOnPage = true;
                        lowest = comment.PageNumber;
                    }
                    else
                    {
                        comment.IsFirstOnPage = false;
                    }
                }
            }
        }

        /// <summary>
        /// Recursive depth-first search of one comment's reply tree, returning the first match or
        /// null.
        /// </summary>
        private Comment findComment(Comment parent, Guid clientToken)
        {
            foreach (Comment child in parent.SubComments)
            {
                if (child.ClientToken == clientToken)
                {
                    return child;
                }
                else
                {
                    Comment found = findComment(child, clientToken);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        private void deserializeInnerServerComment(Comment comment, string commentString)
        {
            // Server text is encrypted whenever the review has a passcode, so it is decrypted
            // before being read as XML.
            if (!String.IsNullOrEmpty(mParent.Passcode))
            {
                commentString = getEncryptor(mParent.Passcode).Decrypt(commentString);
            }
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(commentString)))
            {
                // The decrypted text is UTF-8 XML of an InnerComment, which carries the text,
                // author email, post date, annotation data and page number.
                DataContractSerializer serializer = new DataContractSerializer(typeof(InnerComment));
                InnerComment serialized = (InnerComment)serializer.ReadObject(stream);
                comment.Text = serialized.Comment;
                comment.Reviewer = this.mParent.FetchReviewer(serialized.Email);
                comment.Postdate = serialized.Postdate;
                comment.AnnotationData = serialized.AnnotationData;
                comment.PageNumber = serialized.PageNumber;
            }
        }

        void mReviewSvc_GetCommentsCompleted(object sender, GetCommentsCompletedEventArgs e)
        {
            if (e.Error == null && !e.Cancelled)
            {
                // An empty result skips the merge but still ends the sending state.
                if(e.Result.Count > 0)
                    this.MergeServiceList(e.Result);

                this.IsSending = false;
                mCommErrorCount = 0;
                if (mSendingQued)
                {
                    mSendingQued = false;
                    postComments(this);
                }

            }
            else if (e.Error != null)
            {
                this.IsSending = false;
                FaultException<OrsFault> fe = e.Error as FaultException<OrsFault>;
                // A closed review is signalled by the fault text; the review becomes read-only and
                // the message is shown only once.
                if (fe != null && fe.Detail.Content == "Review is closed.")
                {
                    if (!mParent.IsReadOnly)
                    {
                        mParent.IsReadOnly = true;
                        MessageBox.Show("The review is closed.", "Online Review", MessageBoxButton.OK);                                                
                    }
                }
                else if (e.Error is CommunicationException || e.Error.InnerException is CommunicationException)
                {
                    mCommErrorCount++;
                    // The fourth consecutive communication failure throws; other errors are left
                    // without action.
                    if (mCommErrorCount > 3)
                        throw new OrsUnhandledException("CommentsCollection - GetCommentsCompleted", e.Error);
                }
                    
            }
        }

        void mReviewSvc_AddRemoveCommentsCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error == null && !e.Cancelled)
            {
                // Fetches only comments newer than the last merged ID, which brings back the
                // server IDs of the comments just posted.
                mReviewSvc.GetCommentsAsync(mParent.Id, mLastRecievedID + 1);
            }
            else if (e.Error != null)
            {
                FaultException<OrsFault> fe = e.Error as FaultException<OrsFault>;
                if (fe != null && fe.Detail.Content == "Review is closed.")
                {
                    if (!mParent.IsReadOnly)
                    {
                        mParent.IsReadOnly = true;
                        MessageBox.Show("The review is closed.", "Online Review", MessageBoxButton.OK);
                    }
                }
                else
                {
                    // Any failure other than the closed-review fault throws.
                    throw new OrsUnhandledException("CommentsCollection - AddRemoveCommentsCompleted", e.Error);   
                }
            }
        }      

        void mCommentRefreshTimer_Tick(object sender, EventArgs e)
        {
            // A fetch is skipped while a post or merge is in progress, while auto refresh is off,
            // or while the review itself is loading.
            if (!mIsSending && !mIsMerging && mParent.AutoRefresh && !mParent.GetReviewIsBusy)
            {
                mReviewSvc.GetCommentsAsync(mParent.Id, mLastRecievedID + 1);
            }
        }

        void mFilteredReviewers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove actions are handled; other changes to the filtered list have no
            // effect.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (Reviewer reviewer in e.NewItems)
                {
                    // Iterating backwards keeps indexes of unvisited items valid while matching
                    // comments are removed.
                    for (int i = this.mBindedCommentsCollection.Count - 1; i >= 0; i-- )
                    {
                        if (this.mBindedCommentsCollection[i].Reviewer == reviewer)
                        {
                            FirstFloor.Documents.Annotations.Annotation annotation = this.mBindedCommentsCollection[i].GetAnnotation();
                            if (annotation != null)
                            {
                                this.mAnnotationsStore.Remove(annotation);
                            }
                            this.mBindedCommentsCollection.Remove(this.mBindedCommentsCollection[i]);
                        }
                    }                
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (Reviewer reviewer in e.OldItems)
                {
                    foreach (Comment comment in this)
                    {
                        // Only top-level comments are restored, and the Contains check prevents
                        // showing a comment twice.
                        if (comment.Parent == null && comment.Reviewer == reviewer && !this.mBindedCommentsCollection.Contains(comment))
                        {
                            this.mBindedCommentsCollection.Add(comment);
                            FirstFloor.Documents.Annotations.Annotation annotation = comment.GetSerializedAnnotation();
                            if (annotation != null)
                            {
                                this.mAnnotationsStore.Add(annotation);
                            }
                        }                        
                    }                               
                }
            }
        }

        internal void RemoveSubComment(Comment subComment)
        {
            // The parent must be a top-level item of this collection, otherwise this throws before
            // anything is removed.
            if (!this.Contains(subComment.Parent))
            {
                throw new InvalidOperationException("No parent comment");
            }
            subComment.Parent.SubComments.Remove(subComment);
            // Raising a Remove event sends the reply through the same path as other removals,
            // which removes its annotation and deletes it on the server.
            NotifyCollectionChangedEventArgs e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove,subComment,0);
            this.OnCollectionChanged(e);
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // A null argument is ignored, so no event reaches listeners.
            if(e==null)
                return;

            if (!mIsMerging && e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (Comment comment in e.NewItems)
                {
                    // A local reply is added to this collection with Parent already set, and here
                    // it is also attached to its parent's SubComments.
                    if (comment.Parent != null)
                    {
                        comment.Parent.SubComments.Add(comment);
                    }
                }

                if (!mIsSending)
                {
                    postComments(e.NewItems);
                }
                else
                {
                    this.mSendingQued = true;
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (object item in e.NewItems)
                {
                    Comment newComment = (Comment)item;
                    // Comments by filtered reviewers stay in this collection but get no bindable
                    // entry or annotation.
                    if (!this.mFilteredReviewers.Contains(newComment.Reviewer))
                    {
                        if (newComment.Parent == null)
                        {
                            mBindedCommentsCollection.Add(newComment);
                            FirstFloor.Documents.Annotations.Annotation annotation = newComment.GetSerializedAnnotation();
                            if (annotation != null && !this.mAnnotationsStore.Contains(annotation))
                            {
                                this.mAnnotationsStore.BeginEdit();
                                this.mAnnotationsStore.Add(annotation);
                                this.mAnnotationsStore.EndEdit();
                                Ralbevio.LannoRex.Dna.Ors.WebReviewClient.CustomAnnotations.HighlightEx highlight = annotation as Ralbevio.LannoRex.Dna.Ors.WebReviewClient.CustomAnnotations.HighlightEx;
                                if (highlight != null)
                                {
                                    // A highlight whose first text range is empty (start equals
                                    // end) keeps its annotation but gets no annotation name.
                                    if (highlight.TextRanges[0].Start != highlight.TextRanges[0].End)
                                        newComment.AnnotationName = annotation.AnnotationType.LocalName;
                                }
                                else
                                {
                                    newComment.AnnotationName = annotation.AnnotationType.LocalName;
                                }
                            }
                        }
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (object item in e.OldItems)
                {
                    Comment comment = (Comment)item;
                    List<Comment> removedSubComments = new List<Comment>();
                    if (this.mBindedCommentsCollection.Contains(comment))
                    {
                        this.mBindedCommentsCollection.Remove(comment);
                        // Removing each reply that is also a top-level item re-enters this method,
                        // which handles the reply's own bindable entry, annotation and replies.
                        foreach (Comment subComment in comment.SubComments)
                        {
                            if (this.Contains(subComment))
                            {
                                removedSubComments.Add(subComment);
                                this.Remove(subComment);
                            }
                        }
                    }
                    if (mParent != null)
                    {
                        for (int i = mAnnotationsStore.Count - 1; i >= 0; i--)
                        {
                            // The annotation's first author holds the comment's client token; only
                            // the first match is removed, because setting i to -1 ends the loop.
                            if (mAnnotationsStore[i].Authors[0] == comment.ClientToken.ToString())
                            {
                                mAnnotationsStore.BeginEdit();
                                mAnnotationsStore.Remove(mAnnotationsStore[i]);
                                mAnnotationsStore.EndEdit();
                                i = -1; //Stop the for loop
                            }
                        }
                    }
                    if (!mIsSending)
                    {
                        List<CommentInfo> deleteList = new List<CommentInfo>();
                        foreach (Comment commentToDelete in e.OldItems)
                        {
                            // Only comments the server knows (ServerId above 0) are deleted there,
                            // together with their direct replies that also have server IDs.
                            if (commentToDelete.ServerId > 0)
                            {
                                deleteList.Add(commentToDelete.GetServerCommentInfo());
                                foreach (Comment subCommentToDelete in commentToDelete.SubComments)
                                {
                                    if (subCommentToDelete.ServerId > 0 && !removedSubComments.Contains(subCommentToDelete))
                                    {
                                        deleteList.Add(subCommentToDelete.GetServerCommentInfo());
                                    }
                                }
                            }
                        }
                        if (deleteList.Count > 0)
                        {                        
                            mReviewSvc.DeleteCommentsAsync(deleteList, mParent.Id);
                        }
                    }
                    else
                    {
                        // Removal while a post is outstanding throws after the bindable list and
                        // annotation store have already been updated.
                        throw new InvalidOperationException("Cannot delete the comment at this time");
                    }
                }
            }
            setPageHeaderVisibilityProperty();
            // The base event is raised last, so listeners see the bindable list, annotation store
            // and page headers already updated.
            base.OnCollectionChanged(e);
        }
    }
}
