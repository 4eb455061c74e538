/*
 * Wraps the review service's comment record so it can be written to and read from the product's
 * own serialization format. Values are copied field by field in three places: in from a service
 * record, back out with ToCommentInfo, and through named entries in Save and Load. Save and Load
 * must use the same keys and value types.
 */
using System;
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.Ors {
    internal class CommentInfoEx: Services.Review.CommentInfo, IDnaSerializable {
        public CommentInfoEx() {
        }

        /// <summary>
        /// Copies only the five data members; the source's ExtensionData and PropertyChanged
        /// handlers are not carried over.
        /// </summary>
        public CommentInfoEx(Services.Review.CommentInfo comment) {
            Comment = comment.Comment;
            ClientToken = comment.ClientToken;
            ParentID = comment.ParentID;
            ServerID = comment.ServerID;
            PostServerUtcTime = comment.PostServerUtcTime;
        }

        public Services.Review.CommentInfo ToCommentInfo() {
            return new Services.Review.CommentInfo() {
                Comment = Comment,
                ClientToken = ClientToken,
                ParentID = ParentID,
                ServerID = ServerID,
                PostServerUtcTime = PostServerUtcTime
            };
        }

        void IDnaSerializable.Save(IDnaSerializationContext context) {
            context.WriteData("ClientToken", ClientToken);
            context.WriteData("Comment", Comment);
            context.WriteData("ParentId", ParentID);
            context.WriteData("ServerId", ServerID);
            // The time is stored as a DateTimeOffset. Load takes back its DateTime part, which
            // keeps the clock time but returns Kind as Unspecified.
            context.WriteData("PostServerUtcTime", (DateTimeOffset)PostServerUtcTime);
        }

        void IDnaSerializable.Load(IDnaDeserializationContext context) {
            ClientToken = context.ReadGuid("ClientToken");
            Comment = context.ReadString("Comment");
            ParentID = context.ReadGuid("ParentId");
            ServerID = context.ReadInt64("ServerId");
            PostServerUtcTime = context.ReadDateTimeOffset("PostServerUtcTime").DateTime;
        }
    }
}
