/*
 * Relays review requests from the hosted page's script to the online review object and sends each
 * outcome back to the page. The script calls DoWork with a Base64-encoded serialized request,
 * which is decoded and then handled later on the application dispatcher. doWork starts the
 * matching asynchronous call and passes the request's Guid along as user state. Each completion
 * handler rebuilds a WorkCompleteArgs carrying that Guid and sends it back through
 * sendWorkComplete to the page's workComplete function. Completion handlers are attached to
 * whichever review the OnlineReview property holds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;

using Ralbevio.LannoRex.Dna.Ors.Services.Review;
using Ralbevio.LannoRex.Dna.Ors.WebReviewClient;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;

namespace Ralbevio.LannoRex.Dna.Ors
{
    /// <summary>
    /// ComVisible exposes the public members to COM, which lets the hosted page's script call
    /// ReviewClientReady, InactivityDisconnect and DoWork.
    /// </summary>
    [ComVisible(true)]
    public class JSBridge
    {
        private WebBrowser mBrowser;
        /// <summary>
        /// The review that requests go to and whose completion events this bridge listens to; while
        /// it is null, every request just makes the page read-only.
        /// </summary>
        private OnlineReview mReview;

        public JSBridge(WebBrowser browser)
        {
            mBrowser = browser;
        }

        public OnlineReview OnlineReview
        {
            get { return mReview; }
            // The handlers are detached from the old review before being attached to the new one,
            // so a replaced review no longer reaches the page. Assigning the same instance again
            // leaves exactly one subscription of each.
            set 
            {
                if (mReview != null)
                {
                    mReview.GetCommentsCompleted -= mReviewSvc_GetCommentsCompleted;
                    mReview.GetReviewCompleted -= mReviewSvc_GetReviewCompleted;
                    mReview.GetReviewersCompleted -= mReviewSvc_GetReviewersCompleted;
                    mReview.GetReviewersStatusCompleted -= mReviewSvc_GetReviewersStatusCompleted;
                    mReview.AddCommentsCompleted -= mReviewSvc_AddCommentsCompleted;
                    mReview.DeleteCommentsCompleted -= mReviewSvc_DeleteCommentsCompleted;
                    mReview.ReportErrorCompleted -= mReviewSvc_ReportErrorCompleted;
                }
                mReview = value;
                if (mReview != null)
                {
                    mReview.GetCommentsCompleted += new EventHandler<GetCommentsCompletedEventArgs>(mReviewSvc_GetCommentsCompleted);
                    mReview.GetReviewCompleted += new EventHandler<GetReviewCompletedEventArgs>(mReviewSvc_GetReviewCompleted);
                    mReview.GetReviewersCompleted += new EventHandler<GetReviewersCompletedEventArgs>(mReviewSvc_GetReviewersCompleted);
                    mReview.GetReviewersStatusCompleted += new EventHandler<GetReviewersStatusCompletedEventArgs>(mReviewSvc_GetReviewersStatusCompleted);
                    mReview.AddCommentsCompleted += new EventHandler<AsyncCompletedEventArgs>(mReviewSvc_AddCommentsCompleted);
                    mReview.DeleteCommentsCompleted += new EventHandler<AsyncCompletedEventArgs>(mReviewSvc_DeleteCommentsCompleted);
                    mReview.ReportErrorCompleted += new EventHandler<AsyncCompletedEventArgs>(mReviewSvc_ReportErrorCompleted);
                }
            }
        }

        /// <summary>
        /// Raised when the page script calls ReviewClientReady.
        /// </summary>
        public event EventHandler Ready;

        public void ReviewClientReady()
        {
            if (Ready != null)
                Ready(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called from script; with no review set it does nothing.
        /// </summary>
        public void InactivityDisconnect()
        {
            if (mReview != null)
                mReview.IsDisconnected = true;
        }
        /// <summary>
        /// data must be Base64 text; bad Base64 or a payload that does not deserialize throws here,
        /// back to the calling script, before anything is queued.
        /// </summary>
        public void DoWork(string data)
        {
            DoWorkArgs o;
            using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(data)))
            {
                // The serializer reads XML despite the variable name. CommentInfo is listed as a
                // known type so the Comments list can be read.
                DataContractSerializer json = new DataContractSerializer(typeof(DoWorkArgs),
                                                                         new List<Type> { typeof(CommentInfo) });
                o = (DoWorkArgs)json.ReadObject(stream);
            }

            // BeginInvoke queues the work and returns, so DoWork always returns before any service
            // call starts.
            Application.Current.Dispatcher.BeginInvoke(new asyncWork(doWork), o);
        }
        /// <summary>
        /// Serializes a reply and passes it to the page's workComplete function as Base64 text.
        /// </summary>
        private void sendWorkComplete(WorkCompleteArgs data)
        {
            // Results is an object array, so every runtime type placed in it must be listed here;
            // a result of any other type makes WriteObject throw.
            DataContractSerializer json = new DataContractSerializer(typeof(WorkCompleteArgs),
                new List<Type>(new Type[]{
                                typeof(CommentInfo),
                                typeof(ReviewerInfo),
                                typeof(ClientReviewInfo),
                                typeof(ReviewerStatus)
                }));

            using (MemoryStream stream = new MemoryStream())
            {
                json.WriteObject(stream, data);
                mBrowser.InvokeScript("workComplete", new object[] { Convert.ToBase64String(stream.ToArray()) });
            }
        }
        internal delegate void asyncWork(DoWorkArgs data);
        /// <summary>
        /// Runs on the application dispatcher. data.Name picks the service call, and data.ID goes
        /// along as user state; the completion handlers cast it back to a Guid so the page can
        /// match each reply to its request.
        /// </summary>
        private void doWork(DoWorkArgs data)
        {
            if (mReview == null)
            {
                // Only the read-only switch is sent; the page gets no workComplete for this
                // request.
                mBrowser.InvokeScript("setReadOnly", new object[] { "true" });
            }
            else
            {
                switch (data.Name)
                {
                    case "GetComments":
                        // ReviewID and ExtraLong are passed through as the first two arguments.
                        mReview.GetCommentsAsync(data.ReviewID, data.ExtraLong, data.ID);
                        break;
                    case "GetReview":
                        mReview.GetReviewAsync(data.ID);
                        break;
                    case "GetReviewers":
                        mReview.GetReviewersAsync(data.ID);
                        break;
                    case "GetReviewersStatus":
                        mReview.GetReviewersStatusAsync(data.ID);
                        break;
                    case "AddComments":
                        mReview.AddCommentsAsync(data.Comments, data.ID);
                        break;
                    case "DeleteComments":
                        mReview.DeleteCommentsAsync(data.Comments, data.ID);
                        break;
                    case "ReportError":
                        mReview.ReportErrorAsync(data.ExtraString, data.ID);
                        break;
                    // Unknown names fall through the switch too; in both cases the page gets no
                    // reply.
                    case "ClearOnlineStatus":
                        break;
                }
            }
        }

        private void mReviewSvc_ClearOnlineStatusCompleted(object sender, AsyncCompletedEventArgs e)
        {
            var args = new WorkCompleteArgs{ID = (Guid)e.UserState, Name = "ClearOnlineStatusCompleted"};
            args.Error = e.Error;
            args.Cancelled = e.Cancelled;
            sendWorkComplete(args);
        }

        /// <summary>
        /// The Add, Delete and ReportError handlers have no result, so they pass on only e.Error,
        /// unchanged, and the cancel flag.
        /// </summary>
        private void mReviewSvc_ReportErrorCompleted(object sender, AsyncCompletedEventArgs e)
        {
            var args = new WorkCompleteArgs { ID = (Guid)e.UserState, Name = "ReportErrorCompleted" };
            args.Error = e.Error;
            args.Cancelled = e.Cancelled;
            sendWorkComplete(args);
        }

        void mReviewSvc_DeleteCommentsCompleted(object sender, AsyncCompletedEventArgs e)
        {
            var args = new WorkCompleteArgs { ID = (Guid)e.UserState, Name = "DeleteCommentsCompleted" };
            args.Error = e.Error;
            args.Cancelled = e.Cancelled;
            sendWorkComplete(args);
        }

        void mReviewSvc_AddCommentsCompleted(object sender, AsyncCompletedEventArgs e)
        {
            var args = new WorkCompleteArgs { ID = (Guid)e.UserState, Name = "AddCommentsCompleted" };
            args.Error = e.Error;
            args.Cancelled = e.Cancelled;
            sendWorkComplete(args);
        }

        void mReviewSvc_GetReviewersStatusCompleted(object sender, GetReviewersStatusCompletedEventArgs e)
        {
            // UserState must be the Guid that doWork passed in; any other value makes this cast
            // throw.
            var args = new WorkCompleteArgs { ID = (Guid)e.UserState, Name = "GetReviewersStatusCompleted" };
            int i;
            // Result is read only when there is no error, because reading it after a failure
            // throws. On success each item is copied into Results, so three statuses give an array
            // of length 3.
            if (e.Error == null)
            {
                args.Results = new Object[e.Result.Count];
                for (i = 0; i < e.Result.Count; i++)
                {
                    args.Results[i] = e.Result[i];
                }
            }
            else
            {
                // A new Exception keeps only the message; the type, stack trace and inner
                // exceptions of the service error are dropped.
                args.Error = new Exception(e.Error.Message);
            }
            args.Cancelled = e.Cancelled;
            sendWorkComplete(args);
        }

        void mReviewSvc_GetReviewersCompleted(object sender, GetReviewersCompletedEventArgs e)
        {
            var args = new WorkCompleteArgs { ID = (Guid)e.UserState, Name = "GetReviewersCompleted" };
            int i;
            if (e.Error == null)
            {
                args.Results = new Object[e.Result.Count];
                for (i = 0; i < e.Result.Count; i++)
                {
                    args.Results[i] = e.Result[i];
                }
            }
            else
            {
                args.Error = new Exception(e.Error.Message);
            }
            args.Cancelled = e.Cancelled;
            sendWorkComplete(args);
            
        }

        void mReviewSvc_GetReviewCompleted(object sender, GetReviewCompletedEventArgs e)
        {
            var args = new WorkCompleteArgs { ID = (Guid)e.UserState, Name = "GetReviewCompleted" };
            // On success the single review is wrapped in a one-element array. On failure the
            // review is flagged as disconnected, once, and a reply is sent with the error and no
            // Results.
            if (e.Error == null)
            {
                args.Results = new Object[] { e.Result };
            }
            else
            {
                args.Error = new Exception(e.Error.Message);
                if (!mReview.IsDisconnected)
                {
                    mReview.IsDisconnected = true;
                }
            }
            args.Cancelled = e.Cancelled;
            sendWorkComplete(args);
        }

        void mReviewSvc_GetCommentsCompleted(object sender, GetCommentsCompletedEventArgs e)
        {
            int i;
            // A GetComments completion without user state sends nothing to the page; only calls
            // made with a Guid get a reply.
            if (e.UserState != null)
            {
                var args = new WorkCompleteArgs { ID = (Guid)e.UserState, Name = "GetCommentsCompleted" };
                if (e.Error == null)
                {
                    args.Results = new Object[e.Result.Count];
                    for (i = 0; i < e.Result.Count; i++)
                    {
                        args.Results[i] = e.Result[i];
                    }
                }
                else
                {
                    args.Error = new Exception(e.Error.Message);
                }
                args.Cancelled = e.Cancelled;
                sendWorkComplete(args);
            }
        }
    }
}
