/*
 * The part of a comment the review service stores without reading it: the comment text (rich text
 * as Section XAML), the author's e-mail, the post date, the serialized annotation and the page.
 * Comment.GetServerCommentInfo writes it with DataContractSerializer into CommentInfo.Comment
 * (encrypted when the review has a passcode) and CommentsCollection reads it back.
 */
using System;
using System.Runtime.Serialization;

namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient
{
    [DataContract]
    public class InnerComment
    {
        [DataMember]
        public string Comment { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public DateTimeOffset Postdate { get; set; }

        [DataMember]
        public string AnnotationData { get; set; }

        [DataMember]
        public int PageNumber { get; set; }
    }
}
