/*
 * Runs a table import as a progress-reporting operation. StartCore calls the derived Import once
 * and keeps the column names and rows it yields in two shared fields. ColumnCount, GetColumnNames
 * and GetData only read those fields, so they return data only after a run. Failures other than
 * fatal runtime exceptions go into Error instead of propagating.
 */
using System;

namespace Ralbevio.LannoRex.Dna.UI.Importing
{
	/// <summary>
	/// Presents a view of a table of data to be imported.
	/// </summary>
	public abstract class ImportSource : OperationWithProgress
	{
		/// <summary>
		/// The internal constructor means only classes in this assembly can derive from this type.
		/// </summary>
		internal ImportSource ()
		{
		}

		/// <summary>
		/// Reports zero until a run has set column names, so callers need no null check.
		/// </summary>
		internal int ColumnCount
		{
			get
			{
				if ( mColumnNames != null ) {
					return mColumnNames.Length;
				} else {
					return 0;
				}
			}
		}

		internal string[] GetColumnNames ()
		{
			return mColumnNames;
		}

		internal string[][] GetData ()
		{
			return mData;
		}

		
		/// <summary>
		/// Gets a value that indicates whether it is safe to call
		/// the <see cref="OperationWithProgress.Start"/> method
		/// to import data.
		/// </summary>
		public abstract bool CanImport { get; }

		/// <summary>
		/// Derived classes return a new source of the same type that carries this instance's
		/// settings.
		/// </summary>
		internal abstract ImportSource Clone ();

		/// <summary>
		/// Attempts to import data.
		/// </summary>
		/// <param name="columnNames">
		/// Receives an array of strings containing the names of the
		/// data columns (one for each column of data in the
		/// result).
		/// </param>
		/// <param name="data">
		/// Receives an array of string vectors, one for each case or data
		/// row, with one string per column. This will have the same number
		/// of elements as <paramref name="columnNames"/>. If no data is
		/// returned, <c>null</c> may be given instead of an empty vector.
		/// </param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage ("Microsoft.Design",
			"CA1021:AvoidOutParameters", MessageId = "0#")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage ("Microsoft.Design",
			"CA1021:AvoidOutParameters", MessageId = "1#")]
		protected abstract void Import (out string[] columnNames, out string[][] data);

		/// <summary>
		/// Imports the data, if warranted. This method is overridden here
		/// to simplify the interface for derived classes.
		/// </summary>
		protected sealed override void StartCore ()
		{
			try {
				Import (out mColumnNames, out mData);
				// When Import yields rows but no names, this makes an array of null names as wide
				// as the first row, so ColumnCount still matches the data. For example, rows of
				// three strings give three null names.
				if ( mColumnNames == null && mData != null && mData.Length > 0 ) {
					mColumnNames = new string[mData[0].Length];
				}
			} catch ( Exception ex ) {
				// Out-of-memory, stack-overflow and thread-abort exceptions are rethrown. Any
				// other failure is stored in Error for the caller to inspect.
				if ( ex is OutOfMemoryException ||
					ex is StackOverflowException ||
					ex is System.Threading.ThreadAbortException ) {
					throw;
				} else {
					Error = ex;
				}
			}
		}

		/// <summary>
		/// Both fields stay null until a run assigns them. Null data means nothing was imported.
		/// </summary>
		private string[] mColumnNames;
		private string[][] mData;
	}
}
