using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// Defines an alternate indexing key for a resource stored in a resource dictionary.
    /// </summary>
    public class ResourceKey
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceKey"/> class.
        /// </summary>
        public ResourceKey()
        {
        }
    }
}
