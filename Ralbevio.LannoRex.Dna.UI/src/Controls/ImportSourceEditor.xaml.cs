/*
 * Empty user control whose only behaviour is loading its XAML, which declares no content.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Ralbevio.LannoRex.Dna.UI.Controls {
	internal partial class ImportSourceEditor : UserControl {

		public ImportSourceEditor() {
			InitializeComponent();
		}
	}
}
