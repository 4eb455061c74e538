using System;
using ActiproSoftware.Windows.Controls.Ribbon.Input;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	/// <summary>
	/// Represents a command parameter that contains a nullable Double value.
	/// </summary>
	internal class NullableDoubleValueCommandParameter : ValueCommandParameter<double?>
	{

	}
}
