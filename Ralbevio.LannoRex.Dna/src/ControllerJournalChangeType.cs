/*
 * The kinds of change an ActionController reports through its JournalChanged event. The values run
 * from 0 to 5 without gaps; ControllerJournalChangedEventArgs rejects anything outside that range.
 */
namespace Ralbevio.LannoRex.Dna
{
	/// <summary>
	/// Describes a change of an action journal.
	/// </summary>
	public enum ControllerJournalChangeType
	{
		/// <summary>The journal was cleared.</summary>
		Reset = 0,

		/// <summary>Actions were executed and added to the journal.</summary>
		Do = 1,

		/// <summary>Actions were undone.</summary>
		Undo = 2,

		/// <summary>Actions were redone.</summary>
		Redo = 3,

		/// <summary>An action ran outside the journal, so it cannot be undone.</summary>
		ExecuteDirect = 4,

		/// <summary>A held action was undone and the journal restored to its state before it.</summary>
		UndoRestore = 5,
	}
}
