/*
 * Presents one read-only, observable flat list for combo boxes and list boxes. When recent fonts
 * exist, the list starts with a recent-fonts separator and those fonts; it always continues with
 * an all-fonts separator and every system typeface. A single shared instance is built by the
 * private constructor. AddRecentFont, ClearRecentFonts and the MaxRecentFonts setter are the only
 * mutators; each one changes the recent list and raises CollectionChanged with indexes in the flat
 * layout, which IndexOf, the indexer and Count work out on demand from the two lists. The nested
 * converter maps typed font names back to items through Find.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Windows.Controls;
using System.Windows.Media;
using System.Globalization;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Collects the <see cref="NamedTypeface"/>s for the ribbon to use.
	/// </summary>
	public sealed class FontItemsCollection : IList<object>, INotifyCollectionChanged
	{
		/// <summary>
		/// A static instance.
		/// </summary>
		public static FontItemsCollection Instance
		{
			get { return mInstance; }
		}

		private FontItemsCollection()
		{
			mSystemTypefaceseparator = new ComboBoxSeparatorItem();
			mSystemTypefaceseparator.Text = Ralbevio.LannoRex.Dna.UI.Properties.Resources.FontList_AllFontsHeader;	   // Note:  all constructors must initialize this, or it might be null when used.
			mRecentFontSeparator = new ComboBoxSeparatorItem();
			mRecentFontSeparator.Text = Ralbevio.LannoRex.Dna.UI.Properties.Resources.FontList_RecentFontsHeader;	   // Note:  all constructors must initialize this, or it might be null when used.
			mSystemTypefaces = new SystemTypefaceCollection();
			mRecentTypefaces = new List<NamedTypeface>();
			mStringToItemConverter = new StringToItemConverter(this);
			mMaxRecentFonts = 10;
		}

		/// <summary>
		/// The maximum number of recent fonts that are remembered.
		/// </summary>
		public int MaxRecentFonts
		{
			get { return mMaxRecentFonts; }
			set
			{
				// Zero is accepted and means no recent fonts are kept; a limit lower than the
				// current count trims the list at once and raises a Remove event.
				if (value < 0)
					throw new ArgumentOutOfRangeException("value", value, Ralbevio.LannoRex.Dna.UI.Properties.Resources.ArgumentOutOfRangeException_MustBeNonNegative);
				if (value != mMaxRecentFonts)
				{
					mMaxRecentFonts = value;
					trimRecentFonts();
				}
			}
		}

		/// <summary>
		/// Gets the type converter that converts from a string of a font name to an instance of <see cref="NamedTypeface"/>.
		/// </summary>
		/// <remarks>This is used for binding <see cref="ComboBox.Text"/> to <see cref="ComboBox.SelectedItem"/>.</remarks>
		public TypeConverter FromStringConverter
		{
			get { return mStringToItemConverter; }
		}

		/// <summary>
		/// Gets the available system fonts.
		/// </summary>
		public SystemTypefaceCollection SystemTypefaces
		{
			get { return mSystemTypefaces; }
		}

		/// <summary>
		/// Adds a font to the recent fonts list.
		/// </summary>
		/// <param name="font"></param>
		/// <remarks>If the very first font is added, a separator line will be added first.
		/// Call this method regardless of whether the font's value changed or not; it will either move it to the top or add
		/// it to the top. Either way, <see cref="MaxRecentFonts"/> will be enforced.</remarks>
		public void AddRecentFont(NamedTypeface font)
		{
			// See if it's already in our list.
			int index = mRecentTypefaces.IndexOf(font);

			// An index of 0 means the font is already first, so neither branch runs and no event
			// is raised. Flat indexes are list index plus one because the recent separator sits at
			// 0; for example, a font at list position 3 is at flat index 4 and is reported moving
			// to flat index 1.
			if (index > 0)		// It's already in our list; move it to the top.
			{
				mRecentTypefaces.RemoveAt(index);
				mRecentTypefaces.Insert(0, font);
				// Alert that it was moved.
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, font, 1, index + 1));
			}
			else if (index == -1) // It didn't exist before; insert it at the top.
			{
				mRecentTypefaces.Insert(0, font);
				// When the list was empty, the separator was not in the flat list either, so both
				// items are reported as added together at flat index 0.
				if (mRecentTypefaces.Count == 1)
				{
					// First one added; also add the separator.
					OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new Object[] { mRecentFontSeparator, font }, 0));
				}
				else
				{
					// Not the first one added.
					OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, font, 1));
				}
			}


			// Trimming after the insert keeps the count within MaxRecentFonts; the oldest font,
			// now at the end, is the one dropped.
			trimRecentFonts();
		}

		/// <summary>
		/// Clears the list of recent fonts completely.
		/// </summary>
		public void ClearRecentFonts()
		{
			int count = mRecentTypefaces.Count;
			if (count > 0)
			{
				// The array holds the separator followed by the fonts, copied before clearing, so
				// the single Remove event at flat index 0 carries every removed item.
				Object[] items = new Object[count + 1];
				items[0] = mRecentFontSeparator;
				((ICollection)mRecentTypefaces).CopyTo(items, 1);
				mRecentTypefaces.Clear();
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, (IList)items, 0));
			}
		}

		/// <summary>
		/// Searches recent fonts before system fonts, comparing display names case-insensitively in
		/// the current culture, so a name found in both lists returns the recent entry; null means
		/// no match.
		/// </summary>
		public NamedTypeface Find(String displayName)
		{
			foreach (NamedTypeface font in mRecentTypefaces)
			{
				if (String.Compare(font.DisplayName, displayName, StringComparison.CurrentCultureIgnoreCase) == 0)
					return font;
			}

			foreach (NamedTypeface font in mSystemTypefaces)
			{
				if (String.Compare(font.DisplayName, displayName, StringComparison.CurrentCultureIgnoreCase) == 0)
					return font;
			}

			return null;
		}

		private void trimRecentFonts()
		{
			if (mMaxRecentFonts == 0)
			{
				// Every recent font goes, so the recent separator leaves the flat list too.
				ClearRecentFonts();
				return;
			}
			// Count is how many fonts exceed the limit; for example, 12 fonts with a limit of 10
			// removes list positions 10 and 11, reported at flat index 11 because the recent
			// separator occupies flat index 0.
			int count = mRecentTypefaces.Count - mMaxRecentFonts;
			if (count > 0)
			{
				NamedTypeface[] items = new NamedTypeface[count];
				mRecentTypefaces.CopyTo(mMaxRecentFonts, items, 0, count);
				mRecentTypefaces.RemoveRange(mMaxRecentFonts, count);
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, (IList)items, mMaxRecentFonts + 1));
			}
		}

		#region IList<object> Members

		/// <summary>
		/// Gets the index of the specified font item
		/// </summary>
		/// <param name="item">A <see cref="ComboBoxSeparatorItem"/> or a <see cref="NamedTypeface"/> to find the index of.</param>
		/// <returns></returns>
		/// <remarks>This is used in the ListBox and ComboBox UI when FontItemsCollection is the ItemsSource.
		/// It is here as an (undocumented) optimization; the default implementation used when this method
		/// isn't implemented would loop through all items in the collection.</remarks>
		public int IndexOf(Object item)
		{
			// Both casts are tried so one method serves separators and fonts; any other object
			// ends at -1.
			ComboBoxSeparatorItem separator = item as ComboBoxSeparatorItem;
			NamedTypeface font = item as NamedTypeface;

			int recentCount;

			if (mRecentTypefaces.Count > 0)
			{
				if (separator != null && separator == mRecentFontSeparator)
					return 0;
				if (font != null)
				{
					int i = mRecentTypefaces.IndexOf(font);
					if (i >= 0)
						return i + 1;
				}
				// recentCount is the flat index of the all-fonts separator: with 2 recent fonts
				// the separator is at 0 and the fonts at 1 and 2, so recentCount is 3, and system
				// font i is then at 4 + i.
				recentCount = mRecentTypefaces.Count + 1;
			}
			else
				recentCount = 0;


			if (separator != null && separator == mSystemTypefaceseparator)
				return recentCount;

			// A font that is both recent and a system font was already returned at its recent
			// position above.
			if (font != null)
			{
				int i = mSystemTypefaces.IndexOf(font);
				if (i >= 0)
					return recentCount + i + 1;
			}

			return -1;
		}

		/// <summary>
		/// Changes through the IList interface are refused, so the recent list changes only through
		/// the public methods that raise matching events.
		/// </summary>
		void IList<Object>.Insert(int index, Object item)
		{
			throw new NotSupportedException();
		}

		void IList<Object>.RemoveAt(int index)
		{
			throw new NotSupportedException();
		}

		public Object this[int index]
		{
			get
			{
				// Walks the same layout as IndexOf by subtracting each section's size; for
				// example, with 2 recent fonts, index 5 becomes 4, then 2, then 1 after the
				// all-fonts separator, which gives system font 1.
				if (mRecentTypefaces.Count > 0)
				{
					if (index == 0)
						return mRecentFontSeparator;
					index--;
					if (index < mRecentTypefaces.Count)
						return mRecentTypefaces[index];
					index -= mRecentTypefaces.Count;
				}


				if (index == 0)
					return mSystemTypefaceseparator;
				index--;
				if (index < mSystemTypefaces.Count)
					return mSystemTypefaces[index];
				// Indexes past the end of both sections end up here.
				throw new ArgumentOutOfRangeException("index", index, Ralbevio.LannoRex.Dna.UI.Properties.Resources.ArgumentOutOfRangeException_IndexOutOfRange);
			}
		}

		Object IList<Object>.this[int index]
		{
			get
			{
				return this[index];
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		#endregion

		#region ICollection<Object> Members

		void ICollection<Object>.Add(Object item)
		{
			throw new NotSupportedException();
		}

		void ICollection<Object>.Clear()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// An implementation of <see cref="IList.Contains" />. This implementation is
		/// just <c>IndexOf(item) &gt;= 0</c>. Note that this might not be quite as fast
		/// as the <see cref="System.Collections.Generic.List&lt;T&gt;"/> class's <c>Contains</c>
		/// method (which uses the <see cref="System.Collections.Generic.EqualityComparer"/> class).
		/// </summary>
		/// <param name="item">A <see cref="ComboBoxSeparatorItem"/> or a <see cref="NamedTypeface"/> to determine whether it's in our collection.</param>
		public bool Contains(Object item)
		{
			return IndexOf(item) >= 0;
		}

		void ICollection<Object>.CopyTo(Object[] array, int arrayIndex)
		{
			throw new NotSupportedException();
		}

		public int Count
		{
			get
			{
				// Two separators are counted when recent fonts exist; otherwise only the all-fonts
				// separator is counted.
				if (mRecentTypefaces.Count > 0)
					return mSystemTypefaces.Count + mRecentTypefaces.Count + 2;
				return mSystemTypefaces.Count + 1;
			}
		}

		bool ICollection<Object>.IsReadOnly
		{
			get { return true; }
		}

		bool ICollection<Object>.Remove(Object item)
		{
			throw new NotSupportedException();
		}

		#endregion

		#region IEnumerable<Object> Members

		public IEnumerator<Object> GetEnumerator()
		{
			if (mRecentTypefaces.Count > 0)
			{
				yield return mRecentFontSeparator;
				foreach (Typeface font in mRecentTypefaces)
					yield return font;
			}
			// The all-fonts separator is yielded even when there are no system typefaces, which
			// matches Count.
			yield return mSystemTypefaceseparator;
			foreach (Typeface font in mSystemTypefaces)
				yield return font;
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion

		#region INotifyCollectionChanged Members

		public event NotifyCollectionChangedEventHandler CollectionChanged;

		private void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			// Copying the delegate to a local means a handler removed between the null check and
			// the call cannot cause a null invocation.
			NotifyCollectionChangedEventHandler handler = CollectionChanged;
			if (handler != null)
				handler(this, e);
		}

		#endregion

		/// <summary>
		/// Created once during type initialization, and Instance always returns this one object.
		/// </summary>
		private static readonly FontItemsCollection mInstance = new FontItemsCollection();
		private ComboBoxSeparatorItem mSystemTypefaceseparator;
		private ComboBoxSeparatorItem mRecentFontSeparator;
		private SystemTypefaceCollection mSystemTypefaces;
		private List<NamedTypeface> mRecentTypefaces;
		private int mMaxRecentFonts;

		#region Private Nested types

		/// <summary>
		/// Converts from a string to a NamedTypeface by searching the lists
		/// for an item whose name matches the string.
		/// </summary>
		private class StringToItemConverter : TypeConverter
		{
			public StringToItemConverter(FontItemsCollection owner) { mOwner = owner; }

			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				// Only need to handle string.
				if (sourceType == typeof(String))
					return true;
				return false;
			}

			/// <summary>
			/// Returns null for input that is not a string or when no display name matches.
			/// </summary>
			public override Object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, Object value)
			{
				String text = value as String;
				if (text != null)
					return mOwner.Find(text);
				return null;
			}

			private FontItemsCollection mOwner;
		}

		#endregion
		/// <summary>
		/// Created in the constructor with this collection as owner, and returned by
		/// FromStringConverter.
		/// </summary>
		FontItemsCollection.StringToItemConverter mStringToItemConverter;
	}
}
