using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Ribbon.Input;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	/// <summary>
	/// Represents a command parameter that contains an <see cref="ImageSource"/>.
	/// </summary>
	internal class ImageSourceCommandParameter : ValueCommandParameter<ImageSource>
	{

	}
}
