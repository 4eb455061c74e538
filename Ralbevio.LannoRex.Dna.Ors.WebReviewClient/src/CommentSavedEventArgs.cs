namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient
{
    using System;

    public class CommentSavedEventArgs : EventArgs
    {
        private Comment mComment;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommentSavedEventArgs"/> class.
        /// </summary>
        /// <param name="savedComment">The saved comment.</param>
        public CommentSavedEventArgs(Comment savedComment)
        {           
            this.mComment = savedComment;
        }

        /// <summary>
        /// Gets or sets the saved comment.
        /// </summary>
        /// <value>The saved comment.</value>
        public Comment SavedComment
        {
            get { return this.mComment; }
            set { this.mComment = value; }
        }
    }
}
