/*
 * Derives from SimpleExtension over ZoomMode and passes the constructor's value to its base; it
 * adds no members of its own.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Markup;

namespace Ralbevio.LannoRex.Dna.UI.MarkupExtensions
{
    public class ZoomModeExtension : SimpleExtension<ZoomMode>
    {
        public ZoomModeExtension(ZoomMode value): base(value)
        {
        }
    }
}
