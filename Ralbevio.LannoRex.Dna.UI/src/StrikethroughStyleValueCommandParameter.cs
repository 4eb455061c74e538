/*
 * Command parameter type that carries an optional StrikeoutType value for ribbon value commands.
 */
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using DevExpress.XtraRichEdit.API.Native;

namespace Ralbevio.LannoRex.Dna.UI
{
    internal class StrikethroughStyleValueCommandParameter : ValueCommandParameter<StrikeoutType?>
    {
    }
}
