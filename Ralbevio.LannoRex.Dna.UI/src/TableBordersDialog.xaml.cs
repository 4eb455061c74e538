/*
 * Modal window that wraps a TableBordersEditor and forwards its properties to that editor. When OK
 * is pressed with a border style beyond None, the chosen style, size and color are stored as the
 * quick table settings. The window then closes with a true result.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Presents a modal dialog for viewing and updating the formatting state of the editor.
	/// </summary>
	internal partial class TableBordersDialog : Window
	{
		#region Construction
		/// <summary>
		/// Creates a new instance of the <see cref="TableBordersDialog "/> class. Used only for XAML support.
		/// </summary>
		public TableBordersDialog()
		{
		    WindowUtility.HideIcon(this);
		    InitializeComponent();
		}
		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets the current table style.
		/// </summary>
		public TableStyleInfo CurrentStyle
		{
		    // The style passes straight through to the editor declared in XAML. This window holds
		    // no copy of its own.
		    get { return editor.CurrentStyle; }
		    set { editor.CurrentStyle = value; }
		}

		/// <summary>
		/// Gets a value indicating whether to apply table borders.
		/// </summary>
		public bool ApplyBordersToTable { get { return editor.ApplyBordersToTable; } }


		/// <summary>
		/// Gets a value indicating whether to apply table background.
		/// </summary>
		public bool ApplyBackgroundToTable { get { return editor.ApplyBackgroundToTable; } }
		#endregion

		#region Event Handlers

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			// The > comparison depends on the ordering of TableBorderLineStyle values. Only styles
			// ordered above None update the quick settings, and the editor's result is returned
			// either way.
			if (editor.CurrentBorderStyle > DevExpress.XtraRichEdit.API.Native.TableBorderLineStyle.None)
			    DocumentEditor.UpdateQuickTableSettings(editor.CurrentBorderStyle, editor.CurrentBorderSize, editor.CurrentBorderColor);
			// Setting DialogResult closes the window, and ShowDialog returns true.
			DialogResult = true;
		}

		#endregion
	}
}
