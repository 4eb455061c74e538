/*
 * Creator of the main requirements grid: without a category id the pane lists every requirement
 * of the project (the tree's Requirements node, and the pane MainWindow opens with each project);
 * with one it lists the requirements of that category. Two creators match when they name the
 * same category.
 */
namespace Ralbevio.LannoRex.Dna.UI {
	internal class CategoryGridPaneCreator : GridPaneCreator {
		private long? mCategoryId;

		public CategoryGridPaneCreator() {
		}

		public CategoryGridPaneCreator(GridSetup setup, long? categoryId)
			: base(setup) {
			mCategoryId = categoryId;
		}

		public long? CategoryId {
			get { return mCategoryId; }
			set { mCategoryId = value; }
		}

		protected override void InitializeNewPaneCore(ApplicationContext context, ContentPane pane) {
			FlatGridPane gridPane = (FlatGridPane)pane;
			Category category;
			if (mCategoryId.HasValue && context.Project.Categories.TryGetById(mCategoryId.Value, out category)) {
				gridPane.RequirementProvider = new CategoryRequirementProvider(context, category);
			}
			else {
				gridPane.RequirementProvider = new AllRequirementsProvider(context);
			}
			base.InitializeNewPaneCore(context, pane);
		}

		protected override bool MatchesCore(ContentPaneCreator other) {
			return mCategoryId == ((CategoryGridPaneCreator)other).mCategoryId;
		}

		/// <summary>
		/// A category that has been deleted leaves its pane with nothing to show.
		/// </summary>
		protected override bool IsValidCore(ApplicationContext context) {
			Category category;
			return base.IsValidCore(context) && (!mCategoryId.HasValue || context.Project.Categories.TryGetById(mCategoryId.Value, out category));
		}
	}
}
