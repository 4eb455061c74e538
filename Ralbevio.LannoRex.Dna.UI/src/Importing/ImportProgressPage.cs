/*
 * Progress page for reading import data, titled from resources, which moves on to the mapping page
 * once the operation succeeds.
 */
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI.Importing
{
	class ImportProgressPage : ProgressPage
	{
		public ImportProgressPage()
		{
			this.MainText = Properties.Resources.Import_ReadProgressPageHeader;
			this.Description = Properties.Resources.Import_ReadProgressPageDescription;
		}

		protected override void OnMovingToNextPage(GetPageEventArgs e)
		{
			base.OnMovingToNextPage(e);

			e.Page = this.GetPage<MappingPage>();
		}
	}
}
