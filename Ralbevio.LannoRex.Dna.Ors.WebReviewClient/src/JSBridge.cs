/*
 * Relays review service calls between the Silverlight client and the script of the hosting web
 * page. DoWork tags a request with a fresh Guid and remembers the DnaReviewSvc that made it in
 * mReturnCalls. It then hands a Base64 DataContract payload to the page's doWork function. The
 * page answers later through WorkComplete, which decodes the reply, builds the matching
 * completed-event arguments, calls back the remembered service and then forgets the Guid. The
 * other scriptable members let page script push state into the MainPage review model or ask it to
 * refresh. All of this relies on the page calling WorkComplete on the same object that Instance
 * returns, or the Guid lookup fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Ors.Services.Review;
using System.Windows.Browser;

namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient
{
    /// <summary>
    /// Only one instance is used, reached through Instance; the protected constructor keeps other
    /// code from creating its own.
    /// </summary>
    public class JSBridge
    {
        #region Private
        protected JSBridge()
        {
            mReturnCalls = new Dictionary<Guid, DnaReviewSvc>();
        }
        private static JSBridge mBridge;
        /// <summary>
        /// Maps each pending request Guid to the service object waiting for its reply; DoWork or
        /// RegisterReturnCall add entries and WorkComplete removes them.
        /// </summary>
        private Dictionary<Guid, DnaReviewSvc> mReturnCalls;
        #endregion

        #region Events
        #endregion

        #region Properties
        #endregion

        #region Static Methods
        public static JSBridge Instance()
        {
            // Created lazily on the first call and reused afterwards.
            if (mBridge == null) { mBridge = new JSBridge(); }
            return mBridge;
        }

        /// <summary>
        /// The caller is recorded before the script call, so a reply that arrives while Invoke is
        /// still running can still be matched.
        /// </summary>
        public static void DoWork(DoWorkArgs data, DnaReviewSvc caller)
        {
            // A fresh Guid per call keeps Add from meeting a duplicate key and gives the reply a
            // way to name its request.
            data.ID = Guid.NewGuid();
            Instance().mReturnCalls.Add(data.ID, caller);
            // Calls the page's global doWork function with the encoded request, so the page must
            // define that function.
            HtmlPage.Window.Invoke("doWork", serialize(data));
        }

        private static string serialize(DoWorkArgs data)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Type type = typeof(DoWorkArgs);
                // Lists CommentInfo, ReviewerInfo and ClientReviewInfo as known types, so
                // instances of them inside the request can be written.
                var serializer = new DataContractSerializer(type, new List<Type>() { 
                     typeof(CommentInfo)
               , typeof(ReviewerInfo)
               , typeof(ClientReviewInfo) });
                serializer.WriteObject(ms, data);
                // The XML bytes are Base64 encoded so they cross to script as one plain string.
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Registers a reply target for an ID created elsewhere; a duplicate ID throws
        /// ArgumentException from Dictionary.Add.
        /// </summary>
        public void RegisterReturnCall(Guid id, DnaReviewSvc svc)
        {
            mReturnCalls.Add(id, svc);
        }

        /// <summary>
        /// Exposed to page script and needs the root visual to be a MainPage; id must be text
        /// long.Parse accepts, or it throws.
        /// </summary>
        [ScriptableMember]
        public void OpenReviewFromDna(string id, string authorEmail, string passcode, string isClosed)
        {
            MainPage page = Application.Current.RootVisual as MainPage;
            page.OpenReviewFromDna(long.Parse(id), authorEmail, passcode, isClosed);
        }

        [ScriptableMember]
        public void SetReadOnly(string value)
        {
            bool newValue = false;
            // Text that bool.TryParse rejects leaves false, so only "true" in any letter case
            // turns read-only on.
            bool.TryParse(value, out newValue);
            MainPage page = Application.Current.RootVisual as MainPage;
            page.Review.IsReadOnly = newValue;
        }

        [ScriptableMember]
        public void SetIsClosed(string value)
        {
            bool newValue = false;
            // Parsed like SetReadOnly: unreadable text means not closed.
            bool.TryParse(value, out newValue);
            MainPage page = Application.Current.RootVisual as MainPage;
            page.Review.IsClosed = newValue;
        }

        [ScriptableMember]
        public void UpdateEndDate(string newEndDate)
        {
            MainPage page = Application.Current.RootVisual as MainPage;

            // Parsed with the current culture; text DateTime.Parse cannot read throws
            // FormatException.
            page.Review.EndDate = DateTime.Parse(newEndDate);
        }

        [ScriptableMember]
        public void RequestGetComments()
        {
            // Both refresh requests go to the review model held by MainPage, so page.Review must
            // already be set.
            MainPage page = Application.Current.RootVisual as MainPage;
            page.Review.RefreshComments();
        }

        [ScriptableMember]
        public void RequestGetReviewers()
        {
            MainPage page = Application.Current.RootVisual as MainPage;
            page.Review.RefreshReviewers();
        }

        /// <summary>
        /// Receives the page's replies: data is the Base64 DataContract XML of a WorkCompleteArgs,
        /// Name says which operation finished, and ID picks the waiting service.
        /// </summary>
        [ScriptableMember]
        public void WorkComplete(string data)
        {
            WorkCompleteArgs args;
            using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(data)))
            {
                Type type = typeof(WorkCompleteArgs);
                // ReviewerStatus is also a known type here because GetReviewersStatusCompleted
                // results hold ReviewerStatus objects.
                var serializer = new DataContractSerializer(type, new List<Type>() { 
                     typeof(CommentInfo)
               , typeof(ReviewerInfo)
               , typeof(ClientReviewInfo)
               , typeof(ReviewerStatus)});
                args = (WorkCompleteArgs)serializer.ReadObject(ms);
            }

            // A Name that matches no case dispatches nothing, but its ID is still removed below.
            switch (args.Name)
            {
                case "GetCommentsCompleted":
                    List<CommentInfo> comments = null;
                    // On error the list stays null and the event args carry the error instead;
                    // results of another type become null entries through the as cast.
                    if (args.Error == null)
                    {
                        comments = new List<CommentInfo>(args.Results.Length);
                        foreach (var result in args.Results)
                        {
                            comments.Add(result as CommentInfo);
                        }
                    }

                    var cArgs = new GetCommentsCompletedEventArgs(new object[] { comments },
                        args.Error,
                        args.Cancelled,
                        null);
                    // The ID must still be pending. An unknown ID throws KeyNotFoundException
                    // here, before the Remove below, so a late or repeated reply reaches no
                    // service.
                    mReturnCalls[args.ID].OnGetCommentsCompleted(cArgs);
                    break;
                case "GetReviewCompleted":
                    // The results array is passed through unchanged as this event's result values.
                    var cArgs1 = new GetReviewCompletedEventArgs(args.Results,
                        args.Error,
                        args.Cancelled,
                        null);
                    mReturnCalls[args.ID].OnGetReviewCompleted(cArgs1);
                    break;
                case "GetReviewersCompleted":
                    List<ReviewerInfo> reviewers = null;
                    if (args.Error == null)
                    {
                        reviewers = new List<ReviewerInfo>(args.Results.Length);
                        foreach (var result in args.Results)
                        {
                            reviewers.Add(result as ReviewerInfo);
                        }
                    }

                    var cArgs2 = new GetReviewersCompletedEventArgs(new object[] { reviewers },
                        args.Error,
                        args.Cancelled,
                        null);
                    mReturnCalls[args.ID].OnGetReviewersCompleted(cArgs2);
                    break;
                case "GetReviewersStatusCompleted":
                    List<ReviewerStatus> states = null;
                    if (args.Error == null)
                    {
                        states = new List<ReviewerStatus>(args.Results.Length);
                        foreach (var result in args.Results)
                        {
                            states.Add(result as ReviewerStatus);
                        }
                    }

                    var cArgs3 = new GetReviewersStatusCompletedEventArgs(new object[] { states },
                        args.Error,
                        args.Cancelled,
                        null);
                    mReturnCalls[args.ID].OnGetReviewersStatusCompleted(cArgs3);
                    break;
                // Add, delete, error-report and online-status replies carry no results, only their
                // error and cancel state.
                case "AddCommentsCompleted":
                    var cArgs4 = new System.ComponentModel.AsyncCompletedEventArgs(args.Error,
                        args.Cancelled,
                        null);
                    mReturnCalls[args.ID].OnAddCommentsCompleted(cArgs4);
                    break;
                case "DeleteCommentsCompleted":
                    var cArgs5 = new System.ComponentModel.AsyncCompletedEventArgs(args.Error,
                        args.Cancelled,
                        null);
                    mReturnCalls[args.ID].OnDeleteCommentsCompleted(cArgs5);
                    break;
                case "ReportErrorCompleted":
                    var cArgs6 = new System.ComponentModel.AsyncCompletedEventArgs(args.Error,
                        args.Cancelled,
                        null);
                    mReturnCalls[args.ID].OnReportErrorCompleted(cArgs6);
                    break;
                case "ClearOnlineStatusCompleted":
                    var cArgs7 = new System.ComponentModel.AsyncCompletedEventArgs(args.Error,
                        args.Cancelled,
                        null);
                    mReturnCalls[args.ID].OnClearOnlineStatusCompleted(cArgs7);
                    break;
            }

            // Removing the entry means each ID is answered once, and this bridge stops holding a
            // reference to the service object.
            mReturnCalls.Remove(args.ID);
        }
        #endregion
    }
}
