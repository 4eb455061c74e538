/*
 * Adapts the generated review service client to IReviewSource: each public Async method passes its
 * arguments straight to one shared client, and each of that client's completion events is relayed
 * as this class's own event with this object as sender. Callers subscribe to the matching
 * Completed event before calling the Async method, then read results, errors and cancellation from
 * the relayed event arguments unchanged. All requests share the one client made in the
 * constructor, so results of concurrent calls of the same kind arrive through the same event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Ors.Services.Review;

namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient
{
    public class WebReviewSvc : IReviewSource
    {
        /// <summary>
        /// The single client behind every call; it is created once and never replaced, so the
        /// relays wired in the constructor stay attached for the object's lifetime.
        /// </summary>
        private ReviewSvcClient mReviewSvc;

        public WebReviewSvc()
        {
            // Every relay is attached here before any call can start, so no completion can arrive
            // without its relay. None is ever detached, so the client keeps a reference to this
            // object.
            mReviewSvc = ReviewSvcHelper.GetReviewSvcClient();
            
            mReviewSvc.AddCommentsCompleted += new EventHandler<AsyncCompletedEventArgs>(this.mReviewSvc_AddCommentsCompleted);
            mReviewSvc.ClearOnlineStatusCompleted += new EventHandler<AsyncCompletedEventArgs>(this.mReviewSvc_ClearOnlineStatusCompleted);
            mReviewSvc.DeleteCommentsCompleted += new EventHandler<AsyncCompletedEventArgs>(this.mReviewSvc_DeleteCommentsCompleted);
            mReviewSvc.GetCommentsCompleted += new EventHandler<GetCommentsCompletedEventArgs>(this.mReviewSvc_GetCommentsCompleted);
            mReviewSvc.GetReviewCompleted += new EventHandler<GetReviewCompletedEventArgs>(mReviewSvc_GetReviewCompleted);
            mReviewSvc.GetReviewersCompleted += new EventHandler<GetReviewersCompletedEventArgs>(mReviewSvc_GetReviewersCompleted);
            mReviewSvc.GetReviewersStatusCompleted +=new EventHandler<GetReviewersStatusCompletedEventArgs>(mReviewSvc_GetReviewersStatusCompleted);
            mReviewSvc.ReportErrorCompleted += new EventHandler<AsyncCompletedEventArgs>(mReviewSvc_ReportErrorCompleted);
        }
        


        #region event methods
        #region mReviewSvc_Completed event methods
        /// <summary>
        /// Each relay below follows one pattern: the null check skips forwarding when nobody has
        /// subscribed, and the arguments, including any Error, pass on unchanged with this adapter
        /// rather than the client as sender.
        /// </summary>
        private void mReviewSvc_ReportErrorCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (ReportErrorCompleted != null)
            {
                ReportErrorCompleted(this, e);
            }
        }

        private void mReviewSvc_GetReviewersStatusCompleted(object sender, GetReviewersStatusCompletedEventArgs e)
        {
            if (GetReviewersStatusCompleted != null)
            {
                GetReviewersStatusCompleted(this, e);
            }
        }

        private void mReviewSvc_GetReviewersCompleted(object sender, GetReviewersCompletedEventArgs e)
        {
            if (GetReviewersCompleted != null)
            {
                GetReviewersCompleted(this, e);
            }
        }
                
        private void mReviewSvc_GetReviewCompleted(object sender, GetReviewCompletedEventArgs e)
        {
            if (GetReviewCompleted != null)
            {
                GetReviewCompleted(this, e);
            }
        }

        private void mReviewSvc_GetCommentsCompleted(object sender, GetCommentsCompletedEventArgs e)
        {
            if (GetCommentsCompleted != null)
            {
                GetCommentsCompleted(this, e);
            }
        }

        private void mReviewSvc_DeleteCommentsCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (DeleteCommentsCompleted != null)
            {
                DeleteCommentsCompleted(this, e);
            }
        }

        private void mReviewSvc_ClearOnlineStatusCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (ClearOnlineStatusCompleted != null)
            {
                ClearOnlineStatusCompleted(this, e);
            }
        }

        private void mReviewSvc_AddCommentsCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (AddCommentsCompleted != null)
            {
                AddCommentsCompleted(this, e);
            }
        }
        #endregion
        #endregion
        /// <summary>
        /// Returns at once; the review arrives later only through GetReviewCompleted, so a caller
        /// that subscribes after this call can miss it.
        /// </summary>
        public void GetReviewAsync(long reviewId)
        {
            mReviewSvc.GetReviewAsync(reviewId);
        }

        public event EventHandler<GetReviewCompletedEventArgs>GetReviewCompleted;

        
        /// <summary>
        /// Both ids are passed through unchanged; the comments come back only through
        /// GetCommentsCompleted.
        /// </summary>
        public void GetCommentsAsync(long reviewId, long startingCommentId)
        {
            mReviewSvc.GetCommentsAsync(reviewId, startingCommentId);
        }

        public event EventHandler<GetCommentsCompletedEventArgs> GetCommentsCompleted;
       

        public void GetReviewersAsync(long reviewId)
        {
            mReviewSvc.GetReviewersAsync(reviewId);
        }

        public event EventHandler<GetReviewersCompletedEventArgs> GetReviewersCompleted;

        /// <summary>
        /// Separate from GetReviewersAsync; its result comes through GetReviewersStatusCompleted
        /// with its own argument type.
        /// </summary>
        public void GetReviewersStatusAsync(long reviewId)
        {
            mReviewSvc.GetReviewersStatusAsync(reviewId);
        }

        public event EventHandler<GetReviewersStatusCompletedEventArgs> GetReviewersStatusCompleted;

        /// <summary>
        /// The list is handed to the client as given; success or failure is known only from the
        /// Error in AddCommentsCompleted.
        /// </summary>
        public void AddCommentsAsync(List<CommentInfo> comments, long reviewId)
        {
            mReviewSvc.AddCommentsAsync(comments, reviewId);
        }

        public event EventHandler<AsyncCompletedEventArgs> AddCommentsCompleted;

        public void DeleteCommentsAsync(List<CommentInfo> comments, long reviewId)
        {
            mReviewSvc.DeleteCommentsAsync(comments, reviewId);
        }

        public event EventHandler<AsyncCompletedEventArgs> DeleteCommentsCompleted;

        /// <summary>
        /// Sends error text through this adapter's client, while App reports through its own client
        /// from ReviewSvcHelper.
        /// </summary>
        public void ReportErrorAsync(string errorText)
        {
            mReviewSvc.ReportErrorAsync(errorText);
        }

        public event EventHandler<AsyncCompletedEventArgs> ReportErrorCompleted;

        /// <summary>
        /// isComplete goes to the service together with the review id, and completion is signalled
        /// through ClearOnlineStatusCompleted.
        /// </summary>
        public void ClearOnlineStatusAsync(long reviewId, bool isComplete)
        {
            mReviewSvc.ClearOnlineStatusAsync(reviewId, isComplete);
        }

        public event EventHandler<AsyncCompletedEventArgs> ClearOnlineStatusCompleted;
    }
}
