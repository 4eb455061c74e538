using ActiproSoftware.Windows.Controls.Ribbon.Input;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	/// <summary>
	/// Represents a command parameter that contains an <see cref="ShapePaletteItemInfo"/>.
	/// </summary>
	internal class ShapePaletteItemInfoCommandParameter : ValueCommandParameter<ShapePaletteItemInfo>
	{

	}
}
