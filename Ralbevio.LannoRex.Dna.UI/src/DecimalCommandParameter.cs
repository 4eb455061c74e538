using ActiproSoftware.Windows.Controls.Ribbon.Input;

namespace Ralbevio.LannoRex.Dna.UI {
	/// <summary>
	/// Provides a <see cref="decimal"/> command parameter.
	/// </summary>
	internal class DecimalCommandParameter : ValueCommandParameter<decimal> {
	}
}
