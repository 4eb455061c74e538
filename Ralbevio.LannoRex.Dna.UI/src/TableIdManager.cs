/*
 * Gives each table of an open document a number of its own, so that the document editor can tell
 * whether the selection moved to another table. The numbers are kept beside the table objects and
 * go away with them.
 */
using System.Runtime.CompilerServices;
using System.Threading;

using DevExpress.XtraRichEdit.API.Native;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Assigns identifiers to document tables.
	/// </summary>
	internal static class TableIdManager
	{
		/// <summary>
		/// Gets the identifier of the table, assigning the next free one the first time.
		/// </summary>
		public static int GetTableId(Table table)
		{
			return mIds.GetValue(table, t => new TableId(Interlocked.Increment(ref mLastId))).Value;
		}

		private sealed class TableId
		{
			public TableId(int value) { Value = value; }
			public readonly int Value;
		}

		private static readonly ConditionalWeakTable<Table, TableId> mIds = new ConditionalWeakTable<Table, TableId>();
		private static int mLastId;
	}
}
