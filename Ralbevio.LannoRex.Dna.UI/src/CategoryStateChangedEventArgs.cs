/*
 * Event data that hands the affected category to handlers of a category state change.
 */
using System;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// CategoryStateChangedEventArgs
	/// </summary>
	class CategoryStateChangedEventArgs : EventArgs
	{
		Category mCategory;

		/// <summary>
		/// Initializes a new instance of the <see cref="CategoryStateChangedEventArgs"/> class.
		/// </summary>
		/// <param name="category">The category.</param>
		public CategoryStateChangedEventArgs(Category category)
		{
			// Stored once and never reassigned, so every handler sees the same category; null is
			// accepted as given.
			mCategory = category;
		}

		/// <summary>
		/// Gets the category.
		/// </summary>
		/// <value>The category.</value>
		public Category Category
		{
			get { return mCategory; }
		}
	}
}
