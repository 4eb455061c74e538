/*
 * The data members of the review service's contracts that the client reads and writes, added to
 * the generated contract classes (whose own members are those of another service and stay unset).
 * Names and types match the service: a comment is stored as an opaque Comment string with its
 * client token, parent token, server id and server time; a reviewer has name, e-mail and online
 * state; a review has its document and details; a reviewer status has e-mail, online and complete
 * flags (IsOnline is declared in the generated class).
 */
namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Ors.Services.Review {
    using System;
    using System.Runtime.Serialization;

    public partial class CommentInfo {

        [DataMember]
        public Guid ClientToken { get; set; }

        [DataMember]
        public string Comment { get; set; }

        [DataMember]
        public Guid ParentID { get; set; }

        [DataMember]
        public DateTime PostServerUtcTime { get; set; }

        [DataMember]
        public long ServerID { get; set; }
    }

    public partial class ReviewerInfo {

        [DataMember]
        public DateTime ActivityStamp { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public bool HasViewed { get; set; }

        [DataMember]
        public bool IsOnline { get; set; }

        [DataMember]
        public bool IsRemoved { get; set; }

        [DataMember]
        public string Name { get; set; }
    }

    public partial class ClientReviewInfo {

        [DataMember]
        public string AuthorName { get; set; }

        [DataMember]
        public DateTime CreateDate { get; set; }

        [DataMember]
        public byte[] Document { get; set; }

        [DataMember]
        public int Duration { get; set; }

        [DataMember]
        public bool PasscodeRequired { get; set; }

        [DataMember]
        public long ReviewID { get; set; }

        [DataMember]
        public int Suffix { get; set; }

        [DataMember]
        public string Title { get; set; }
    }

    public partial class ReviewerStatus {

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public bool IsMarkedComplete { get; set; }
    }
}
