/*
 * Command parameter type that carries an optional Int32 value (such as a list level) for ribbon value commands.
 */
using ActiproSoftware.Windows.Controls.Ribbon.Input;

namespace Ralbevio.LannoRex.Dna.UI
{
    internal class Int32ValueCommandParameter : ValueCommandParameter<int?>
    {
    }
}
