/*
 * Builds online review panes and identifies them by a review Id. A pane is created empty and then
 * bound to the review with that Id in the context's project. Two creators match when their Ids are
 * equal, and a creator is valid only while the project still contains its Id. The parameterless
 * constructor leaves the Id at 0 until OnlineReviewId is set.
 */
namespace Ralbevio.LannoRex.Dna.UI {
	/// <summary>
	/// Creates an online review pane.
	/// </summary>
	internal class OnlineReviewPaneCreator : ContentPaneCreator {

		long mOnlineReviewId;

		/// <summary>
		/// Creates a new instance of the OnlineReviewPaneCreator class.
		/// </summary>
		public OnlineReviewPaneCreator() {
		}


		/// <summary>
		/// Creates a new instance of the OnlineReviewPaneCreator class with the 
		/// specified OnlineReviewId.
		/// </summary>
		public OnlineReviewPaneCreator(long onlineReviewId) {
			mOnlineReviewId = onlineReviewId;
		}


		/// <summary>
		/// Gets or sets the online review. This can be used to create a pane 
		/// that would display this online review.
		/// </summary>
		public long OnlineReviewId {
			get { return mOnlineReviewId; }
			set { mOnlineReviewId = value; }
		}

		/// <summary>
		/// Instantiates the new pane.
		/// </summary>
		/// <param name="context">Context for the new pane - should not be null.</param>
		/// <returns>An online review pane.</returns>
		protected override ContentPane CreatePaneCore(ApplicationContext context) {
			return new OnlineReviewPane();
		}


		/// <summary>
		/// Associates the new content pane with the specified object.
		/// </summary>
		/// <param name="context">An ApplicationContext object.</param>
		/// <param name="pane">The new pane.</param>
		protected override void InitializeNewPaneCore(ApplicationContext context, ContentPane pane) {
			OnlineReviewPane review = (OnlineReviewPane)pane;
			// Assigning OnlineReview runs the pane's property-changed handler, which attaches its
			// listeners and special context.
			review.OnlineReview = context.Project.OnlineReviews.GetById(mOnlineReviewId);
		}


		/// <summary>
		/// Decides if the two creators produce equivalent content panes.
		/// </summary>
		/// <param name="other">The other creator.</param>
		/// <returns>True if and only if the other 
		/// creator creates an equivalent pane.</returns>
		protected override bool MatchesCore(ContentPaneCreator other) {
			// Casts other to OnlineReviewPaneCreator; equal Ids mean both creators produce the
			// pane for the same review.
			return mOnlineReviewId == ((OnlineReviewPaneCreator)other).mOnlineReviewId;
		}


		/// <summary>
		/// Tests if the specified context is valid for this content pane creator.
		/// </summary>
		/// <param name="context">An ApplicationContext object.</param>
		/// <returns>True if and only if the context is valid for this content pane creator.</returns>
		protected override bool IsValidCore(ApplicationContext context) {
			// A null project makes the creator invalid before the review collection is touched.
			return context.Project != null && context.Project.OnlineReviews.ContainsId(mOnlineReviewId);
		}
	}
}
