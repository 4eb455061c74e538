/*
 * The author service contract (Services/AuthorSvc.svc) that AuthorSvcClient implements: the
 * signed-in author's account (read, update, subscription and maintenance keys, password) and the
 * author's reviews (invite or remove reviewers, extend, end, status, final retrieval). Each
 * operation has a synchronous form and a Begin/End pair for the event-based Async methods.
 */
namespace Ralbevio.LannoRex.Dna.Ors.Services.Author {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="Ors.Services.Author.IAuthorSvc")]
    internal interface IAuthorSvc {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAuthorSvc/GetAccountInfo", ReplyAction="http://tempuri.org/IAuthorSvc/GetAccountInfoResponse")]
        AccountInfo GetAccountInfo();
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAuthorSvc/GetAccountInfo", ReplyAction="http://tempuri.org/IAuthorSvc/GetAccountInfoResponse")]
        System.IAsyncResult BeginGetAccountInfo(System.AsyncCallback callback, object asyncState);
        
        AccountInfo EndGetAccountInfo(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAuthorSvc/UpdateAccount", ReplyAction="http://tempuri.org/IAuthorSvc/UpdateAccountResponse")]
        AccountInfo UpdateAccount(AccountInfo info);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAuthorSvc/UpdateAccount", ReplyAction="http://tempuri.org/IAuthorSvc/UpdateAccountResponse")]
        System.IAsyncResult BeginUpdateAccount(AccountInfo info, System.AsyncCallback callback, object asyncState);
        
        AccountInfo EndUpdateAccount(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAuthorSvc/InviteReviewers", ReplyAction="http://tempuri.org/IAuthorSvc/InviteReviewersResponse")]
        void InviteReviewers(long reviewId, System.Collections.Generic.List<ReviewerInfo> reviewers);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAuthorSvc/InviteReviewers", ReplyAction="http://tempuri.org/IAuthorSvc/InviteReviewersResponse")]
        System.IAsyncResult BeginInviteReviewers(long reviewId, System.Collections.Generic.List<ReviewerInfo> reviewers, System.AsyncCallback callback, object asyncState);
        
        void EndInviteReviewers(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAuthorSvc/RemoveReviewers", ReplyAction="http://tempuri.org/IAuthorSvc/RemoveReviewersResponse")]
        void RemoveReviewers(long reviewId, System.Collections.Generic.List<ReviewerInfo> reviewers);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAuthorSvc/RemoveReviewers", ReplyAction="http://tempuri.org/IAuthorSvc/RemoveReviewersResponse")]
        System.IAsyncResult BeginRemoveReviewers(long reviewId, System.Collections.Generic.List<ReviewerInfo> reviewers, System.AsyncCallback callback, object asyncState);
        
        void EndRemoveReviewers(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAuthorSvc/ExtendReview", ReplyAction="http://tempuri.org/IAuthorSvc/ExtendReviewResponse")]
        int ExtendReview(long reviewId, int duration);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAuthorSvc/ExtendReview", ReplyAction="http://tempuri.org/IAuthorSvc/ExtendReviewResponse")]
        System.IAsyncResult BeginExtendReview(long reviewId, int duration, System.AsyncCallback callback, object asyncState);
        
        int EndExtendReview(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAuthorSvc/EndReview", ReplyAction="http://tempuri.org/IAuthorSvc/EndReviewResponse")]
        void EndReview(long reviewId);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAuthorSvc/EndReview", ReplyAction="http://tempuri.org/IAuthorSvc/EndReviewResponse")]
        System.IAsyncResult BeginEndReview(long reviewId, System.AsyncCallback callback, object asyncState);
        
        void EndEndReview(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAuthorSvc/GetReviewStatus", ReplyAction="http://tempuri.org/IAuthorSvc/GetReviewStatusResponse")]
        DnaReviewStatus GetReviewStatus(long reviewId);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAuthorSvc/GetReviewStatus", ReplyAction="http://tempuri.org/IAuthorSvc/GetReviewStatusResponse")]
        System.IAsyncResult BeginGetReviewStatus(long reviewId, System.AsyncCallback callback, object asyncState);
        
        DnaReviewStatus EndGetReviewStatus(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAuthorSvc/SetAuthorFinalRetrieval", ReplyAction="http://tempuri.org/IAuthorSvc/SetAuthorFinalRetrievalResponse")]
        void SetAuthorFinalRetrieval(long reviewId);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAuthorSvc/SetAuthorFinalRetrieval", ReplyAction="http://tempuri.org/IAuthorSvc/SetAuthorFinalRetrievalResponse")]
        System.IAsyncResult BeginSetAuthorFinalRetrieval(long reviewId, System.AsyncCallback callback, object asyncState);
        
        void EndSetAuthorFinalRetrieval(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAuthorSvc/ChangePassword", ReplyAction="http://tempuri.org/IAuthorSvc/ChangePasswordResponse")]
        bool ChangePassword(string newPassword, string oldPassword);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAuthorSvc/ChangePassword", ReplyAction="http://tempuri.org/IAuthorSvc/ChangePasswordResponse")]
        System.IAsyncResult BeginChangePassword(string newPassword, string oldPassword, System.AsyncCallback callback, object asyncState);
        
        bool EndChangePassword(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAuthorSvc/ApplySubscriptionKey", ReplyAction="http://tempuri.org/IAuthorSvc/ApplySubscriptionKeyResponse")]
        AccountInfo ApplySubscriptionKey(string key);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAuthorSvc/ApplySubscriptionKey", ReplyAction="http://tempuri.org/IAuthorSvc/ApplySubscriptionKeyResponse")]
        System.IAsyncResult BeginApplySubscriptionKey(string key, System.AsyncCallback callback, object asyncState);
        
        AccountInfo EndApplySubscriptionKey(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAuthorSvc/ApplyMaintenanceKey", ReplyAction="http://tempuri.org/IAuthorSvc/ApplyMaintenanceKeyResponse")]
        bool ApplyMaintenanceKey(string key);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAuthorSvc/ApplyMaintenanceKey", ReplyAction="http://tempuri.org/IAuthorSvc/ApplyMaintenanceKeyResponse")]
        System.IAsyncResult BeginApplyMaintenanceKey(string key, System.AsyncCallback callback, object asyncState);
        
        bool EndApplyMaintenanceKey(System.IAsyncResult result);
    }
}
