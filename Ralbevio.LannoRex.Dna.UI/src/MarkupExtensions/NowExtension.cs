using System;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI.MarkupExtensions
{
    /// <summary>
    /// A simple <see cref="DependencyProperty"/> value provider for <see cref="NowExtension"/>.
    /// </summary>
    public class NowExtension : SimpleExtension<DateTimeOffset>
    {
        /// <summary>
        /// Creates a new instance of the <see cref="NowExtension"/> class.
        /// </summary>
        public NowExtension()
            : base(DateTimeOffset.Now)
        {
        }
    }
}
