/*
 * A fixed-size modal Tabs window hosting ParagraphStyleTabsEditor, whose CurrentStyle it passes
 * straight through. OK sets DialogResult true, which closes the window, and Cancel closes it
 * through IsCancel.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI {
	/// <summary>
	/// Interaction logic for ParagraphStyleTabsDialog.xaml
	/// </summary>
	public partial class ParagraphStyleTabsDialog : Window {
		public ParagraphStyleTabsDialog() {
			WindowUtility.HideIcon(this);
			InitializeComponent();
		}
		public ParagraphStyleInfo CurrentStyle {
			get { return editor.CurrentStyle; }
			set { editor.CurrentStyle = value; }
		}
		protected override void OnClosed(EventArgs e) {
			base.OnClosed(e);
		}

		private void btnOK_Click(object sender, RoutedEventArgs e) {
			this.DialogResult = true;
		}
	}
}
