/*
 * Window around the ProductActivation control, opened by MainWindow when the program starts on a
 * trial licence that is not activated. The control does the work; the window only brings its
 * panels in line with the stored activation state when it loads, and Close (Esc) ends it.
 */
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI {
	internal partial class ProductActivationDialog : Window {
		public ProductActivationDialog() {
			WindowUtility.HideIcon(this);
			InitializeComponent();
			Loaded += (sender, e) => activation.Reset();
		}
	}
}
