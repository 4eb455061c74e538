/*
 * One entry of the diagram palette: the prototype item or line it adds, the name shown and
 * searched, and the size the palette draws it at.
 */
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	internal class PaletteItem
	{
		/// <summary>
		/// A width or height left null is taken from the prototype item, or for a line from the
		/// base palette cell.
		/// </summary>
		public PaletteItem(object item, string name, double? width = null, double? height = null)
		{
			Item = item;
			Name = name;
			Ralbevio.LannoRex.Dna.Diagram.DiagramItem diagramItem = item as Ralbevio.LannoRex.Dna.Diagram.DiagramItem;
			Width = width ?? (diagramItem != null ? diagramItem.Width : DiagramWindow.PaletteItemWidth);
			Height = height ?? (diagramItem != null ? diagramItem.Height : DiagramWindow.PaletteItemHeight);
		}

		/// <summary>
		/// The prototype: a DiagramItem or a DiagramLine owned by the palette's DiagramInfo.
		/// </summary>
		public object Item { get; private set; }

		public string Name { get; private set; }

		public double Width { get; private set; }

		public double Height { get; private set; }

		public override string ToString()
		{
			return Name ?? string.Empty;
		}
	}
}
