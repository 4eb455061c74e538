/*
 * Data contracts for messages to and from the review page: DoWorkArgs holds an incoming request
 * and WorkCompleteArgs a reply. ID goes from request to reply unchanged, so the page can match
 * them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Runtime.Serialization;
using Ralbevio.LannoRex.Dna.Ors.Services.Review;

namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient
{
    [DataContract]
    class DoWorkArgs
    {
        /// <summary>
        /// The operation to run, such as GetComments; any name the bridge does not know is ignored.
        /// </summary>
        [DataMember]
        public String Name;
        [DataMember]
        public Guid ID;
        [DataMember]
        public long ReviewID;
        [DataMember]
        public List<CommentInfo> Comments;
        [DataMember]
        public bool IsComplete;
        [DataMember]
        public long ExtraLong;
        [DataMember]
        public String ExtraString;
    }

    [DataContract]
    class WorkCompleteArgs
    {
        /// <summary>
        /// The request's Name with Completed added, for example GetReviewersCompleted.
        /// </summary>
        [DataMember]
        public String Name;
        [DataMember]
        public Guid ID;
        [DataMember]
        public Exception Error;
        [DataMember]
        public Object[] Results;
        [DataMember]
        public bool Cancelled;
    }
}
