/*
 * Client for the review service's login endpoint (AuthSvc.svc), an ASP.NET authentication
 * application service. A reviewer logs in with e-mail and review number ("Reviewer" as custom
 * credential); on success the reply sets the forms-authentication cookie that the review service
 * then accepts. LoginAsync reports through LoginCompleted, LogoutAsync through LogoutCompleted.
 */
namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Ors.Services {
    
    
    /// <summary>
    /// The service contract the channel implements. With AsyncPattern=true, WCF treats each
    /// Begin/End pair as one operation, Login or Logout, named by its Action string. The contract
    /// Namespace and the Action strings must match what the service expects, or the request is not
    /// dispatched to the operation.
    /// </summary>
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://asp.net/ApplicationServices/v200", ConfigurationName="Ors.Services.AuthenticationService")]
    public interface AuthenticationService {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://asp.net/ApplicationServices/v200/AuthenticationService/Login", ReplyAction="http://asp.net/ApplicationServices/v200/AuthenticationService/LoginResponse")]
        System.IAsyncResult BeginLogin(string username, string password, string customCredential, bool isPersistent, System.AsyncCallback callback, object asyncState);
        
        /// <summary>
        /// The End method carries no OperationContract attribute; WCF pairs it with BeginLogin by
        /// name. It returns the bool that Login replied with.
        /// </summary>
        bool EndLogin(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://asp.net/ApplicationServices/v200/AuthenticationService/Logout", ReplyAction="http://asp.net/ApplicationServices/v200/AuthenticationService/LogoutResponse")]
        System.IAsyncResult BeginLogout(System.AsyncCallback callback, object asyncState);
        
        void EndLogout(System.IAsyncResult result);
    }
    
    public partial class LoginCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        /// <summary>
        /// Holds the array that OnEndLogin returned. For Login this is one boxed bool at index 0.
        /// </summary>
        private object[] results;
        
        public LoginCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <summary>
        /// RaiseExceptionIfNecessary throws when Error is set or the call was cancelled. Handlers
        /// should therefore check Error and Cancelled before reading Result; on failure, results
        /// may hold no value to index.
        /// </summary>
        public bool Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }
    
    public partial class AuthenticationServiceClient : System.ServiceModel.ClientBase<AuthenticationService>, AuthenticationService {
        
        /// <summary>
        /// These delegates are created on the first LoginAsync or LogoutAsync call and reused on
        /// later calls.
        /// </summary>
        private BeginOperationDelegate onBeginLoginDelegate;
        
        private EndOperationDelegate onEndLoginDelegate;
        
        private System.Threading.SendOrPostCallback onLoginCompletedDelegate;
        
        private BeginOperationDelegate onBeginLogoutDelegate;
        
        private EndOperationDelegate onEndLogoutDelegate;
        
        private System.Threading.SendOrPostCallback onLogoutCompletedDelegate;
        
        public AuthenticationServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public AuthenticationServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public event System.EventHandler<LoginCompletedEventArgs> LoginCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> LogoutCompleted;
        
        /// <summary>
        /// Explicit implementations forward to the WCF channel. Through a class reference they are
        /// reachable only by casting to AuthenticationService, which is what OnBeginLogin and
        /// OnEndLogin do.
        /// </summary>
        System.IAsyncResult AuthenticationService.BeginLogin(string username, string password, string customCredential, bool isPersistent, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginLogin(username, password, customCredential, isPersistent, callback, asyncState);
        }
        
        bool AuthenticationService.EndLogin(System.IAsyncResult result) {
            return base.Channel.EndLogin(result);
        }
        
        System.IAsyncResult AuthenticationService.BeginLogout(System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginLogout(callback, asyncState);
        }
        
        void AuthenticationService.EndLogout(System.IAsyncResult result) {
            base.Channel.EndLogout(result);
        }
        
        /// <summary>
        /// Unpacks the array built in LoginAsync in its order: username, password,
        /// customCredential, isPersistent. Both sides must change together, or a cast here fails.
        /// </summary>
        private System.IAsyncResult OnBeginLogin(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((AuthenticationService)(this)).BeginLogin((string)inValues[0], (string)inValues[1], (string)inValues[2], (bool)inValues[3], callback, asyncState);
        }
        
        /// <summary>
        /// Boxes the bool into the array that InvokeAsync passes back as Results.
        /// LoginCompletedEventArgs.Result reads it from index 0.
        /// </summary>
        private object[] OnEndLogin(System.IAsyncResult result) {
            bool retVal = ((AuthenticationService)(this)).EndLogin(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// InvokeAsync posts this callback through the synchronization context captured when
        /// LoginAsync was called, so on the UI thread handlers run there. With no subscriber, the
        /// reply and any error are dropped without notice.
        /// </summary>
        private void OnLoginCompleted(object state) {
            if ((this.LoginCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.LoginCompleted(this, new LoginCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// userState is passed as null. Overlapping logins therefore cannot be told apart through
        /// UserState in LoginCompleted.
        /// </summary>
        public void LoginAsync(string username, string password, string customCredential, bool isPersistent) {
            if ((this.onBeginLoginDelegate == null)) {
                this.onBeginLoginDelegate = new BeginOperationDelegate(this.OnBeginLogin);
            }
            if ((this.onEndLoginDelegate == null)) {
                this.onEndLoginDelegate = new EndOperationDelegate(this.OnEndLogin);
            }
            if ((this.onLoginCompletedDelegate == null)) {
                this.onLoginCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnLoginCompleted);
            }
            base.InvokeAsync(this.onBeginLoginDelegate, new object[] {
                        username,
                        password,
                        customCredential,
                        isPersistent}, this.onEndLoginDelegate, this.onLoginCompletedDelegate, null);
        }
        
        private System.IAsyncResult OnBeginLogout(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((AuthenticationService)(this)).BeginLogout(callback, asyncState);
        }
        
        /// <summary>
        /// Logout has no reply value, so null is returned. For the same reason, OnLogoutCompleted
        /// builds plain AsyncCompletedEventArgs with no Results.
        /// </summary>
        private object[] OnEndLogout(System.IAsyncResult result) {
            ((AuthenticationService)(this)).EndLogout(result);
            return null;
        }
        
        /// <summary>
        /// As with login, a completion that arrives with no LogoutCompleted subscriber is ignored,
        /// including any Error.
        /// </summary>
        private void OnLogoutCompleted(object state) {
            if ((this.LogoutCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.LogoutCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Null inValues is passed because OnBeginLogout ignores its array and passes only the
        /// callback and state on.
        /// </summary>
        public void LogoutAsync() {
            if ((this.onBeginLogoutDelegate == null)) {
                this.onBeginLogoutDelegate = new BeginOperationDelegate(this.OnBeginLogout);
            }
            if ((this.onEndLogoutDelegate == null)) {
                this.onEndLogoutDelegate = new EndOperationDelegate(this.OnEndLogout);
            }
            if ((this.onLogoutCompletedDelegate == null)) {
                this.onLogoutCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnLogoutCompleted);
            }
            base.InvokeAsync(this.onBeginLogoutDelegate, null, this.onEndLogoutDelegate, this.onLogoutCompletedDelegate, null);
        }
    }
}
