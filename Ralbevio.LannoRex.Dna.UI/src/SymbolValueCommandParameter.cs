/*
 * Command parameter type that carries an SymbolInfo (character and typeface) value for ribbon value commands.
 */
using ActiproSoftware.Windows.Controls.Ribbon.Input;

namespace Ralbevio.LannoRex.Dna.UI
{
    internal class SymbolValueCommandParameter : ValueCommandParameter<SymbolInfo>
    {
    }
}
