/*
 * Configures a grid pane that lists the results of a project-wide search for one text. A new pane,
 * or an existing one this creator matches, gets a fresh GlobalSearchRequirementProvider for the
 * context's project and mSearchText before base setup runs. Two creators match only when their
 * search texts are equal, and a matched pane is re-initialized exactly like a new one.
 */
using System.Diagnostics.CodeAnalysis;

namespace Ralbevio.LannoRex.Dna.UI
{
	internal class SearchPaneCreator : GridPaneCreator
	{
		private string mSearchText;

		public SearchPaneCreator()
		{
		}

		public SearchPaneCreator(GridSetup setup, string searchText)
			: base(setup)
		{
			mSearchText = searchText;
		}

		public string SearchText
		{
			get
			{
				return mSearchText;
			}
			set
			{
				mSearchText = value;
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		protected override void InitializeNewPaneCore(ApplicationContext context, ContentPane pane)
		{
			FlatGridPane gridPane = (FlatGridPane)pane;
			gridPane.RequirementProvider = new GlobalSearchRequirementProvider(context.Project, mSearchText);
			base.InitializeNewPaneCore(context, pane);
		}

		protected override void InitializeMatchingPaneCore(ApplicationContext context, ContentPane pane)
		{
			this.InitializeNewPaneCore(context, pane);
		}

		protected override bool MatchesCore(ContentPaneCreator other)
		{
			return mSearchText == ((SearchPaneCreator)other).mSearchText;
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		protected override bool IsValidCore(ApplicationContext context)
		{
			// Valid only while a project is open.
			return context.Project != null;
		}
	}
}
