namespace Ralbevio.LannoRex.Dna.UI.MarkupExtensions
{
    /// <summary>
    /// A convenient way of declaring column filter styles.
    /// </summary>
    public class ColumnFilterStyleExtension : SimpleExtension<ColumnFilterStyle>
    {
        /// <summary>Initializes a new instance of the <see cref="ColumnFilterStyleExtension"/> class.</summary>
        /// <param name="value">The value of the item.</param>
        public ColumnFilterStyleExtension(ColumnFilterStyle value)
            : base(value)
        {
        }
    }
}
