namespace Ralbevio.LannoRex.Dna.Ors.Services.Review {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    internal class ReviewSvcClient : System.ServiceModel.ClientBase<IReviewSvc>, IReviewSvc {
        
        private System.ServiceModel.ClientBase<IReviewSvc>.BeginOperationDelegate onBeginGetReviewDelegate;
        
        private System.ServiceModel.ClientBase<IReviewSvc>.EndOperationDelegate onEndGetReviewDelegate;
        
        private System.Threading.SendOrPostCallback onGetReviewCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IReviewSvc>.BeginOperationDelegate onBeginGetCommentsDelegate;
        
        private System.ServiceModel.ClientBase<IReviewSvc>.EndOperationDelegate onEndGetCommentsDelegate;
        
        private System.Threading.SendOrPostCallback onGetCommentsCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IReviewSvc>.BeginOperationDelegate onBeginAddCommentsDelegate;
        
        private System.ServiceModel.ClientBase<IReviewSvc>.EndOperationDelegate onEndAddCommentsDelegate;
        
        private System.Threading.SendOrPostCallback onAddCommentsCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IReviewSvc>.BeginOperationDelegate onBeginDeleteCommentsDelegate;
        
        private System.ServiceModel.ClientBase<IReviewSvc>.EndOperationDelegate onEndDeleteCommentsDelegate;
        
        private System.Threading.SendOrPostCallback onDeleteCommentsCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IReviewSvc>.BeginOperationDelegate onBeginReportErrorDelegate;
        
        private System.ServiceModel.ClientBase<IReviewSvc>.EndOperationDelegate onEndReportErrorDelegate;
        
        private System.Threading.SendOrPostCallback onReportErrorCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IReviewSvc>.BeginOperationDelegate onBeginGetReviewersDelegate;
        
        private System.ServiceModel.ClientBase<IReviewSvc>.EndOperationDelegate onEndGetReviewersDelegate;
        
        private System.Threading.SendOrPostCallback onGetReviewersCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IReviewSvc>.BeginOperationDelegate onBeginClearOnlineStatusDelegate;
        
        private System.ServiceModel.ClientBase<IReviewSvc>.EndOperationDelegate onEndClearOnlineStatusDelegate;
        
        private System.Threading.SendOrPostCallback onClearOnlineStatusCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IReviewSvc>.BeginOperationDelegate onBeginGetReviewersStatusDelegate;
        
        private System.ServiceModel.ClientBase<IReviewSvc>.EndOperationDelegate onEndGetReviewersStatusDelegate;
        
        private System.Threading.SendOrPostCallback onGetReviewersStatusCompletedDelegate;
        
        public ReviewSvcClient() {
        }
        
        public ReviewSvcClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ReviewSvcClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ReviewSvcClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ReviewSvcClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public event System.EventHandler<GetReviewCompletedEventArgs> GetReviewCompleted;
        
        public event System.EventHandler<GetCommentsCompletedEventArgs> GetCommentsCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> AddCommentsCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> DeleteCommentsCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> ReportErrorCompleted;
        
        public event System.EventHandler<GetReviewersCompletedEventArgs> GetReviewersCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> ClearOnlineStatusCompleted;
        
        public event System.EventHandler<GetReviewersStatusCompletedEventArgs> GetReviewersStatusCompleted;
        
