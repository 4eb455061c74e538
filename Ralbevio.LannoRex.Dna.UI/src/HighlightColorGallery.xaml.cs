/*
 * Colour gallery subclass whose code only loads its XAML markup, adding no behaviour.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI {
	/// <summary>
	/// Interaction logic for HighlightColorGallery.xaml
	/// </summary>
	internal partial class HighlightColorGallery : ColorGallery {
		public HighlightColorGallery() {
			InitializeComponent();
		}
	}
}
