/*
 * Base creator of the requirement grid panes (FlatGridPane). It carries the grid setup to apply
 * to a new pane and remembers the pane's selection (SelectedId, SelectedIds), which the pane keeps
 * up to date, so a pane shown again from the same creator selects the same requirements.
 * Subclasses give the pane its RequirementProvider before calling the base setup.
 */
using System;

namespace Ralbevio.LannoRex.Dna.UI {
	internal class GridPaneCreator : ContentPaneCreator {
		private GridSetup mSetup;
		private long? mSelectedId;
		private long[] mSelectedIds;

		public GridPaneCreator() {
		}

		public GridPaneCreator(GridSetup setup) {
			mSetup = setup;
		}

		public long? SelectedId {
			get { return mSelectedId; }
			set { mSelectedId = value; }
		}

		public long[] SelectedIds {
			get { return mSelectedIds; }
			set { mSelectedIds = value; }
		}

		protected override ContentPane CreatePaneCore(ApplicationContext context) {
			return new FlatGridPane();
		}

		/// <summary>
		/// Applies the setup (the default one when none was given) and restores the remembered
		/// selection; ids that no longer exist in the project are skipped.
		/// </summary>
		protected override void InitializeNewPaneCore(ApplicationContext context, ContentPane pane) {
			FlatGridPane gridPane = (FlatGridPane)pane;
			gridPane.ApplyInitialSetup(mSetup ?? GridSetup.CreateNewDefaultSetup());
			restoreSelection(context, gridPane);
		}

		protected override void InitializeMatchingPaneCore(ApplicationContext context, ContentPane pane) {
			restoreSelection(context, (FlatGridPane)pane);
		}

		protected override bool IsValidCore(ApplicationContext context) {
			return context.Project != null;
		}

		/// <summary>
		/// The selection changes as the user works, so it takes no part in matching.
		/// </summary>
		protected override bool MatchesCore(ContentPaneCreator other) {
			return true;
		}

		private void restoreSelection(ApplicationContext context, FlatGridPane gridPane) {
			if (context.Project == null) return;

			Requirement requirement;
			if (mSelectedId.HasValue && context.Project.Requirements.TryGetById(mSelectedId.Value, out requirement)) {
				gridPane.SelectItem(requirement);
			}
			if (mSelectedIds != null) {
				foreach (long id in mSelectedIds) {
					if (id != mSelectedId && context.Project.Requirements.TryGetById(id, out requirement)) {
						gridPane.AddSelectedItem(requirement);
					}
				}
			}
		}
	}
}
