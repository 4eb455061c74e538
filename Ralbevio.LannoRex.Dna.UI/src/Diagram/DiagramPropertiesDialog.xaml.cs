/*
 * Edits a DiagramInfo's grid, snapping, background colour and auto-styling settings. The
 * constructor copies the current values into the controls. OK writes them back and closes the
 * dialog with a true result, while Cancel leaves the info untouched. The two snap check boxes
 * behave like exclusive options through their Checked handlers, and leaving both unchecked means
 * no snapping.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Ralbevio.LannoRex.Dna.Diagram;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	/// <summary>
	/// Interaction logic for DiagramPropertiesDialog.xaml
	/// </summary>
	internal partial class DiagramPropertiesDialog : Window
	{
		/// <summary>
		/// The object that OK writes the settings into directly.
		/// </summary>
		private Ralbevio.LannoRex.Dna.Diagram.DiagramInfo mInfo;

		/// <summary>
		/// Constructs a new DiagramPropertiesDialog
		/// </summary>
		public DiagramPropertiesDialog(Ralbevio.LannoRex.Dna.Diagram.DiagramInfo info)
		{
			if (info == null) {
				throw new System.ArgumentNullException("info");
			}

			WindowUtility.HideIcon(this);
			InitializeComponent();

			mInfo = info;

			if (info.DiagramType == DiagramType.Flowchart) {
				Title = "Diagram Properties";
			} else {
				Title = "Mockup Properties";
			}

			chkShowGrid.IsChecked = mInfo.ShowGrid;
			txtGridSize.Text = mInfo.GridSize.ToString(CultureInfo.CurrentCulture);
			// Any other snap mode leaves both snap boxes unchecked, which OK saves back as None.
			if (mInfo.SnapMode == DiagramSnapMode.GridLines) {
				rdoSnapToGrid.IsChecked = true;
			} else if (mInfo.SnapMode == DiagramSnapMode.Snaplines) {
				rdoSnaplines.IsChecked = true;
			}
			bdBackgroundColor.Background = new SolidColorBrush(mInfo.BackgroundColor);
			chkEnableAutoStyling.IsChecked = mInfo.EnableAutoStyling;
		}

		private void bdBackgroundColor_Click(object sender, RoutedEventArgs e)
		{
			ColorPickerDialog dialog = new ColorPickerDialog();
			// The picker starts from the colour on the swatch button, so a second pick starts from
			// the first pick even before OK.
			dialog.Color = dialog.InitialColor = ((SolidColorBrush)bdBackgroundColor.Background).Color;
			dialog.Owner = this;
			if (dialog.ShowDialog() == true) {
				bdBackgroundColor.Background = new SolidColorBrush(dialog.Color);
			}
		}

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			mInfo.ShowGrid = chkShowGrid.IsChecked ?? false;
			Int32 gridSize;
			// Text that does not parse leaves GridSize unchanged. A parsed value is clamped to 2
			// through 100, so 1 becomes 2 and 250 becomes 100.
			if (Int32.TryParse(txtGridSize.Text, System.Globalization.NumberStyles.Integer, CultureInfo.CurrentCulture, out gridSize)) {
				mInfo.GridSize = System.Math.Min(100, System.Math.Max(2, gridSize));
			}
			if (rdoSnapToGrid.IsChecked ?? false) {
				mInfo.SnapMode = DiagramSnapMode.GridLines;
			} else if (rdoSnaplines.IsChecked ?? false) {
				mInfo.SnapMode = DiagramSnapMode.Snaplines;
			} else {
				mInfo.SnapMode = DiagramSnapMode.None;
			}
			// The swatch button's brush is the only place the chosen colour is held until OK.
			mInfo.BackgroundColor = ((SolidColorBrush)bdBackgroundColor.Background).Color;
			mInfo.EnableAutoStyling = chkEnableAutoStyling.IsChecked ?? false;

			// Setting DialogResult closes the dialog, and the caller's ShowDialog then returns
			// true.
			DialogResult = true;
		}

		/// <summary>
		/// Clearing the other box makes the pair act like radio buttons, while still letting the
		/// user uncheck both.
		/// </summary>
		private void rdoSnapToGrid_Checked(object sender, RoutedEventArgs e)
		{
			rdoSnaplines.IsChecked = false;
		}

		private void rdoSnaplines_Checked(object sender, RoutedEventArgs e)
		{
			rdoSnapToGrid.IsChecked = false;
		}
	}
}
