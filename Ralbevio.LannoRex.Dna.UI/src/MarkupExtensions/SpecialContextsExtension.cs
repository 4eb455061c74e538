/*
 * Derives from SimpleExtension over SpecialContexts and passes the constructor's value to its
 * base; it adds no members of its own.
 */
using System.Windows;
using System.Windows.Markup;

namespace Ralbevio.LannoRex.Dna.UI.MarkupExtensions
{
    public class SpecialContextsExtension : SimpleExtension<SpecialContexts>
    {
        public SpecialContextsExtension(SpecialContexts value)
            : base(value)
        {
        }
    }
}
