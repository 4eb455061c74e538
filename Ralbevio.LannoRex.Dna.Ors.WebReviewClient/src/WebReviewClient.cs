/*
 * Messages between the review client and the hosting desktop program, passed as Base64
 * DataContract XML through the page's doWork and workComplete script functions: DoWorkArgs is a
 * request (operation Name, review and the operation's values), WorkCompleteArgs its reply (Name
 * with Completed added, the request's ID, and the results or the error). The desktop program reads
 * and writes the same contracts in this namespace, so member names must stay the same on both
 * sides.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Ors.Services.Review;

namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient
{
    [DataContract]
    public class DoWorkArgs
    {
        /// <summary>
        /// The operation to run, such as GetComments.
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
    public class WorkCompleteArgs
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
