/*
 * Flags for the editing contexts of a diagram window that show contextual ribbon tabs; the
 * window's SpecialContexts starts at None.
 */
using System;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	[Flags]
	public enum DiagramSpecialContexts
	{
		None = 0
	}
}
