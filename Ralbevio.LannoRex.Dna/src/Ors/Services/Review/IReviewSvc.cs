using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ServiceModel;

namespace Ralbevio.LannoRex.Dna.Ors.Services.Review
{
    [ServiceContract(ConfigurationName = "Ors.Services.Review.IReviewSvc")]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    internal interface IReviewSvc
    {
        [OperationContract(Action = "http://tempuri.org/IReviewSvc/GetReview", ReplyAction = "http://tempuri.org/IReviewSvc/GetReviewResponse")]
        [FaultContract(typeof(OrsFault), Action = "http://tempuri.org/IReviewSvc/GetReviewOrsFaultFault", Name = "OrsFault", Namespace = "http://schemas.datacontract.org/2004/07/Ralbevio.LannoRex.Dna.Ors.Web.Services")]
        ClientReviewInfo GetReview(long reviewId);

        [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/IReviewSvc/GetReview", ReplyAction = "http://tempuri.org/IReviewSvc/GetReviewResponse")]
        IAsyncResult BeginGetReview(long reviewId, AsyncCallback callback, object asyncState);

        ClientReviewInfo EndGetReview(IAsyncResult result);

        [FaultContract(typeof(OrsFault), Action = "http://tempuri.org/IReviewSvc/GetCommentsOrsFaultFault", Name = "OrsFault", Namespace = "http://schemas.datacontract.org/2004/07/Ralbevio.LannoRex.Dna.Ors.Web.Services")]
        [OperationContract(Action = "http://tempuri.org/IReviewSvc/GetComments", ReplyAction = "http://tempuri.org/IReviewSvc/GetCommentsResponse")]
        List<CommentInfo> GetComments(long reviewId, long startingCommentId);

        [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/IReviewSvc/GetComments", ReplyAction = "http://tempuri.org/IReviewSvc/GetCommentsResponse")]
        IAsyncResult BeginGetComments(long reviewId, long startingCommentId, AsyncCallback callback, object asyncState);

        List<CommentInfo> EndGetComments(IAsyncResult result);

        [OperationContract(Action = "http://tempuri.org/IReviewSvc/AddComments", ReplyAction = "http://tempuri.org/IReviewSvc/AddCommentsResponse")]
        [FaultContract(typeof(OrsFault), Action = "http://tempuri.org/IReviewSvc/AddCommentsOrsFaultFault", Name = "OrsFault", Namespace = "http://schemas.datacontract.org/2004/07/Ralbevio.LannoRex.Dna.Ors.Web.Services")]
        void AddComments(List<CommentInfo> comments, long reviewId);

        [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/IReviewSvc/AddComments", ReplyAction = "http://tempuri.org/IReviewSvc/AddCommentsResponse")]
        IAsyncResult BeginAddComments(List<CommentInfo> comments, long reviewId, AsyncCallback callback, object asyncState);

        void EndAddComments(IAsyncResult result);

        [OperationContract(Action = "http://tempuri.org/IReviewSvc/DeleteComments", ReplyAction = "http://tempuri.org/IReviewSvc/DeleteCommentsResponse")]
        [FaultContract(typeof(OrsFault), Action = "http://tempuri.org/IReviewSvc/DeleteCommentsOrsFaultFault", Name = "OrsFault", Namespace = "http://schemas.datacontract.org/2004/07/Ralbevio.LannoRex.Dna.Ors.Web.Services")]
        void DeleteComments(List<CommentInfo> comments, long reviewId);

        [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/IReviewSvc/DeleteComments", ReplyAction = "http://tempuri.org/IReviewSvc/DeleteCommentsResponse")]
        IAsyncResult BeginDeleteComments(List<CommentInfo> comments, long reviewId, AsyncCallback callback, object asyncState);

        void EndDeleteComments(IAsyncResult result);

        [OperationContract(Action = "http://tempuri.org/IReviewSvc/ReportError", ReplyAction = "http://tempuri.org/IReviewSvc/ReportErrorResponse")]
        void ReportError(string errorText);

        [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/IReviewSvc/ReportError", ReplyAction = "http://tempuri.org/IReviewSvc/ReportErrorResponse")]
        IAsyncResult BeginReportError(string errorText, AsyncCallback callback, object asyncState);

        void EndReportError(IAsyncResult result);

        [OperationContract(Action = "http://tempuri.org/IReviewSvc/GetReviewers", ReplyAction = "http://tempuri.org/IReviewSvc/GetReviewersResponse")]
        [FaultContract(typeof(OrsFault), Action = "http://tempuri.org/IReviewSvc/GetReviewersOrsFaultFault", Name = "OrsFault", Namespace = "http://schemas.datacontract.org/2004/07/Ralbevio.LannoRex.Dna.Ors.Web.Services")]
        List<ReviewerInfo> GetReviewers(long reviewId);

        [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/IReviewSvc/GetReviewers", ReplyAction = "http://tempuri.org/IReviewSvc/GetReviewersResponse")]
        IAsyncResult BeginGetReviewers(long reviewId, AsyncCallback callback, object asyncState);

        List<ReviewerInfo> EndGetReviewers(IAsyncResult result);

        [OperationContract(Action = "http://tempuri.org/IReviewSvc/ClearOnlineStatus", ReplyAction = "http://tempuri.org/IReviewSvc/ClearOnlineStatusResponse")]
        void ClearOnlineStatus(long reviewId, bool isComplete);

        [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/IReviewSvc/ClearOnlineStatus", ReplyAction = "http://tempuri.org/IReviewSvc/ClearOnlineStatusResponse")]
        IAsyncResult BeginClearOnlineStatus(long reviewId, bool isComplete, AsyncCallback callback, object asyncState);

        void EndClearOnlineStatus(IAsyncResult result);

        [OperationContract(Action = "http://tempuri.org/IReviewSvc/GetReviewersStatus", ReplyAction = "http://tempuri.org/IReviewSvc/GetReviewersStatusResponse")]
        [FaultContract(typeof(OrsFault), Action = "http://tempuri.org/IReviewSvc/GetReviewersStatusOrsFaultFault", Name = "OrsFault", Namespace = "http://schemas.datacontract.org/2004/07/Ralbevio.LannoRex.Dna.Ors.Web.Services")]
        List<ReviewerStatus> GetReviewersStatus(long reviewId);

        [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/IReviewSvc/GetReviewersStatus", ReplyAction = "http://tempuri.org/IReviewSvc/GetReviewersStatusResponse")]
        IAsyncResult BeginGetReviewersStatus(long reviewId, AsyncCallback callback, object asyncState);

        List<ReviewerStatus> EndGetReviewersStatus(IAsyncResult result);
    }
}
