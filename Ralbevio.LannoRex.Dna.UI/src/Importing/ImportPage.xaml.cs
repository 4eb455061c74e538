/*
 * Code-behind for a wizard page whose checkbox records the import choice in SharedData["Import"];
 * the box is set to checked each time the page is shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI.Importing
{
	/// <summary>
	/// Interaction logic for ImportPage.xaml
	/// </summary>
	partial class ImportPage : WizardPage
	{
		public ImportPage()
		{
			InitializeComponent();
			CanFinish = true;
		}

		protected override void OnShowing(EventArgs e)
		{
			base.OnShowing(e);

			// Stored here as well, because a box still checked from the last showing raises no
			// Checked event.
			SharedData["Import"] = true;
			chkImport.IsChecked = true;
		}

		private void chkImport_CheckedChanged(object sender, RoutedEventArgs e)
		{
			// A null check state is stored as false.
			SharedData["Import"] = chkImport.IsChecked ?? false;
		}
	}
}
