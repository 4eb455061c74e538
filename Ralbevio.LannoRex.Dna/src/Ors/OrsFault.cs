/*
 * The fault detail the online review service sends with a declared fault. One type in the Ors
 * namespace serves every service contract (Publish, Review), so FaultException<OrsFault> means the
 * same type wherever it is caught.
 */
namespace Ralbevio.LannoRex.Dna.Ors {
    using System.Runtime.Serialization;


    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="OrsFault", Namespace="http://schemas.datacontract.org/2004/07/Ralbevio.LannoRex.Dna.Ors.Web.Services")]
    [System.SerializableAttribute()]
    internal class OrsFault : object, System.Runtime.Serialization.IExtensibleDataObject {

        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
    }
}
