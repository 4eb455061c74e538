/*
 * Command parameter type that carries an NamedTypeface (font family) value for ribbon value commands.
 */
using ActiproSoftware.Windows.Controls.Ribbon.Input;

namespace Ralbevio.LannoRex.Dna.UI
{
    internal class TypefaceValueCommandParameter : ValueCommandParameter<NamedTypeface>
    {
    }
}
