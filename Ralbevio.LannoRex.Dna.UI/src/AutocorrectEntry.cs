/*
 * Holds one before/after text pair. The constructor and setters turn null into an empty string, so
 * neither value is ever null. Equality compares both strings by value. The operators handle null
 * references before delegating to Equals, and the hash combines both strings with XOR so that
 * equal entries hash alike.
 */
using System;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Represents a single autocorrect entry.
	/// </summary>
	public class AutocorrectEntry : IEquatable<AutocorrectEntry>
	{
		private string mBefore;
		private string mAfter;

		/// <summary>
		/// Initializes a new instance of the <see cref="AutocorrectEntry"/> class.
		/// </summary>
		public AutocorrectEntry ()
		{
			this.mBefore = String.Empty;
			this.mAfter = String.Empty;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AutocorrectEntry"/> class.
		/// </summary>
		/// <param name="before">The string in the before state.</param>
		/// <param name="after">The string in the after state.</param>
		public AutocorrectEntry ( string before, string after )
		{
			this.mBefore = before ?? String.Empty;
			this.mAfter = after ?? String.Empty;
		}

		/// <summary>
		/// Gets or sets the string in the before state.
		/// </summary>
		public string Before
		{
			get
			{
				return this.mBefore;
			}
			set
			{
				this.mBefore = value ?? String.Empty;
			}
		}

		/// <summary>
		/// Gets or sets the string in the after state.
		/// </summary>
		public string After
		{
			get
			{
				return this.mAfter;
			}
			set
			{
				this.mAfter = value ?? String.Empty;
			}
		}

		/// <summary>
		/// Null and objects that are not entries compare unequal.
		/// </summary>
		public override bool Equals ( object obj )
		{
			AutocorrectEntry entry = obj as AutocorrectEntry;
			return ( entry != null ) && this.Equals ( entry );
		}

		public override int GetHashCode ()
		{
			// Neither field can be null, so both hashes are always available. Swapping before and
			// after yields the same hash.
			return mBefore.GetHashCode () ^ mAfter.GetHashCode ();
		}

		public bool Equals ( AutocorrectEntry other )
		{
			return ( mBefore == other.mBefore ) && ( mAfter == other.mAfter );
		}

		/// <summary>
		/// Two null references are equal, and one null against an entry is unequal. Otherwise the
		/// entries are compared by value through Equals.
		/// </summary>
		public static bool operator == ( AutocorrectEntry x, AutocorrectEntry y )
		{
			if ( Object.ReferenceEquals ( x, null ) ) {
				return Object.ReferenceEquals ( y, null );
			} else if ( Object.ReferenceEquals ( y, null ) ) {
				return false;
			}

			return x.Equals ( y );
		}

		public static bool operator != ( AutocorrectEntry x, AutocorrectEntry y )
		{
			return !( x == y );
		}
	}
}
