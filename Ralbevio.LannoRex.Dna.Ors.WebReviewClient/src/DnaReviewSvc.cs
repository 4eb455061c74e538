/*
 * Turns each review-service request into a DoWorkArgs message that names the operation and hands
 * it, together with this instance, to JSBridge.DoWork. Requests return at once, and each result
 * arrives later through the matching internal On…Completed method, which raises the paired public
 * event. No state is kept between calls, so several requests can be in flight together. Subscribe
 * to a Completed event before calling its Async method, because a raise with no handler attached
 * is dropped.
 */
namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient{using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Ors.Services.Review;
using System.Windows.Browser;


    public class DnaReviewSvc : IReviewSource
    {
        /// <summary>
        /// Only Name and ReviewID are set, so every other DoWorkArgs member keeps its default.
        /// </summary>
        public void GetReviewAsync(long reviewId)
        {
            DoWorkArgs args = new DoWorkArgs()
            {
                Name = "GetReview",
                ReviewID = reviewId
            };
            // The service passes itself along with the args. The internal On…Completed methods
            // below are the only route by which a result reaches this instance's event
            // subscribers.
            JSBridge.DoWork(args, this);
        }

        public event EventHandler<GetReviewCompletedEventArgs> GetReviewCompleted;
        /// <summary>
        /// Raises GetReviewCompleted for the current subscribers and does nothing when none are
        /// attached. Every event below follows the same pattern.
        /// </summary>
        internal void OnGetReviewCompleted(GetReviewCompletedEventArgs e)
        {
            if (GetReviewCompleted != null)
            {
                GetReviewCompleted(this, e);
            }
        }

        /// <summary>
        /// Unlike the other requests, this one stamps a fresh Guid into ID on every call, so two
        /// calls with the same review and starting id still produce distinct messages.
        /// startingCommentId travels in the general ExtraLong slot.
        /// </summary>
        public void GetCommentsAsync(long reviewId, long startingCommentId)
        {
            DoWorkArgs args = new DoWorkArgs()
            {
                Name = "GetComments",
                ID=Guid.NewGuid(),
                ReviewID = reviewId,
                ExtraLong = startingCommentId
            };
            JSBridge.DoWork(args, this);
        }
        public event EventHandler<GetCommentsCompletedEventArgs> GetCommentsCompleted;
        internal void OnGetCommentsCompleted(GetCommentsCompletedEventArgs e)
        {
            if (GetCommentsCompleted != null)
            {
                GetCommentsCompleted(this, e);
            }
        }

        public void GetReviewersAsync(long reviewId)
        {
            DoWorkArgs args = new DoWorkArgs()
            {
                Name = "GetReviewers",
                ReviewID = reviewId
            };
            JSBridge.DoWork(args, this);
        }
        public event EventHandler<GetReviewersCompletedEventArgs> GetReviewersCompleted;
        internal void OnGetReviewersCompleted(GetReviewersCompletedEventArgs e)
        {
            if (GetReviewersCompleted != null)
            {
                GetReviewersCompleted(this, e);
            }
        }

        public void GetReviewersStatusAsync(long reviewId)
        {

            DoWorkArgs args = new DoWorkArgs()
            {
                Name = "GetReviewersStatus",
                ReviewID = reviewId
            };
            JSBridge.DoWork(args, this);
        }
        public event EventHandler<GetReviewersStatusCompletedEventArgs> GetReviewersStatusCompleted;
        internal void OnGetReviewersStatusCompleted(GetReviewersStatusCompletedEventArgs e)
        {
            if (GetReviewersStatusCompleted != null)
            {
                GetReviewersStatusCompleted(this, e);
            }
        }

        public void AddCommentsAsync(List<CommentInfo> comments, long reviewId)
        {
            DoWorkArgs args = new DoWorkArgs()
            {
                Name = "AddComments",
                ReviewID = reviewId
            };
            // Comments is assigned after the initializer. This has the same effect as
            // DeleteCommentsAsync, which sets Comments inside its initializer.
            args.Comments = comments;
            JSBridge.DoWork(args, this);
        }
        public event EventHandler<AsyncCompletedEventArgs> AddCommentsCompleted;
        internal void OnAddCommentsCompleted(AsyncCompletedEventArgs e)
        {
            if (AddCommentsCompleted != null)
            {
                AddCommentsCompleted(this, e);
            }
        }

        public void DeleteCommentsAsync(List<CommentInfo> comments, long reviewId)
        {
            DoWorkArgs args = new DoWorkArgs()
            {
                Name = "DeleteComments",
                ReviewID = reviewId,
                Comments = comments
            };
            JSBridge.DoWork(args, this);
        }
        public event EventHandler<AsyncCompletedEventArgs> DeleteCommentsCompleted;
        internal void OnDeleteCommentsCompleted(AsyncCompletedEventArgs e)
        {
            if (DeleteCommentsCompleted != null)
            {
                DeleteCommentsCompleted(this, e);
            }
        }

        /// <summary>
        /// Sends no ReviewID, so that member keeps its default. The error text travels in
        /// ExtraString.
        /// </summary>
        public void ReportErrorAsync(string errorText)
        {
            DoWorkArgs args = new DoWorkArgs()
            {
                Name = "ReportError",
                ExtraString = errorText
            };
            JSBridge.DoWork(args, this);
        }
        public event EventHandler<AsyncCompletedEventArgs> ReportErrorCompleted;
        internal void OnReportErrorCompleted(AsyncCompletedEventArgs e)
        {
            if (ReportErrorCompleted != null)
            {
                ReportErrorCompleted(this, e);
            }
        }

        /// <summary>
        /// isComplete travels in IsComplete next to the review id. The completion event reports
        /// only success or failure through AsyncCompletedEventArgs and carries no result data.
        /// </summary>
        public void ClearOnlineStatusAsync(long reviewId, bool isComplete)
        {
            DoWorkArgs args = new DoWorkArgs()
            {
                Name = "ClearOnlineStatus",
                ReviewID = reviewId,
                IsComplete = isComplete
            };
            JSBridge.DoWork(args, this);
        }
        public event EventHandler<AsyncCompletedEventArgs> ClearOnlineStatusCompleted;
        internal void OnClearOnlineStatusCompleted(AsyncCompletedEventArgs e)
        {
            if (ClearOnlineStatusCompleted != null)
            {
                ClearOnlineStatusCompleted(this, e);
            }
        }
    }
}
