namespace Ralbevio.LannoRex.Dna.Ors.Services.Author
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Threading;
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    internal class AuthorSvcClient : System.ServiceModel.ClientBase<IAuthorSvc>, IAuthorSvc {
        
        private BeginOperationDelegate onBeginGetAccountInfoDelegate;
        
        private EndOperationDelegate onEndGetAccountInfoDelegate;
        
        private System.Threading.SendOrPostCallback onGetAccountInfoCompletedDelegate;
        
        private BeginOperationDelegate onBeginUpdateAccountDelegate;
        
        private EndOperationDelegate onEndUpdateAccountDelegate;
        
        private System.Threading.SendOrPostCallback onUpdateAccountCompletedDelegate;
        
        private BeginOperationDelegate onBeginInviteReviewersDelegate;
        
        private EndOperationDelegate onEndInviteReviewersDelegate;
        
        private System.Threading.SendOrPostCallback onInviteReviewersCompletedDelegate;
        
        private BeginOperationDelegate onBeginRemoveReviewersDelegate;
        
        private EndOperationDelegate onEndRemoveReviewersDelegate;
        
        private System.Threading.SendOrPostCallback onRemoveReviewersCompletedDelegate;
        
        private BeginOperationDelegate onBeginExtendReviewDelegate;
        
        private EndOperationDelegate onEndExtendReviewDelegate;
        
        private System.Threading.SendOrPostCallback onExtendReviewCompletedDelegate;
        
        private BeginOperationDelegate onBeginEndReviewDelegate;
        
        private EndOperationDelegate onEndEndReviewDelegate;
        
        private System.Threading.SendOrPostCallback onEndReviewCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetReviewStatusDelegate;
        
        private EndOperationDelegate onEndGetReviewStatusDelegate;
        
        private System.Threading.SendOrPostCallback onGetReviewStatusCompletedDelegate;
        
        private BeginOperationDelegate onBeginSetAuthorFinalRetrievalDelegate;
        
        private EndOperationDelegate onEndSetAuthorFinalRetrievalDelegate;
        
        private System.Threading.SendOrPostCallback onSetAuthorFinalRetrievalCompletedDelegate;
        
        private BeginOperationDelegate onBeginChangePasswordDelegate;
        
        private EndOperationDelegate onEndChangePasswordDelegate;
        
        private System.Threading.SendOrPostCallback onChangePasswordCompletedDelegate;
        
        private BeginOperationDelegate onBeginApplySubscriptionKeyDelegate;
        
        private EndOperationDelegate onEndApplySubscriptionKeyDelegate;
        
        private System.Threading.SendOrPostCallback onApplySubscriptionKeyCompletedDelegate;
        
        private BeginOperationDelegate onBeginApplyMaintenanceKeyDelegate;
        
        private EndOperationDelegate onEndApplyMaintenanceKeyDelegate;
        
        private System.Threading.SendOrPostCallback onApplyMaintenanceKeyCompletedDelegate;
        
        public AuthorSvcClient() {
        }
        
        public AuthorSvcClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public AuthorSvcClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public AuthorSvcClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public AuthorSvcClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public event System.EventHandler<GetAccountInfoCompletedEventArgs> GetAccountInfoCompleted;
        
        public event System.EventHandler<UpdateAccountCompletedEventArgs> UpdateAccountCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> InviteReviewersCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> RemoveReviewersCompleted;
        
        public event System.EventHandler<ExtendReviewCompletedEventArgs> ExtendReviewCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> EndReviewCompleted;
        
        public event System.EventHandler<GetReviewStatusCompletedEventArgs> GetReviewStatusCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> SetAuthorFinalRetrievalCompleted;
        
        public event System.EventHandler<ChangePasswordCompletedEventArgs> ChangePasswordCompleted;
        
        public event System.EventHandler<ApplySubscriptionKeyCompletedEventArgs> ApplySubscriptionKeyCompleted;
        
        public event System.EventHandler<ApplyMaintenanceKeyCompletedEventArgs> ApplyMaintenanceKeyCompleted;
        
        public AccountInfo GetAccountInfo() {
            return base.Channel.GetAccountInfo();
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetAccountInfo(System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetAccountInfo(callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public AccountInfo EndGetAccountInfo(System.IAsyncResult result) {
            return base.Channel.EndGetAccountInfo(result);
        }
        
        private System.IAsyncResult OnBeginGetAccountInfo(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return this.BeginGetAccountInfo(callback, asyncState);
        }
        
        private object[] OnEndGetAccountInfo(System.IAsyncResult result) {
            AccountInfo retVal = this.EndGetAccountInfo(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetAccountInfoCompleted(object state) {
            if ((this.GetAccountInfoCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetAccountInfoCompleted(this, new GetAccountInfoCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetAccountInfoAsync() {
            this.GetAccountInfoAsync(null);
        }
        
        public void GetAccountInfoAsync(object userState) {
            if ((this.onBeginGetAccountInfoDelegate == null)) {
                this.onBeginGetAccountInfoDelegate = new BeginOperationDelegate(this.OnBeginGetAccountInfo);
            }
            if ((this.onEndGetAccountInfoDelegate == null)) {
                this.onEndGetAccountInfoDelegate = new EndOperationDelegate(this.OnEndGetAccountInfo);
            }
            if ((this.onGetAccountInfoCompletedDelegate == null)) {
                this.onGetAccountInfoCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetAccountInfoCompleted);
            }
            base.InvokeAsync(this.onBeginGetAccountInfoDelegate, null, this.onEndGetAccountInfoDelegate, this.onGetAccountInfoCompletedDelegate, userState);
        }
        
        public AccountInfo UpdateAccount(AccountInfo info) {
            return base.Channel.UpdateAccount(info);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginUpdateAccount(AccountInfo info, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginUpdateAccount(info, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public AccountInfo EndUpdateAccount(System.IAsyncResult result) {
            return base.Channel.EndUpdateAccount(result);
        }
        
        private System.IAsyncResult OnBeginUpdateAccount(object[] inValues, System.AsyncCallback callback, object asyncState) {
            AccountInfo info = ((AccountInfo)(inValues[0]));
            return this.BeginUpdateAccount(info, callback, asyncState);
        }
        
        private object[] OnEndUpdateAccount(System.IAsyncResult result) {
            AccountInfo retVal = this.EndUpdateAccount(result);
            return new object[] {
                    retVal};
        }
        
        private void OnUpdateAccountCompleted(object state) {
            if ((this.UpdateAccountCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.UpdateAccountCompleted(this, new UpdateAccountCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void UpdateAccountAsync(AccountInfo info) {
            this.UpdateAccountAsync(info, null);
        }
        
        public void UpdateAccountAsync(AccountInfo info, object userState) {
            if ((this.onBeginUpdateAccountDelegate == null)) {
                this.onBeginUpdateAccountDelegate = new BeginOperationDelegate(this.OnBeginUpdateAccount);
            }
            if ((this.onEndUpdateAccountDelegate == null)) {
                this.onEndUpdateAccountDelegate = new EndOperationDelegate(this.OnEndUpdateAccount);
            }
            if ((this.onUpdateAccountCompletedDelegate == null)) {
                this.onUpdateAccountCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnUpdateAccountCompleted);
            }
            base.InvokeAsync(this.onBeginUpdateAccountDelegate, new object[] {
                        info}, this.onEndUpdateAccountDelegate, this.onUpdateAccountCompletedDelegate, userState);
        }
        
        public void InviteReviewers(long reviewId, System.Collections.Generic.List<ReviewerInfo> reviewers) {
            base.Channel.InviteReviewers(reviewId, reviewers);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginInviteReviewers(long reviewId, System.Collections.Generic.List<ReviewerInfo> reviewers, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginInviteReviewers(reviewId, reviewers, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndInviteReviewers(System.IAsyncResult result) {
            base.Channel.EndInviteReviewers(result);
        }
        
        private System.IAsyncResult OnBeginInviteReviewers(object[] inValues, System.AsyncCallback callback, object asyncState) {
            long reviewId = ((long)(inValues[0]));
            System.Collections.Generic.List<ReviewerInfo> reviewers = ((System.Collections.Generic.List<ReviewerInfo>)(inValues[1]));
            return this.BeginInviteReviewers(reviewId, reviewers, callback, asyncState);
        }
        
        private object[] OnEndInviteReviewers(System.IAsyncResult result) {
            this.EndInviteReviewers(result);
            return null;
        }
        
        private void OnInviteReviewersCompleted(object state) {
            if ((this.InviteReviewersCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.InviteReviewersCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void InviteReviewersAsync(long reviewId, System.Collections.Generic.List<ReviewerInfo> reviewers) {
            this.InviteReviewersAsync(reviewId, reviewers, null);
        }
        
        public void InviteReviewersAsync(long reviewId, System.Collections.Generic.List<ReviewerInfo> reviewers, object userState) {
            if ((this.onBeginInviteReviewersDelegate == null)) {
                this.onBeginInviteReviewersDelegate = new BeginOperationDelegate(this.OnBeginInviteReviewers);
            }
            if ((this.onEndInviteReviewersDelegate == null)) {
                this.onEndInviteReviewersDelegate = new EndOperationDelegate(this.OnEndInviteReviewers);
            }
            if ((this.onInviteReviewersCompletedDelegate == null)) {
                this.onInviteReviewersCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnInviteReviewersCompleted);
            }
            base.InvokeAsync(this.onBeginInviteReviewersDelegate, new object[] {
                        reviewId,
                        reviewers}, this.onEndInviteReviewersDelegate, this.onInviteReviewersCompletedDelegate, userState);
        }
        
        public void RemoveReviewers(long reviewId, System.Collections.Generic.List<ReviewerInfo> reviewers) {
            base.Channel.RemoveReviewers(reviewId, reviewers);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginRemoveReviewers(long reviewId, System.Collections.Generic.List<ReviewerInfo> reviewers, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginRemoveReviewers(reviewId, reviewers, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndRemoveReviewers(System.IAsyncResult result) {
            base.Channel.EndRemoveReviewers(result);
        }
        
        private System.IAsyncResult OnBeginRemoveReviewers(object[] inValues, System.AsyncCallback callback, object asyncState) {
            long reviewId = ((long)(inValues[0]));
            System.Collections.Generic.List<ReviewerInfo> reviewers = ((System.Collections.Generic.List<ReviewerInfo>)(inValues[1]));
            return this.BeginRemoveReviewers(reviewId, reviewers, callback, asyncState);
        }
        
        private object[] OnEndRemoveReviewers(System.IAsyncResult result) {
            this.EndRemoveReviewers(result);
            return null;
        }
        
        private void OnRemoveReviewersCompleted(object state) {
            if ((this.RemoveReviewersCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.RemoveReviewersCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void RemoveReviewersAsync(long reviewId, System.Collections.Generic.List<ReviewerInfo> reviewers) {
            this.RemoveReviewersAsync(reviewId, reviewers, null);
        }
        
        public void RemoveReviewersAsync(long reviewId, System.Collections.Generic.List<ReviewerInfo> reviewers, object userState) {
            if ((this.onBeginRemoveReviewersDelegate == null)) {
                this.onBeginRemoveReviewersDelegate = new BeginOperationDelegate(this.OnBeginRemoveReviewers);
            }
            if ((this.onEndRemoveReviewersDelegate == null)) {
                this.onEndRemoveReviewersDelegate = new EndOperationDelegate(this.OnEndRemoveReviewers);
            }
            if ((this.onRemoveReviewersCompletedDelegate == null)) {
                this.onRemoveReviewersCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnRemoveReviewersCompleted);
            }
            base.InvokeAsync(this.onBeginRemoveReviewersDelegate, new object[] {
                        reviewId,
                        reviewers}, this.onEndRemoveReviewersDelegate, this.onRemoveReviewersCompletedDelegate, userState);
        }
        
        public int ExtendReview(long reviewId, int duration) {
            return base.Channel.ExtendReview(reviewId, duration);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginExtendReview(long reviewId, int duration, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginExtendReview(reviewId, duration, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public int EndExtendReview(System.IAsyncResult result) {
            return base.Channel.EndExtendReview(result);
        }
        
        private System.IAsyncResult OnBeginExtendReview(object[] inValues, System.AsyncCallback callback, object asyncState) {
            long reviewId = ((long)(inValues[0]));
            int duration = ((int)(inValues[1]));
            return this.BeginExtendReview(reviewId, duration, callback, asyncState);
        }
        
        private object[] OnEndExtendReview(System.IAsyncResult result) {
            int retVal = this.EndExtendReview(result);
            return new object[] {
                    retVal};
        }
        
        private void OnExtendReviewCompleted(object state) {
            if ((this.ExtendReviewCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.ExtendReviewCompleted(this, new ExtendReviewCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ExtendReviewAsync(long reviewId, int duration) {
            this.ExtendReviewAsync(reviewId, duration, null);
        }
        
        public void ExtendReviewAsync(long reviewId, int duration, object userState) {
            if ((this.onBeginExtendReviewDelegate == null)) {
                this.onBeginExtendReviewDelegate = new BeginOperationDelegate(this.OnBeginExtendReview);
            }
            if ((this.onEndExtendReviewDelegate == null)) {
                this.onEndExtendReviewDelegate = new EndOperationDelegate(this.OnEndExtendReview);
            }
            if ((this.onExtendReviewCompletedDelegate == null)) {
                this.onExtendReviewCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnExtendReviewCompleted);
            }
            base.InvokeAsync(this.onBeginExtendReviewDelegate, new object[] {
                        reviewId,
                        duration}, this.onEndExtendReviewDelegate, this.onExtendReviewCompletedDelegate, userState);
        }
        
        public void EndReview(long reviewId) {
            base.Channel.EndReview(reviewId);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginEndReview(long reviewId, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginEndReview(reviewId, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndEndReview(System.IAsyncResult result) {
            base.Channel.EndEndReview(result);
        }
        
        private System.IAsyncResult OnBeginEndReview(object[] inValues, System.AsyncCallback callback, object asyncState) {
            long reviewId = ((long)(inValues[0]));
            return this.BeginEndReview(reviewId, callback, asyncState);
        }
        
        private object[] OnEndEndReview(System.IAsyncResult result) {
            this.EndEndReview(result);
            return null;
        }
        
        private void OnEndReviewCompleted(object state) {
            if ((this.EndReviewCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.EndReviewCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void EndReviewAsync(long reviewId) {
            this.EndReviewAsync(reviewId, null);
        }
        
        public void EndReviewAsync(long reviewId, object userState) {
            if ((this.onBeginEndReviewDelegate == null)) {
                this.onBeginEndReviewDelegate = new BeginOperationDelegate(this.OnBeginEndReview);
            }
            if ((this.onEndEndReviewDelegate == null)) {
                this.onEndEndReviewDelegate = new EndOperationDelegate(this.OnEndEndReview);
            }
            if ((this.onEndReviewCompletedDelegate == null)) {
                this.onEndReviewCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnEndReviewCompleted);
            }
            base.InvokeAsync(this.onBeginEndReviewDelegate, new object[] {
                        reviewId}, this.onEndEndReviewDelegate, this.onEndReviewCompletedDelegate, userState);
        }
        
        public DnaReviewStatus GetReviewStatus(long reviewId) {
            return base.Channel.GetReviewStatus(reviewId);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetReviewStatus(long reviewId, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetReviewStatus(reviewId, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public DnaReviewStatus EndGetReviewStatus(System.IAsyncResult result) {
            return base.Channel.EndGetReviewStatus(result);
        }
        
        private System.IAsyncResult OnBeginGetReviewStatus(object[] inValues, System.AsyncCallback callback, object asyncState) {
            long reviewId = ((long)(inValues[0]));
            return this.BeginGetReviewStatus(reviewId, callback, asyncState);
        }
        
        private object[] OnEndGetReviewStatus(System.IAsyncResult result) {
            DnaReviewStatus retVal = this.EndGetReviewStatus(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetReviewStatusCompleted(object state) {
            if ((this.GetReviewStatusCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetReviewStatusCompleted(this, new GetReviewStatusCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetReviewStatusAsync(long reviewId) {
            this.GetReviewStatusAsync(reviewId, null);
        }
        
        public void GetReviewStatusAsync(long reviewId, object userState) {
            if ((this.onBeginGetReviewStatusDelegate == null)) {
                this.onBeginGetReviewStatusDelegate = new BeginOperationDelegate(this.OnBeginGetReviewStatus);
            }
            if ((this.onEndGetReviewStatusDelegate == null)) {
                this.onEndGetReviewStatusDelegate = new EndOperationDelegate(this.OnEndGetReviewStatus);
            }
            if ((this.onGetReviewStatusCompletedDelegate == null)) {
                this.onGetReviewStatusCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetReviewStatusCompleted);
            }
            base.InvokeAsync(this.onBeginGetReviewStatusDelegate, new object[] {
                        reviewId}, this.onEndGetReviewStatusDelegate, this.onGetReviewStatusCompletedDelegate, userState);
        }
        
        public void SetAuthorFinalRetrieval(long reviewId) {
            base.Channel.SetAuthorFinalRetrieval(reviewId);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSetAuthorFinalRetrieval(long reviewId, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSetAuthorFinalRetrieval(reviewId, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndSetAuthorFinalRetrieval(System.IAsyncResult result) {
            base.Channel.EndSetAuthorFinalRetrieval(result);
        }
        
        private System.IAsyncResult OnBeginSetAuthorFinalRetrieval(object[] inValues, System.AsyncCallback callback, object asyncState) {
            long reviewId = ((long)(inValues[0]));
            return this.BeginSetAuthorFinalRetrieval(reviewId, callback, asyncState);
        }
        
        private object[] OnEndSetAuthorFinalRetrieval(System.IAsyncResult result) {
            this.EndSetAuthorFinalRetrieval(result);
            return null;
        }
        
        private void OnSetAuthorFinalRetrievalCompleted(object state) {
            if ((this.SetAuthorFinalRetrievalCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SetAuthorFinalRetrievalCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SetAuthorFinalRetrievalAsync(long reviewId) {
            this.SetAuthorFinalRetrievalAsync(reviewId, null);
        }
        
        public void SetAuthorFinalRetrievalAsync(long reviewId, object userState) {
            if ((this.onBeginSetAuthorFinalRetrievalDelegate == null)) {
                this.onBeginSetAuthorFinalRetrievalDelegate = new BeginOperationDelegate(this.OnBeginSetAuthorFinalRetrieval);
            }
            if ((this.onEndSetAuthorFinalRetrievalDelegate == null)) {
                this.onEndSetAuthorFinalRetrievalDelegate = new EndOperationDelegate(this.OnEndSetAuthorFinalRetrieval);
            }
            if ((this.onSetAuthorFinalRetrievalCompletedDelegate == null)) {
                this.onSetAuthorFinalRetrievalCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSetAuthorFinalRetrievalCompleted);
            }
            base.InvokeAsync(this.onBeginSetAuthorFinalRetrievalDelegate, new object[] {
                        reviewId}, this.onEndSetAuthorFinalRetrievalDelegate, this.onSetAuthorFinalRetrievalCompletedDelegate, userState);
        }
        
        public bool ChangePassword(string newPassword, string oldPassword) {
            return base.Channel.ChangePassword(newPassword, oldPassword);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginChangePassword(string newPassword, string oldPassword, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginChangePassword(newPassword, oldPassword, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public bool EndChangePassword(System.IAsyncResult result) {
            return base.Channel.EndChangePassword(result);
        }
        
        private System.IAsyncResult OnBeginChangePassword(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string newPassword = ((string)(inValues[0]));
            string oldPassword = ((string)(inValues[1]));
            return this.BeginChangePassword(newPassword, oldPassword, callback, asyncState);
        }
        
        private object[] OnEndChangePassword(System.IAsyncResult result) {
            bool retVal = this.EndChangePassword(result);
            return new object[] {
                    retVal};
        }
        
        private void OnChangePasswordCompleted(object state) {
            if ((this.ChangePasswordCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.ChangePasswordCompleted(this, new ChangePasswordCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ChangePasswordAsync(string newPassword, string oldPassword) {
            this.ChangePasswordAsync(newPassword, oldPassword, null);
        }
        
        public void ChangePasswordAsync(string newPassword, string oldPassword, object userState) {
            if ((this.onBeginChangePasswordDelegate == null)) {
                this.onBeginChangePasswordDelegate = new BeginOperationDelegate(this.OnBeginChangePassword);
            }
            if ((this.onEndChangePasswordDelegate == null)) {
                this.onEndChangePasswordDelegate = new EndOperationDelegate(this.OnEndChangePassword);
            }
            if ((this.onChangePasswordCompletedDelegate == null)) {
                this.onChangePasswordCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnChangePasswordCompleted);
            }
            base.InvokeAsync(this.onBeginChangePasswordDelegate, new object[] {
                        newPassword,
                        oldPassword}, this.onEndChangePasswordDelegate, this.onChangePasswordCompletedDelegate, userState);
        }
        
        public AccountInfo ApplySubscriptionKey(string key) {
            return base.Channel.ApplySubscriptionKey(key);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginApplySubscriptionKey(string key, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginApplySubscriptionKey(key, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public AccountInfo EndApplySubscriptionKey(System.IAsyncResult result) {
            return base.Channel.EndApplySubscriptionKey(result);
        }
        
        private System.IAsyncResult OnBeginApplySubscriptionKey(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string key = ((string)(inValues[0]));
            return this.BeginApplySubscriptionKey(key, callback, asyncState);
        }
        
        private object[] OnEndApplySubscriptionKey(System.IAsyncResult result) {
            AccountInfo retVal = this.EndApplySubscriptionKey(result);
            return new object[] {
                    retVal};
        }
        
        private void OnApplySubscriptionKeyCompleted(object state) {
            if ((this.ApplySubscriptionKeyCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.ApplySubscriptionKeyCompleted(this, new ApplySubscriptionKeyCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ApplySubscriptionKeyAsync(string key) {
            this.ApplySubscriptionKeyAsync(key, null);
        }
        
        public void ApplySubscriptionKeyAsync(string key, object userState) {
            if ((this.onBeginApplySubscriptionKeyDelegate == null)) {
                this.onBeginApplySubscriptionKeyDelegate = new BeginOperationDelegate(this.OnBeginApplySubscriptionKey);
            }
            if ((this.onEndApplySubscriptionKeyDelegate == null)) {
                this.onEndApplySubscriptionKeyDelegate = new EndOperationDelegate(this.OnEndApplySubscriptionKey);
            }
            if ((this.onApplySubscriptionKeyCompletedDelegate == null)) {
                this.onApplySubscriptionKeyCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnApplySubscriptionKeyCompleted);
            }
            base.InvokeAsync(this.onBeginApplySubscriptionKeyDelegate, new object[] {
                        key}, this.onEndApplySubscriptionKeyDelegate, this.onApplySubscriptionKeyCompletedDelegate, userState);
        }
        
        public bool ApplyMaintenanceKey(string key) {
            return base.Channel.ApplyMaintenanceKey(key);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginApplyMaintenanceKey(string key, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginApplyMaintenanceKey(key, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public bool EndApplyMaintenanceKey(System.IAsyncResult result) {
            return base.Channel.EndApplyMaintenanceKey(result);
        }
        
        private System.IAsyncResult OnBeginApplyMaintenanceKey(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string key = ((string)(inValues[0]));
            return this.BeginApplyMaintenanceKey(key, callback, asyncState);
        }
        
        private object[] OnEndApplyMaintenanceKey(System.IAsyncResult result) {
            bool retVal = this.EndApplyMaintenanceKey(result);
            return new object[] {
                    retVal};
        }
        
        private void OnApplyMaintenanceKeyCompleted(object state) {
            if ((this.ApplyMaintenanceKeyCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.ApplyMaintenanceKeyCompleted(this, new ApplyMaintenanceKeyCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ApplyMaintenanceKeyAsync(string key) {
            this.ApplyMaintenanceKeyAsync(key, null);
        }
        
        public void ApplyMaintenanceKeyAsync(string key, object userState) {
            if ((this.onBeginApplyMaintenanceKeyDelegate == null)) {
                this.onBeginApplyMaintenanceKeyDelegate = new BeginOperationDelegate(this.OnBeginApplyMaintenanceKey);
            }
            if ((this.onEndApplyMaintenanceKeyDelegate == null)) {
                this.onEndApplyMaintenanceKeyDelegate = new EndOperationDelegate(this.OnEndApplyMaintenanceKey);
            }
            if ((this.onApplyMaintenanceKeyCompletedDelegate == null)) {
                this.onApplyMaintenanceKeyCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnApplyMaintenanceKeyCompleted);
            }
            base.InvokeAsync(this.onBeginApplyMaintenanceKeyDelegate, new object[] {
                        key}, this.onEndApplyMaintenanceKeyDelegate, this.onApplyMaintenanceKeyCompletedDelegate, userState);
        }
    }
}
