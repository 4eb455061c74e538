/*
 * Holds a marker class with no members and a wizard page that reads the importer and the import
 * flag from the wizard's shared data.
 */
using System.Windows;
using System.Xml.Serialization;

namespace Ralbevio.LannoRex.Dna.UI.Importing
{
	internal class ColumnTypeListSeparator
	{
		public ColumnTypeListSeparator()
		{

		}
	}

	internal class ImportInfoPage : WizardPage
	{
		public Importer Importer
		{
			get
			{
				return (Importer)SharedData["Importer"];
			}
		}
		public bool PerformImport
		{
			get
			{
				// A missing "Import" entry reads as false; a present entry must hold a bool.
				return SharedData.ContainsKey("Import") && (bool)SharedData["Import"];
			}
		}



		public ImportInfoPage()
		{

		}
	}
}
