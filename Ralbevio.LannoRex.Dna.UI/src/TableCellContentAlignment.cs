/*
 * Immutable value that pairs a horizontal ParagraphAlignment with a DevExpress.XtraRichEdit.API.Native.TableCellVerticalAlignment and
 * compares by value. Both Equals overloads and the == and != operators all go through the typed
 * Equals, which compares the two fields. GetHashCode packs both fields into one int, so equal
 * values always hash alike. A default instance holds the zero value of each enum.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Represents the horizontal and vertical alignment of the content within table cells.
	/// </summary>
	public struct TableCellContentAlignment : IEquatable<TableCellContentAlignment>
	{
		#region Private Fields

		/// <summary>
		/// Both fields are set only in the constructor and exposed without setters, so a value
		/// cannot change after it is built.
		/// </summary>
		private ParagraphAlignment mHorizontalAlignment;
		private DevExpress.XtraRichEdit.API.Native.TableCellVerticalAlignment mVerticalAlignment;

		#endregion

		#region Public Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="TableCellContentAlignment"/> structure.
		/// </summary>
		/// <param name="horizontalAlignment">The horizontal alignment of the content.</param>
		/// <param name="verticalAlignment">The vertical alignment of the content.</param>
		public TableCellContentAlignment(ParagraphAlignment horizontalAlignment, DevExpress.XtraRichEdit.API.Native.TableCellVerticalAlignment verticalAlignment)
		{
		    mHorizontalAlignment = horizontalAlignment;
		    mVerticalAlignment = verticalAlignment;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets the <see cref="ParagraphAlignment"/>.
		/// </summary>
		/// <value>The <see cref="ParagraphAlignment"/>.</value>
		public ParagraphAlignment HorizontalAlignment
		{
		    get { return mHorizontalAlignment; }
		}

		/// <summary>
		/// Gets the <see cref="DevExpress.XtraRichEdit.API.Native.TableCellVerticalAlignment"/>.
		/// </summary>
		/// <value>The <see cref="DevExpress.XtraRichEdit.API.Native.TableCellVerticalAlignment"/>.</value>
		public DevExpress.XtraRichEdit.API.Native.TableCellVerticalAlignment VerticalAlignment
		{
		    get { return mVerticalAlignment; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Returns a value that indicates whether the current instance is equal to a specified
		/// object using by-value semantics.
		/// </summary>
		/// <param name="obj">An object to compare with the current instance.</param>
		/// <returns>
		/// <b>true</b> if <i>obj</i> is an instance of <see cref="TableCellContentAlignment"/>
		/// equal to the current instance; otherwise, <b>false</b>.
		/// </returns>
		public override bool Equals(object obj)
		{
		    // Null and boxed values of other types return false. The unboxing cast runs only after
		    // the type check has passed.
		    return ((obj is TableCellContentAlignment) && Equals((TableCellContentAlignment)obj));
		}

		/// <summary>
		/// Returns a value that indicates whether the current instance is equal to the specified
		/// <see cref="TableCellContentAlignment"/> using by-value semantics.
		/// </summary>
		/// <param name="other">A <see cref="TableCellContentAlignment"/> to compare to this instance.</param>
		/// <returns>
		/// <b>true</b> if <i>other</i> is equal to the current instance; otherwise, <b>false</b>.
		/// </returns>
		public bool Equals(TableCellContentAlignment other)
		{
		    // Both alignments must match. Equal horizontal values with different vertical values
		    // are unequal.
		    return ((this.mHorizontalAlignment == other.mHorizontalAlignment) && (this.mVerticalAlignment == other.mVerticalAlignment));
		}

		/// <summary>
		/// Gets the hash code for this object.
		/// </summary>
		/// <returns>The hash code for this object.</returns>
		public override int GetHashCode()
		{
		    // The vertical hash is shifted 8 bits left and OR-ed with the horizontal hash. For
		    // example, hashes 2 and 1 give 2 | (1 << 8) = 2 | 256 = 258. Pairs stay distinct while
		    // the horizontal hash is below 256.
		    return mHorizontalAlignment.GetHashCode() | (mVerticalAlignment.GetHashCode() << 8);
		}

		/// <summary>
		/// Returns a value that indicates whether two <see cref="TableCellContentAlignment"/>
		/// objects are equal using by-value semantics.
		/// </summary>
		/// <param name="x">A <see cref="TableCellContentAlignment"/>.</param>
		/// <param name="y">A <see cref="TableCellContentAlignment"/>.</param>
		/// <returns>
		/// <b>true</b> if <i>x</i> is equal to <i>y</i>; otherwise, <b>false</b>.
		/// </returns>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "x")]
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "y")]
		public static bool operator ==(TableCellContentAlignment x, TableCellContentAlignment y)
		{
		    // The operands are structs passed by value, so there is no null case, and the result
		    // always matches Equals.
		    return x.Equals(y);
		}

		/// <summary>
		/// Returns a value indicating whether two <see cref="TableCellContentAlignment"/> objects
		/// are not equal by using by-value semantics.
		/// </summary>
		/// <param name="x">A <see cref="TableCellContentAlignment"/>.</param>
		/// <param name="y">A <see cref="TableCellContentAlignment"/>.</param>
		/// <returns>
		/// <b>true</b> if <i>x</i> is not equal to <i>y</i>; otherwise, <b>false</b>.
		/// </returns>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "x")]
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "y")]
		public static bool operator !=(TableCellContentAlignment x, TableCellContentAlignment y)
		{
		    // This is defined as the exact negation of Equals, so == and != never agree on the
		    // same pair.
		    return !x.Equals(y);
		}
		#endregion
	}
}
