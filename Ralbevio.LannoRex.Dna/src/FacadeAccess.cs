/*
 * The kinds of outside access a binding facade allows to an item property: set directly (the
 * direct facade of an item that is not yet in the project) and/or through an undoable action
 * (the indirect facade). Both combines the two flags.
 */
using System;

namespace Ralbevio.LannoRex.Dna
{
	/// <summary>
	/// Outside access allowed to an item property through a facade.
	/// </summary>
	[Flags]
	public enum FacadeAccess
	{
		/// <summary>No access.</summary>
		None = 0x00,

		/// <summary>The property is set directly.</summary>
		Direct = 0x01,

		/// <summary>The property is set through an action.</summary>
		Indirect = 0x02,

		/// <summary>Direct and indirect access.</summary>
		Both = Direct | Indirect,
	}
}
