/*
 * Describes one change to an autocorrect table. The constructor is private, so each factory method
 * sets only the values its kind of change carries. Reset notifications share one static instance
 * because they carry no data. Getters throw InvalidOperationException when asked for a value their
 * change type does not carry, such as OldAfter on an Add, or anything except Type on a Reset.
 */
using System;

namespace Ralbevio.LannoRex.Dna.UI
{
	class AutocorrectTableChangedEventArgs : EventArgs
	{
		private AutocorrectTableChangeType mType;
		private static AutocorrectTableChangedEventArgs mReset = new AutocorrectTableChangedEventArgs ( AutocorrectTableChangeType.Reset, null, null, null );
		private string mBefore;
		private string mOldAfter;
		private string mNewAfter;

		public static AutocorrectTableChangedEventArgs CreateAdd ( AutocorrectEntry entry )
		{
			if ( entry == null ) {
				throw new ArgumentNullException ( "entry" );
			}

			return new AutocorrectTableChangedEventArgs ( AutocorrectTableChangeType.Add, entry.Before, null, entry.After );
		}

		public static AutocorrectTableChangedEventArgs CreateRemove ( string before, string after )
		{
			// Nulls are normalised to empty strings, so readers of a Remove never see null for
			// Before or OldAfter.
			return new AutocorrectTableChangedEventArgs ( AutocorrectTableChangeType.Remove, before ?? String.Empty, after ?? String.Empty, null );
		}

		/// <summary>
		/// The oldName argument is stored as the old after value and reported through OldAfter.
		/// </summary>
		public static AutocorrectTableChangedEventArgs CreateChange ( AutocorrectEntry entry, string oldName )
		{
			if ( entry == null ) {
				throw new ArgumentNullException ( "entry" );
			}

			return new AutocorrectTableChangedEventArgs ( AutocorrectTableChangeType.Change, entry.Before, oldName, entry.After );
		}

		public static AutocorrectTableChangedEventArgs CreateReset ()
		{
			return mReset;
		}

		private AutocorrectTableChangedEventArgs ( AutocorrectTableChangeType type, string before, string oldAfter, string newAfter )
		{
			this.mType = type;
			this.mBefore = before;
			this.mOldAfter = oldAfter;
			this.mNewAfter = newAfter;
		}

		public AutocorrectTableChangeType Type
		{
			get
			{
				return this.mType;
			}
		}

		public string Before
		{
			get
			{
				if ( this.mType == AutocorrectTableChangeType.Reset ) {
					throw new InvalidOperationException ();
				}

				return this.mBefore;
			}
		}

		public string OldAfter
		{
			get
			{
				if ( ( this.mType == AutocorrectTableChangeType.Reset ) || ( this.mType == AutocorrectTableChangeType.Add ) ) {
					throw new InvalidOperationException ();
				}

				return this.mOldAfter;
			}
		}

		public string NewAfter
		{
			get
			{
				// Example: for CreateRemove("teh", "the"), Before is "teh" and OldAfter is "the",
				// while reading NewAfter throws.
				if ( ( this.mType == AutocorrectTableChangeType.Reset ) || ( this.mType == AutocorrectTableChangeType.Remove ) ) {
					throw new InvalidOperationException ();
				}

				return this.mNewAfter;
			}
		}
	}
}
