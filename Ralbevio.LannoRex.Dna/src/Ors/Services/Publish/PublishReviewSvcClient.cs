/*
 * Client for the publish endpoint (Services/PublishReviewSvc.svc) and the messages it sends.
 * Publish uploads a review document as a streamed MTOM message: RemotePublishInfo carries the
 * review's settings and invitees as SOAP headers and the file as the streamed body; the reply
 * (PublishResponse) is empty. GetLastPublishedReviewNumber then returns the new review's number
 * (review id * 1000 + suffix).
 */
namespace Ralbevio.LannoRex.Dna.Ors.Services.Publish {
    using System.Runtime.Serialization;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Reviewer", Namespace="http://schemas.datacontract.org/2004/07/Ralbevio.LannoRex.Dna.Ors.Web.Services")]
    internal partial class Reviewer : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string mEmail { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string mName { get; set; }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="RemotePublishInfo", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    internal partial class RemotePublishInfo {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public System.Guid DocId;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public int Duration;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string InviteMsg;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public System.Collections.Generic.List<Reviewer> Invitees;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public long Length;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public bool PasscodeRequired;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string Title;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public System.IO.Stream FileByteStream;
        
        public RemotePublishInfo() {
        }
        
        public RemotePublishInfo(System.Guid DocId, int Duration, string InviteMsg, System.Collections.Generic.List<Reviewer> Invitees, long Length, bool PasscodeRequired, string Title, System.IO.Stream FileByteStream) {
            this.DocId = DocId;
            this.Duration = Duration;
            this.InviteMsg = InviteMsg;
            this.Invitees = Invitees;
            this.Length = Length;
            this.PasscodeRequired = PasscodeRequired;
            this.Title = Title;
            this.FileByteStream = FileByteStream;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    internal partial class PublishResponse {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    internal partial class PublishReviewSvcClient : System.ServiceModel.ClientBase<IPublishReviewSvc>, IPublishReviewSvc {
        
        public PublishReviewSvcClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PublishResponse IPublishReviewSvc.Publish(RemotePublishInfo request) {
            return base.Channel.Publish(request);
        }
        
        public void Publish(System.Guid DocId, int Duration, string InviteMsg, System.Collections.Generic.List<Reviewer> Invitees, long Length, bool PasscodeRequired, string Title, System.IO.Stream FileByteStream) {
            RemotePublishInfo inValue = new RemotePublishInfo(DocId, Duration, InviteMsg, Invitees, Length, PasscodeRequired, Title, FileByteStream);
            ((IPublishReviewSvc)(this)).Publish(inValue);
        }
        
        public long GetLastPublishedReviewNumber() {
            return base.Channel.GetLastPublishedReviewNumber();
        }
    }
}
