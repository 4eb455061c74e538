/*
 * Gives its base list type the ordering for requirements, which is ascending by Id through Id's
 * own CompareTo.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Ralbevio.LannoRex.Dna.UI
{
	class SortedRequirementCollection : SortedWrapperList< Requirement>
	{
		public SortedRequirementCollection( IList< Requirement> innerList) : base(innerList)
		{
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
		protected override int CompareItems(Requirement a, Requirement b)
		{
			// Neither argument is checked for null, so a null item throws here.
			return a.Id.CompareTo(b.Id);
		}
	}
}
