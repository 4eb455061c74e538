/*
 * The fault detail the review service sends with a declared fault; Content holds the reason, e.g.
 * "Review is closed.", which makes the client switch the review to read-only.
 */
namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Ors.Services.Review {
    using System.Runtime.Serialization;

    [DataContract(Name="OrsFault", Namespace="http://schemas.datacontract.org/2004/07/Ralbevio.LannoRex.Dna.Ors.Web.Services")]
    public class OrsFault : IExtensibleDataObject {

        [DataMember]
        public string Content { get; set; }

        public ExtensionDataObject ExtensionData { get; set; }
    }
}
