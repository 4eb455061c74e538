/*
 * Dialog that asks for a new table's rows and columns through two up-down controls, plus a check
 * box for keeping those sizes. The properties read and write the controls directly, so callers set
 * them before ShowDialog and read them after it returns true from OK.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Interaction logic for InsertTableDialog.xaml
	/// </summary>

	[SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", Justification="The references to all the controls are often accessed by name instead of through their member names.")]
    internal partial class InsertTableDialog : Window
	{
		#region Constructor
		
		public InsertTableDialog()
		{
            WindowUtility.HideIcon(this);

			InitializeComponent();
		}
		
		#endregion

		#region Event Handlers

		public int Rows
		{
			// The cast truncates any fractional value toward zero.
			get { return (int)udRows.CurrentValue; }
			set { udRows.CurrentValue = (decimal)value; }
		}

		public int Columns
		{
			get { return (int)udColumns.CurrentValue; }
			set { udColumns.CurrentValue = (decimal)value; }
		}

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		public bool SaveDimensions
		{
			// An indeterminate (null) check state reads as false.
			get { return chkSaveDimensions.IsChecked ?? false; }
			set { chkSaveDimensions.IsChecked = value; }
		}

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed (e);

            this.udRows.Dispose();
            this.udColumns.Dispose();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
		}

		private void ud_TextBoxFocused(object sender, EventArgs e)
		{
			Controls.NumericUpDown ud = (Controls.NumericUpDown)sender;
			// Selects all of the text each time either up-down gets focus, so typing replaces the
			// old count.
			ud.SelectAll();
		}
				
		#endregion
	}

}
