/*
 * Comment models one review comment or reply for data binding, raising PropertyChanged from its
 * setters. A reply links to its parent Comment, and ParentCommentToken and PageNumber then come
 * from that parent instead of from its own fields. The annotation tied to a comment is matched by
 * the comment's client token. GetSerializedAnnotation rebuilds the annotation from the stored
 * annotation data, adds the token to Authors and recolors it for the reviewer, and GetAnnotation
 * finds it in the review's store by that token. GetServerCommentInfo packs the comment for the
 * server, and CompareTo together with ListExtension.BubbleSort orders comments by post date.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.Serialization;
using FirstFloor.Documents;
using FirstFloor.Documents.Annotations;
using Ralbevio.LannoRex.Dna.Ors.WebReviewClient.CustomAnnotations;
using Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Ors.Services;
using Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Ors.Services.Review;

namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient
{
    public class Comment : INotifyPropertyChanged, IComparable
    {
        /// <summary>
        /// Created fresh in the constructor, this token ties the comment to its annotation's
        /// Authors entry and to its replies' ParentCommentToken.
        /// </summary>
        Guid mClientToken;
        /// <summary>
        /// ParentCommentToken reads this only when no Parent object is set; Guid.Empty means no
        /// parent token is known.
        /// </summary>
        Guid mParentID = Guid.Empty;
        /// <summary>
        /// Stays zero until a server id is assigned; IsSaving is derived from it.
        /// </summary>
        long mServerId;
        ReviewModel mReview;
        Reviewer mReviewer;
        string mCommentText;
        DateTimeOffset mPostdate;
        ObservableCollection<Comment> mSubComments;
        string mAnnotationData;
        string mAnnotationName;
        int mPageNumber;
        Comment mParent;
        bool mIsMergedAfterLoad;
        bool mIsFirstOnPage;

        public Comment(Comment parent, ReviewModel review) : this(review)
        {
            mParent = parent;
        }

        /// <summary>
        /// Each instance gets a new token and the current time as its post date. The annotation
        /// name starts as Note, and the sub-comment list is created empty, so SubComments is never
        /// null.
        /// </summary>
        public Comment(ReviewModel review)
        {
            mClientToken = Guid.NewGuid();
            mSubComments = new ObservableCollection<Comment>();
            mPostdate = DateTimeOffset.Now;
            mReview = review;
            mAnnotationName = "Note";
        }

        public Guid ClientToken
        {
            set
            {
                mClientToken = value;
                this.OnPropertyChanged("ClientToken");
            }
            get
            {
                return mClientToken;
            }
        }
        public long ServerId
        {
            set
            {
                mServerId = value;
                this.OnPropertyChanged("ServerId");
                // IsSaving is computed from mServerId, so bindings to it are told to refresh here
                // too.
                this.OnPropertyChanged("IsSaving");
            }
            get
            {
                return mServerId;
            }
        }
        public Guid ParentCommentToken
        {
            internal set
            {
                mParentID = value;
            }
            get
            {
                // A linked parent's live token takes precedence; otherwise this returns the
                // internally set token, or Guid.Empty for a top-level comment.
                return mParent != null ? mParent.ClientToken : mParentID;
            }
        }
        public Comment Parent
        {
            internal set
            {
                mParent = value;
            }
            get
            {
                return mParent;
            }
        }
        public bool IsSaving
        {
            get
            {
                return mServerId == 0;
            }
        }
        public string Text
        {
            set
            {
                mCommentText = value;
                this.OnPropertyChanged("Text");
            }
            get
            {
                return mCommentText;
            }
        }
        public Reviewer Reviewer
        {
            internal set
            {
                mReviewer = value;
                this.OnPropertyChanged("Reviewer");
            }
            get
            {
                return mReviewer;
            }
        }
        public DateTimeOffset Postdate
        {
            internal set
            {
                mPostdate = value;
                this.OnPropertyChanged("Postdate");
            }
            get
            {
                // The offset is stored as given and converted to the local zone on every read.
                // DateTimeOffset comparisons use the UTC instant, so the conversion does not
                // change CompareTo's ordering.
                return TimeZoneInfo.ConvertTime(mPostdate, TimeZoneInfo.Local);
            }
        }
        public string AnnotationData
        {
            set
            {
                mAnnotationData = value;
                this.OnPropertyChanged("AnnotationData");
            }
            get
            {
                return mAnnotationData;
            }
        }
        public int PageNumber
        {
            set
            {
                mPageNumber = value;
                this.OnPropertyChanged("PageNumber");
            }
            get
            {
                // Replies ignore their own stored page and follow the parent chain up to the
                // top-level comment, so setting PageNumber on a reply does not change what it
                // reports.
                return this.Parent != null ? this.Parent.PageNumber : mPageNumber;
            }
        }
        public string AnnotationName
        {
            set
            {
                mAnnotationName = value;
                this.OnPropertyChanged("AnnotationName");
            }
            get
            {
                return mAnnotationName;
            }
        }
        public bool IsFirstOnPage
        {
            internal set
            {
                mIsFirstOnPage = value;
                this.OnPropertyChanged("IsFirstOnPage");
            }
            get
            {
                return mIsFirstOnPage;
            }
        }
        public bool ReviewerIsAuthor
        {
            get
            {
                // String == is ordinal and case-sensitive, while Reviewer.Email is stored
                // lower-cased, so CurrentReviewer matches only when it is lower-case too. The
                // result is false when either the review or the reviewer is missing.
                return mReview != null && this.Reviewer != null && mReview.CurrentReviewer == this.Reviewer.Email;
            }
        }
        public bool IsMergedAfterLoad
        {
            set
            {
                mIsMergedAfterLoad = value;
                OnPropertyChanged("IsMergedAfterLoad");
            }
            get
            {
                return mIsMergedAfterLoad;
            }
        }
        public void ClearIsMergedAferLoadAdornment()
        {
            IsMergedAfterLoad = false;

            // Only direct sub-comments are cleared; replies nested deeper keep their flag.
            foreach(var c in SubComments)
            {
                c.IsMergedAfterLoad = false;
            }
        }

        public ObservableCollection<Comment> SubComments
        {
            get
            {
                return mSubComments;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public Annotation GetAnnotation()
        {
            if (mReview != null) {
                // Linear scan of the review's annotation store. It returns the first annotation
                // whose first author equals this comment's token, and null when none matches or
                // there is no review.
                foreach (var c in mReview.Comments.AnnotationStore)
                {
                    if (c.Authors[0] == this.ClientToken.ToString())
                    {
                        var x = c.AnnotationType;
                        return c;
                    }
                }
            }

            return null;
        }

        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public Annotation GetSerializedAnnotation()
        {
            var a = AnnotationHelper.GetAnnotation(mAnnotationData);
            if (a != null)
            {
                // GetAnnotation later compares this token with Authors[0].
                a.Authors.Add(this.ClientToken.ToString());

                // if the annotation is a highlight, update the color based on the reviewer's color
                var h = a as HighlightEx;
                if (h != null && this.Reviewer != null)
                    h.Background = this.Reviewer.Color;

                // Strikethrough and ink annotations get the same reviewer color; without a
                // reviewer, the annotation keeps whatever colors AnnotationHelper gave it.
                var s = a as Strikethrough;
                if (s != null && this.Reviewer != null)
                    s.LineColor = this.Reviewer.Color;

                var ink = a as Ink;
                if(ink != null && this.Reviewer != null)
                {
                    foreach(var stroke in ink.Strokes)
                    {
                        stroke.DrawingAttributes.Color = this.Reviewer.Color;
                    }
                }
            }
            // Null when AnnotationHelper produced no annotation from the stored data.
            return a;
        }

        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public CommentInfo GetServerCommentInfo()
        {
            var c = new CommentInfo();
            c.ClientToken = this.ClientToken;
            // ParentID is filled only from a linked Parent object; top-level comments leave it at
            // its default.
            if (this.Parent != null)
                c.ParentID = this.Parent.ClientToken;
            c.ServerID = this.ServerId;

            var ic = new InnerComment();
            ic.Email = this.Reviewer.Email;
            ic.Comment = this.Text;
            // Postdate is the local-time value, and PageNumber goes through the property, so a
            // reply carries its parent's page.
            ic.Postdate = this.Postdate;
            ic.AnnotationData = mAnnotationData;
            ic.PageNumber = this.PageNumber;

            using (var ms = new MemoryStream())
            {
                var ser = new DataContractSerializer(typeof(InnerComment));
                ser.WriteObject(ms, ic);
                // WriteObject leaves the stream positioned at its end; without rewinding,
                // ReadToEnd would return an empty string.
                ms.Seek(0, SeekOrigin.Begin);
                // Disposing the reader also disposes the memory stream, which the outer using then
                // disposes again; that second dispose is what the CA2202 suppression covers.
                using (var sr = new StreamReader(ms))
                {
                    // The comment text sent to the server is the InnerComment serialized as
                    // DataContract XML.
                    c.Comment = sr.ReadToEnd();
                }
            }

            return c;
        }

        #region INotify

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region IComparable Members

        public int CompareTo(object obj)
        {
            Comment c = obj as Comment;
            // A null argument, or any argument that is not a Comment, throws instead of being
            // compared.
            if (c == null)
                throw new ArgumentException("Object is not a comment");

            // Earlier post dates sort first.
            return this.Postdate.CompareTo(c.Postdate);
        }

        #endregion
    }

    public static class ListExtension
    {
        /// <summary>
        /// Sorts the list in place in ascending CompareTo order, so every element must implement
        /// IComparable or the cast throws. Each outer pass i moves the largest of the first i+1
        /// items to index i, and equal items are never swapped. Example with 3,1,2: pass i=2 turns
        /// it into 1,3,2 and then 1,2,3, and pass i=1 finds 1 and 2 already in order. An empty list
        /// skips the loops, since i starts at -1.
        /// </summary>
        public static void BubbleSort(this IList o)
        {
            for (int i = o.Count - 1; i >= 0; i--)
            {
                for (int j = 1; j <= i; j++)
                {
                    object o1 = o[j - 1];
                    object o2 = o[j];
                    if (((IComparable)o1).CompareTo(o2) > 0)
                    {
                        // Removing o1 shifts o2 down to j-1, so reinserting o1 at j swaps the pair
                        // through Remove and Insert rather than through the indexer.
                        o.Remove(o1);
                        o.Insert(j, o1);
                    }
                }
            }
        }
    }
}
