/*
 * A modal dialog that hosts a SnapshotEditor for the name and comment of a new snapshot; OK sets a
 * true result, and Cancel closes through IsCancel.
 */
using System;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Represents a dialog box for creating a new snapshot.
	/// </summary>
	internal partial class NewSnapshotDialog : IDisposable
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="NewSnapshotDialog"/> class.
		/// </summary>
		public NewSnapshotDialog()
		{
			WindowUtility.HideIcon(this);

			InitializeComponent();
		}

		private void btnOK_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// Setting DialogResult on a window shown modally also closes it, so the caller's
			// ShowDialog returns true.
			DialogResult = true;
		}

		///<summary>
		///Releases unmanaged and - optionally - managed resources.
		///</summary>
		public void Dispose()
		{
			// The editor ends spell checking on its text boxes here, so disposing the dialog must
			// come after the caller has read the editor's text.
			editor.Dispose();
		}
	}
}
