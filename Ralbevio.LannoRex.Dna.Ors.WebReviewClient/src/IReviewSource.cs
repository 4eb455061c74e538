using Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Ors.Services.Review;

/*
 * The review service as the review model and comment collection see it: each request returns at
 * once and its result comes through the matching Completed event. WebReviewSvc sends the requests
 * to the web review service; DnaReviewSvc passes them through the hosting desktop program.
 */
namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    public interface IReviewSource
    {
        void GetReviewAsync(long reviewId);

        event EventHandler<GetReviewCompletedEventArgs> GetReviewCompleted;

        void GetCommentsAsync(long reviewId, long startingCommentId);

        event EventHandler<GetCommentsCompletedEventArgs> GetCommentsCompleted;

        void GetReviewersAsync(long reviewId);

        event EventHandler<GetReviewersCompletedEventArgs> GetReviewersCompleted;

        void GetReviewersStatusAsync(long reviewId);

        event EventHandler<GetReviewersStatusCompletedEventArgs> GetReviewersStatusCompleted;

        void AddCommentsAsync(List<CommentInfo> comments, long reviewId);

        event EventHandler<AsyncCompletedEventArgs> AddCommentsCompleted;

        void DeleteCommentsAsync(List<CommentInfo> comments, long reviewId);

        event EventHandler<AsyncCompletedEventArgs> DeleteCommentsCompleted;

        void ReportErrorAsync(string errorText);

        event EventHandler<AsyncCompletedEventArgs> ReportErrorCompleted;

        void ClearOnlineStatusAsync(long reviewId, bool isComplete);

        event EventHandler<AsyncCompletedEventArgs> ClearOnlineStatusCompleted;
    }

    /// <summary>
    /// Where a review's data comes from: DNA passes every request through the hosting desktop
    /// program, WebServices calls the web review service directly.
    /// </summary>
    public enum ReviewSources
    {
        DNA,
        WebServices
    }

    /// <summary>
    /// The kind of mark a comment leaves on the document; None is a reply to another comment.
    /// </summary>
    public enum AnnotationType
    {
        None,
        Highlight,
        Strikethrough,
        StickyNote,
        Ink
    }
}
