/*
 * Wraps a Controls.MeasureUnit value in a markup extension by passing it to the SimpleExtension
 * base constructor.
 */
using System.Windows;
using System.Windows.Markup;

namespace Ralbevio.LannoRex.Dna.UI.MarkupExtensions
{
  public class MeasureUnitExtension : SimpleExtension<Controls.MeasureUnit>
  {
    public MeasureUnitExtension(Controls.MeasureUnit value)
      : base(value)
    {
    }
  }
}
