using ActiproSoftware.Windows.Controls.Ribbon.Input;

namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// Used for command binding parameters containing specification sources.
    /// </summary>
    public class SpecificationSourceValueCommandParameter : ValueCommandParameter<ISpecificationSource>
    {
    }
}
