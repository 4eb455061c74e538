/*
 * One shape of the shared shape list: its palette category (set as the gallery category, so the
 * shape gallery groups it), its name, the Shape it draws and how its palette size relates to the
 * base palette cell. The multipliers default to 1.
 */
using System.Windows;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using Ralbevio.LannoRex.Dna.Diagram;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	internal class ShapePaletteItemInfo : DependencyObject
	{
		public ShapePaletteItemInfo(string category, string name, Shape shape)
		{
			PopupGallery.SetCategory(this, category);
			Name = name;
			Shape = shape;
			WidthMultiplier = 1.0;
			HeightMultiplier = 1.0;
		}

		public string Name { get; private set; }

		public Shape Shape { get; private set; }

		public double WidthMultiplier { get; set; }

		public double HeightMultiplier { get; set; }

		public override string ToString()
		{
			return Name ?? string.Empty;
		}
	}
}
