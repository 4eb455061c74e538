/*
 * The kind of list a selection is in, or that a list style gallery shows. The "none" entries of
 * the galleries carry the kind they clear; an ordinary gallery entry carries None.
 */
namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// The kind of a list.
	/// </summary>
	internal enum ListType
	{
		/// <summary>No list (for a gallery entry: not a "none" entry).</summary>
		None = 0,

		/// <summary>A bulleted list.</summary>
		Bullet,

		/// <summary>A simple numbered list.</summary>
		Numbered,

		/// <summary>A multilevel list.</summary>
		Multilevel,

		/// <summary>The selection spans lists of different kinds.</summary>
		Mixed,
	}
}
