/*
 * Client for the online review service's account endpoint (AccountSvc.svc), used before the user
 * is signed in: CreateAccount opens an account for a licence or trial key, LicenseStatus tells
 * whether a key may use the service and whether it already has an account, and RequestReset asks
 * for a password reset mail. OrsService calls them through the event-based Async methods.
 */
namespace Ralbevio.LannoRex.Dna.Ors.Services.Account {
    using System.Runtime.Serialization;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AccountInfo", Namespace="http://schemas.datacontract.org/2004/07/Ralbevio.LannoRex.Dna.Ors.Web.Services")]
    internal partial class AccountInfo : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string Email { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal bool IsTrial { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string LicenseKey { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string Name { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string Password { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal System.DateTime TrialExpiration { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="Ors.Services.Account.IAccountSvc")]
    internal interface IAccountSvc {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAccountSvc/CreateAccount", ReplyAction="http://tempuri.org/IAccountSvc/CreateAccountResponse")]
        System.IAsyncResult BeginCreateAccount(AccountInfo info, System.AsyncCallback callback, object asyncState);
        
        bool EndCreateAccount(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAccountSvc/LicenseStatus", ReplyAction="http://tempuri.org/IAccountSvc/LicenseStatusResponse")]
        System.IAsyncResult BeginLicenseStatus(string licenseKey, string version, System.AsyncCallback callback, object asyncState);
        
        string EndLicenseStatus(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAccountSvc/RequestReset", ReplyAction="http://tempuri.org/IAccountSvc/RequestResetResponse")]
        System.IAsyncResult BeginRequestReset(string licenseKey, System.AsyncCallback callback, object asyncState);
        
        void EndRequestReset(System.IAsyncResult result);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    internal partial class CreateAccountCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public CreateAccountCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public bool Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    internal partial class LicenseStatusCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public LicenseStatusCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public string Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    internal partial class AccountSvcClient : System.ServiceModel.ClientBase<IAccountSvc>, IAccountSvc {
        
        private BeginOperationDelegate onBeginCreateAccountDelegate;
        
        private EndOperationDelegate onEndCreateAccountDelegate;
        
        private System.Threading.SendOrPostCallback onCreateAccountCompletedDelegate;
        
        private BeginOperationDelegate onBeginLicenseStatusDelegate;
        
        private EndOperationDelegate onEndLicenseStatusDelegate;
        
        private System.Threading.SendOrPostCallback onLicenseStatusCompletedDelegate;
        
        private BeginOperationDelegate onBeginRequestResetDelegate;
        
        private EndOperationDelegate onEndRequestResetDelegate;
        
        private System.Threading.SendOrPostCallback onRequestResetCompletedDelegate;
        
        public AccountSvcClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public event System.EventHandler<CreateAccountCompletedEventArgs> CreateAccountCompleted;
        
        public event System.EventHandler<LicenseStatusCompletedEventArgs> LicenseStatusCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> RequestResetCompleted;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginCreateAccount(AccountInfo info, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginCreateAccount(info, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public bool EndCreateAccount(System.IAsyncResult result) {
            return base.Channel.EndCreateAccount(result);
        }
        
        private System.IAsyncResult OnBeginCreateAccount(object[] inValues, System.AsyncCallback callback, object asyncState) {
            AccountInfo info = ((AccountInfo)(inValues[0]));
            return this.BeginCreateAccount(info, callback, asyncState);
        }
        
        private object[] OnEndCreateAccount(System.IAsyncResult result) {
            bool retVal = this.EndCreateAccount(result);
            return new object[] {
                    retVal};
        }
        
        private void OnCreateAccountCompleted(object state) {
            if ((this.CreateAccountCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.CreateAccountCompleted(this, new CreateAccountCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void CreateAccountAsync(AccountInfo info) {
            if ((this.onBeginCreateAccountDelegate == null)) {
                this.onBeginCreateAccountDelegate = new BeginOperationDelegate(this.OnBeginCreateAccount);
            }
            if ((this.onEndCreateAccountDelegate == null)) {
                this.onEndCreateAccountDelegate = new EndOperationDelegate(this.OnEndCreateAccount);
            }
            if ((this.onCreateAccountCompletedDelegate == null)) {
                this.onCreateAccountCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCreateAccountCompleted);
            }
            base.InvokeAsync(this.onBeginCreateAccountDelegate, new object[] {
                        info}, this.onEndCreateAccountDelegate, this.onCreateAccountCompletedDelegate, null);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginLicenseStatus(string licenseKey, string version, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginLicenseStatus(licenseKey, version, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string EndLicenseStatus(System.IAsyncResult result) {
            return base.Channel.EndLicenseStatus(result);
        }
        
        private System.IAsyncResult OnBeginLicenseStatus(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string licenseKey = ((string)(inValues[0]));
            string version = ((string)(inValues[1]));
            return this.BeginLicenseStatus(licenseKey, version, callback, asyncState);
        }
        
        private object[] OnEndLicenseStatus(System.IAsyncResult result) {
            string retVal = this.EndLicenseStatus(result);
            return new object[] {
                    retVal};
        }
        
        private void OnLicenseStatusCompleted(object state) {
            if ((this.LicenseStatusCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.LicenseStatusCompleted(this, new LicenseStatusCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void LicenseStatusAsync(string licenseKey, string version) {
            if ((this.onBeginLicenseStatusDelegate == null)) {
                this.onBeginLicenseStatusDelegate = new BeginOperationDelegate(this.OnBeginLicenseStatus);
            }
            if ((this.onEndLicenseStatusDelegate == null)) {
                this.onEndLicenseStatusDelegate = new EndOperationDelegate(this.OnEndLicenseStatus);
            }
            if ((this.onLicenseStatusCompletedDelegate == null)) {
                this.onLicenseStatusCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnLicenseStatusCompleted);
            }
            base.InvokeAsync(this.onBeginLicenseStatusDelegate, new object[] {
                        licenseKey,
                        version}, this.onEndLicenseStatusDelegate, this.onLicenseStatusCompletedDelegate, null);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginRequestReset(string licenseKey, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginRequestReset(licenseKey, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndRequestReset(System.IAsyncResult result) {
            base.Channel.EndRequestReset(result);
        }
        
        private System.IAsyncResult OnBeginRequestReset(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string licenseKey = ((string)(inValues[0]));
            return this.BeginRequestReset(licenseKey, callback, asyncState);
        }
        
        private object[] OnEndRequestReset(System.IAsyncResult result) {
            this.EndRequestReset(result);
            return null;
        }
        
        private void OnRequestResetCompleted(object state) {
            if ((this.RequestResetCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.RequestResetCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void RequestResetAsync(string licenseKey) {
            if ((this.onBeginRequestResetDelegate == null)) {
                this.onBeginRequestResetDelegate = new BeginOperationDelegate(this.OnBeginRequestReset);
            }
            if ((this.onEndRequestResetDelegate == null)) {
                this.onEndRequestResetDelegate = new EndOperationDelegate(this.OnEndRequestReset);
            }
            if ((this.onRequestResetCompletedDelegate == null)) {
                this.onRequestResetCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnRequestResetCompleted);
            }
            base.InvokeAsync(this.onBeginRequestResetDelegate, new object[] {
                        licenseKey}, this.onEndRequestResetDelegate, this.onRequestResetCompletedDelegate, null);
        }
    }
}
