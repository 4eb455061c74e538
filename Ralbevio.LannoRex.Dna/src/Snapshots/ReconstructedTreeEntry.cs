using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Ralbevio.LannoRex.Dna.Documents;
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.Snapshots
{
	/// <summary>
	/// Represents an entry in a <see cref="Project"/>'s tree.
	/// </summary>
	/// <remarks>This is a general class applicable to categories as well as sections.</remarks>
	internal class ReconstructedTreeEntry
	{
		public long Id;
		public ReconstructedTreeEntry Parent;

		public List<ReconstructedTreeEntry> Subitems;

		public ReconstructedTreeEntry(long id, ReconstructedTreeEntry parent)
		{
			Id = id;
			Parent = parent;
		}
	}
}
