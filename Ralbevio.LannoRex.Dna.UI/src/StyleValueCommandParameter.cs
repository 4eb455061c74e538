/*
 * Gives the Actipro ribbon's generic ValueCommandParameter a non-generic form for DocumentStyle,
 * adding no members.
 */
using System.Windows;
using ActiproSoftware.Windows.Controls.Ribbon.Input;

namespace Ralbevio.LannoRex.Dna.UI
{
    internal class StyleValueCommandParameter : ValueCommandParameter<DocumentStyle>
    {
    }
}
