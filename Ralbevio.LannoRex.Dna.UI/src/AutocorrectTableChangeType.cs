/*
 * What happened to an AutocorrectTable, as told by AutocorrectTableChangedEventArgs: the whole
 * table was replaced, or one entry was added, removed or given a new replacement.
 */
namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// The kind of a change to an autocorrect table.
	/// </summary>
	internal enum AutocorrectTableChangeType
	{
		/// <summary>The table was cleared or refilled.</summary>
		Reset,

		/// <summary>An entry was added.</summary>
		Add,

		/// <summary>An entry was removed.</summary>
		Remove,

		/// <summary>The replacement of an entry changed.</summary>
		Change,
	}
}
