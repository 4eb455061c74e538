namespace Ralbevio.LannoRex.Dna.Ors.Services.Review {
    using System.Runtime.Serialization;
    using System;


    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="CommentInfo", Namespace="http://schemas.datacontract.org/2004/07/Ralbevio.LannoRex.Dna.Ors.Web.Services")]
    [System.SerializableAttribute()]
    internal class CommentInfo : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid ClientTokenField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CommentField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid ParentIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime PostServerUtcTimeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long ServerIDField;

        [System.ComponentModel.Browsable(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        internal System.Guid ClientToken {
            get {
                return this.ClientTokenField;
            }
            set {
                if ((this.ClientTokenField.Equals(value) != true)) {
                    this.ClientTokenField = value;
                    this.RaisePropertyChanged("ClientToken");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string Comment {
            get {
                return this.CommentField;
            }
            set {
                if ((object.ReferenceEquals(this.CommentField, value) != true)) {
                    this.CommentField = value;
                    this.RaisePropertyChanged("Comment");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal System.Guid ParentID {
            get {
                return this.ParentIDField;
            }
            set {
                if ((this.ParentIDField.Equals(value) != true)) {
                    this.ParentIDField = value;
                    this.RaisePropertyChanged("ParentID");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        internal System.DateTime PostServerUtcTime {
            get {
                return this.PostServerUtcTimeField;
            }
            set {
                if ((this.PostServerUtcTimeField.Equals(value) != true)) {
                    this.PostServerUtcTimeField = value;
                    this.RaisePropertyChanged("PostServerUtcTime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal long ServerID {
            get {
                return this.ServerIDField;
            }
            set {
                if ((this.ServerIDField.Equals(value) != true)) {
                    this.ServerIDField = value;
                    this.RaisePropertyChanged("ServerID");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

namespace Ralbevio.LannoRex.Dna.Ors {
    using System.Runtime.Serialization;
    using System;


    /// <summary> Represents an event delivered via <see cref="ReviewServiceClient.GetReviewXpsCompleted"/>. </summary>
    public class GetReviewXpsEventArgs : System.EventArgs {
        /// <summary> Represents a parameter returned by <see cref="ReviewServiceClient.GetReviewXpsCompleted"/>. </summary>
        public GetReviewXpsEventArgs() {
        }

        private byte[] mXpsDoc;
        /// <summary> The XPS document data. </summary>
        public byte[] XpsDoc {
            get {
                return this.mXpsDoc;
            }
            set {
                this.mXpsDoc = value;
            }
        }
    }
}