        public ClientReviewInfo GetReview(long reviewId) {
            return base.Channel.GetReview(reviewId);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetReview(long reviewId, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetReview(reviewId, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public ClientReviewInfo EndGetReview(System.IAsyncResult result) {
            return base.Channel.EndGetReview(result);
        }
        
        private System.IAsyncResult OnBeginGetReview(object[] inValues, System.AsyncCallback callback, object asyncState) {
            long reviewId = ((long)(inValues[0]));
            return this.BeginGetReview(reviewId, callback, asyncState);
        }
        
        private object[] OnEndGetReview(System.IAsyncResult result) {
            ClientReviewInfo retVal = this.EndGetReview(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetReviewCompleted(object state) {
            if ((this.GetReviewCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetReviewCompleted(this, new GetReviewCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetReviewAsync(long reviewId) {
            this.GetReviewAsync(reviewId, null);
        }
        
        public void GetReviewAsync(long reviewId, object userState) {
            if ((this.onBeginGetReviewDelegate == null)) {
                this.onBeginGetReviewDelegate = new BeginOperationDelegate(this.OnBeginGetReview);
            }
            if ((this.onEndGetReviewDelegate == null)) {
                this.onEndGetReviewDelegate = new EndOperationDelegate(this.OnEndGetReview);
            }
            if ((this.onGetReviewCompletedDelegate == null)) {
                this.onGetReviewCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetReviewCompleted);
            }
            base.InvokeAsync(this.onBeginGetReviewDelegate, new object[] {
                        reviewId}, this.onEndGetReviewDelegate, this.onGetReviewCompletedDelegate, userState);
        }
        
        public System.Collections.Generic.List<CommentInfo> GetComments(long reviewId, long startingCommentId) {
            return base.Channel.GetComments(reviewId, startingCommentId);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetComments(long reviewId, long startingCommentId, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetComments(reviewId, startingCommentId, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.Collections.Generic.List<CommentInfo> EndGetComments(System.IAsyncResult result) {
            return base.Channel.EndGetComments(result);
        }
        
        private System.IAsyncResult OnBeginGetComments(object[] inValues, System.AsyncCallback callback, object asyncState) {
            long reviewId = ((long)(inValues[0]));
            long startingCommentId = ((long)(inValues[1]));
            return this.BeginGetComments(reviewId, startingCommentId, callback, asyncState);
        }
        
        private object[] OnEndGetComments(System.IAsyncResult result) {
            System.Collections.Generic.List<CommentInfo> retVal = this.EndGetComments(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetCommentsCompleted(object state) {
            if ((this.GetCommentsCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetCommentsCompleted(this, new GetCommentsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetCommentsAsync(long reviewId, long startingCommentId) {
            this.GetCommentsAsync(reviewId, startingCommentId, null);
        }
        
        public void GetCommentsAsync(long reviewId, long startingCommentId, object userState) {
            if ((this.onBeginGetCommentsDelegate == null)) {
                this.onBeginGetCommentsDelegate = new BeginOperationDelegate(this.OnBeginGetComments);
            }
            if ((this.onEndGetCommentsDelegate == null)) {
                this.onEndGetCommentsDelegate = new EndOperationDelegate(this.OnEndGetComments);
            }
            if ((this.onGetCommentsCompletedDelegate == null)) {
                this.onGetCommentsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetCommentsCompleted);
            }
            base.InvokeAsync(this.onBeginGetCommentsDelegate, new object[] {
                        reviewId,
                        startingCommentId}, this.onEndGetCommentsDelegate, this.onGetCommentsCompletedDelegate, userState);
        }
        
        public void AddComments(System.Collections.Generic.List<CommentInfo> comments, long reviewId) {
            base.Channel.AddComments(comments, reviewId);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginAddComments(System.Collections.Generic.List<CommentInfo> comments, long reviewId, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginAddComments(comments, reviewId, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndAddComments(System.IAsyncResult result) {
            base.Channel.EndAddComments(result);
        }
        
        private System.IAsyncResult OnBeginAddComments(object[] inValues, System.AsyncCallback callback, object asyncState) {
            System.Collections.Generic.List<CommentInfo> comments = ((System.Collections.Generic.List<CommentInfo>)(inValues[0]));
            long reviewId = ((long)(inValues[1]));
            return this.BeginAddComments(comments, reviewId, callback, asyncState);
        }
        
        private object[] OnEndAddComments(System.IAsyncResult result) {
            this.EndAddComments(result);
            return null;
        }
        
        private void OnAddCommentsCompleted(object state) {
            if ((this.AddCommentsCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.AddCommentsCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void AddCommentsAsync(System.Collections.Generic.List<CommentInfo> comments, long reviewId) {
            this.AddCommentsAsync(comments, reviewId, null);
        }
        
        public void AddCommentsAsync(System.Collections.Generic.List<CommentInfo> comments, long reviewId, object userState) {
            if ((this.onBeginAddCommentsDelegate == null)) {
                this.onBeginAddCommentsDelegate = new BeginOperationDelegate(this.OnBeginAddComments);
            }
            if ((this.onEndAddCommentsDelegate == null)) {
                this.onEndAddCommentsDelegate = new EndOperationDelegate(this.OnEndAddComments);
            }
            if ((this.onAddCommentsCompletedDelegate == null)) {
                this.onAddCommentsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnAddCommentsCompleted);
            }
            base.InvokeAsync(this.onBeginAddCommentsDelegate, new object[] {
                        comments,
                        reviewId}, this.onEndAddCommentsDelegate, this.onAddCommentsCompletedDelegate, userState);
        }
        
        public void DeleteComments(System.Collections.Generic.List<CommentInfo> comments, long reviewId) {
            base.Channel.DeleteComments(comments, reviewId);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginDeleteComments(System.Collections.Generic.List<CommentInfo> comments, long reviewId, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginDeleteComments(comments, reviewId, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndDeleteComments(System.IAsyncResult result) {
            base.Channel.EndDeleteComments(result);
        }
        
        private System.IAsyncResult OnBeginDeleteComments(object[] inValues, System.AsyncCallback callback, object asyncState) {
            System.Collections.Generic.List<CommentInfo> comments = ((System.Collections.Generic.List<CommentInfo>)(inValues[0]));
            long reviewId = ((long)(inValues[1]));
            return this.BeginDeleteComments(comments, reviewId, callback, asyncState);
        }
        
        private object[] OnEndDeleteComments(System.IAsyncResult result) {
            this.EndDeleteComments(result);
            return null;
        }
        
        private void OnDeleteCommentsCompleted(object state) {
            if ((this.DeleteCommentsCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.DeleteCommentsCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void DeleteCommentsAsync(System.Collections.Generic.List<CommentInfo> comments, long reviewId) {
            this.DeleteCommentsAsync(comments, reviewId, null);
        }
        
        public void DeleteCommentsAsync(System.Collections.Generic.List<CommentInfo> comments, long reviewId, object userState) {
            if ((this.onBeginDeleteCommentsDelegate == null)) {
                this.onBeginDeleteCommentsDelegate = new BeginOperationDelegate(this.OnBeginDeleteComments);
            }
            if ((this.onEndDeleteCommentsDelegate == null)) {
                this.onEndDeleteCommentsDelegate = new EndOperationDelegate(this.OnEndDeleteComments);
            }
            if ((this.onDeleteCommentsCompletedDelegate == null)) {
                this.onDeleteCommentsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnDeleteCommentsCompleted);
            }
            base.InvokeAsync(this.onBeginDeleteCommentsDelegate, new object[] {
                        comments,
                        reviewId}, this.onEndDeleteCommentsDelegate, this.onDeleteCommentsCompletedDelegate, userState);
        }
        
        public void ReportError(string errorText) {
            base.Channel.ReportError(errorText);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginReportError(string errorText, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginReportError(errorText, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndReportError(System.IAsyncResult result) {
            base.Channel.EndReportError(result);
        }
        
        private System.IAsyncResult OnBeginReportError(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string errorText = ((string)(inValues[0]));
            return this.BeginReportError(errorText, callback, asyncState);
        }
        
        private object[] OnEndReportError(System.IAsyncResult result) {
            this.EndReportError(result);
            return null;
        }
        
        private void OnReportErrorCompleted(object state) {
            if ((this.ReportErrorCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.ReportErrorCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ReportErrorAsync(string errorText) {
            this.ReportErrorAsync(errorText, null);
        }
        
        public void ReportErrorAsync(string errorText, object userState) {
            if ((this.onBeginReportErrorDelegate == null)) {
                this.onBeginReportErrorDelegate = new BeginOperationDelegate(this.OnBeginReportError);
            }
            if ((this.onEndReportErrorDelegate == null)) {
                this.onEndReportErrorDelegate = new EndOperationDelegate(this.OnEndReportError);
            }
            if ((this.onReportErrorCompletedDelegate == null)) {
                this.onReportErrorCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnReportErrorCompleted);
            }
            base.InvokeAsync(this.onBeginReportErrorDelegate, new object[] {
                        errorText}, this.onEndReportErrorDelegate, this.onReportErrorCompletedDelegate, userState);
        }
        
        public System.Collections.Generic.List<ReviewerInfo> GetReviewers(long reviewId) {
            return base.Channel.GetReviewers(reviewId);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetReviewers(long reviewId, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetReviewers(reviewId, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.Collections.Generic.List<ReviewerInfo> EndGetReviewers(System.IAsyncResult result) {
            return base.Channel.EndGetReviewers(result);
        }
        
        private System.IAsyncResult OnBeginGetReviewers(object[] inValues, System.AsyncCallback callback, object asyncState) {
            long reviewId = ((long)(inValues[0]));
            return this.BeginGetReviewers(reviewId, callback, asyncState);
        }
        
        private object[] OnEndGetReviewers(System.IAsyncResult result) {
            System.Collections.Generic.List<ReviewerInfo> retVal = this.EndGetReviewers(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetReviewersCompleted(object state) {
            if ((this.GetReviewersCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetReviewersCompleted(this, new GetReviewersCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetReviewersAsync(long reviewId) {
            this.GetReviewersAsync(reviewId, null);
        }
        
        public void GetReviewersAsync(long reviewId, object userState) {
            if ((this.onBeginGetReviewersDelegate == null)) {
                this.onBeginGetReviewersDelegate = new BeginOperationDelegate(this.OnBeginGetReviewers);
            }
            if ((this.onEndGetReviewersDelegate == null)) {
                this.onEndGetReviewersDelegate = new EndOperationDelegate(this.OnEndGetReviewers);
            }
            if ((this.onGetReviewersCompletedDelegate == null)) {
                this.onGetReviewersCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetReviewersCompleted);
            }
            base.InvokeAsync(this.onBeginGetReviewersDelegate, new object[] {
                        reviewId}, this.onEndGetReviewersDelegate, this.onGetReviewersCompletedDelegate, userState);
        }
        
        public void ClearOnlineStatus(long reviewId, bool isComplete) {
            base.Channel.ClearOnlineStatus(reviewId, isComplete);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginClearOnlineStatus(long reviewId, bool isComplete, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginClearOnlineStatus(reviewId, isComplete, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndClearOnlineStatus(System.IAsyncResult result) {
            base.Channel.EndClearOnlineStatus(result);
        }
        
        private System.IAsyncResult OnBeginClearOnlineStatus(object[] inValues, System.AsyncCallback callback, object asyncState) {
            long reviewId = ((long)(inValues[0]));
            bool isComplete = ((bool)(inValues[1]));
            return this.BeginClearOnlineStatus(reviewId, isComplete, callback, asyncState);
        }
        
        private object[] OnEndClearOnlineStatus(System.IAsyncResult result) {
            this.EndClearOnlineStatus(result);
            return null;
        }
        
        private void OnClearOnlineStatusCompleted(object state) {
            if ((this.ClearOnlineStatusCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.ClearOnlineStatusCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ClearOnlineStatusAsync(long reviewId, bool isComplete) {
            this.ClearOnlineStatusAsync(reviewId, isComplete, null);
        }
        
        public void ClearOnlineStatusAsync(long reviewId, bool isComplete, object userState) {
            if ((this.onBeginClearOnlineStatusDelegate == null)) {
                this.onBeginClearOnlineStatusDelegate = new BeginOperationDelegate(this.OnBeginClearOnlineStatus);
            }
            if ((this.onEndClearOnlineStatusDelegate == null)) {
                this.onEndClearOnlineStatusDelegate = new EndOperationDelegate(this.OnEndClearOnlineStatus);
            }
            if ((this.onClearOnlineStatusCompletedDelegate == null)) {
                this.onClearOnlineStatusCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnClearOnlineStatusCompleted);
            }
            base.InvokeAsync(this.onBeginClearOnlineStatusDelegate, new object[] {
                        reviewId,
                        isComplete}, this.onEndClearOnlineStatusDelegate, this.onClearOnlineStatusCompletedDelegate, userState);
        }
        
        public System.Collections.Generic.List<ReviewerStatus> GetReviewersStatus(long reviewId) {
            return base.Channel.GetReviewersStatus(reviewId);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetReviewersStatus(long reviewId, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetReviewersStatus(reviewId, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.Collections.Generic.List<ReviewerStatus> EndGetReviewersStatus(System.IAsyncResult result) {
            return base.Channel.EndGetReviewersStatus(result);
        }
        
        private System.IAsyncResult OnBeginGetReviewersStatus(object[] inValues, System.AsyncCallback callback, object asyncState) {
            long reviewId = ((long)(inValues[0]));
            return this.BeginGetReviewersStatus(reviewId, callback, asyncState);
        }
        
        private object[] OnEndGetReviewersStatus(System.IAsyncResult result) {
            System.Collections.Generic.List<ReviewerStatus> retVal = this.EndGetReviewersStatus(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetReviewersStatusCompleted(object state) {
            if ((this.GetReviewersStatusCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetReviewersStatusCompleted(this, new GetReviewersStatusCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetReviewersStatusAsync(long reviewId) {
            this.GetReviewersStatusAsync(reviewId, null);
        }
        
        public void GetReviewersStatusAsync(long reviewId, object userState) {
            if ((this.onBeginGetReviewersStatusDelegate == null)) {
                this.onBeginGetReviewersStatusDelegate = new BeginOperationDelegate(this.OnBeginGetReviewersStatus);
            }
            if ((this.onEndGetReviewersStatusDelegate == null)) {
                this.onEndGetReviewersStatusDelegate = new EndOperationDelegate(this.OnEndGetReviewersStatus);
            }
            if ((this.onGetReviewersStatusCompletedDelegate == null)) {
                this.onGetReviewersStatusCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetReviewersStatusCompleted);
            }
            base.InvokeAsync(this.onBeginGetReviewersStatusDelegate, new object[] {
                        reviewId}, this.onEndGetReviewersStatusDelegate, this.onGetReviewersStatusCompletedDelegate, userState);
        }
    }
}
