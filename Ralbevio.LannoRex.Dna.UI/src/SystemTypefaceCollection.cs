/*
 * Takes a one-time snapshot of the installed font families, made at construction, as a read-only
 * list of NamedTypeface. A private dictionary records which of four styles each family offers.
 * Refresh enumerates families through System.Drawing's InstalledFontCollection and wraps each
 * family name in a NamedTypeface. It keeps only the families for which a WPF GlyphTypeface can be
 * obtained and stores their style flags. The variant queries read only that dictionary, so fonts
 * installed after construction are not seen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Text;
using System.IO;
using System.Windows.Media;
using Ralbevio.LannoRex.Dna.UI;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Provides an application-specific copy of the collection of FontFamilies the system has available to it.
	/// </summary>
	/// <remarks>All properties and operations read from this copy instead of going to the system each time.</remarks>
	public class SystemTypefaceCollection : ReadOnlyCollection<NamedTypeface>
	{
		#region Construction

		/// <summary>
		/// Constructs a new instance of SystemTypefaceCollection and initializes it by retrieving the list of installed fonts from the system.
		/// </summary>
		public SystemTypefaceCollection()
			: base(new List<NamedTypeface>())
		{
			// The base class is given an empty list, and Refresh fills it through the protected
			// Items. Callers get a read-only view, but the list can still be filled from inside
			// the class.
			Refresh();
		}

		#endregion

		#region Implementation

		private void Refresh()
		{
			System.Drawing.FontFamily[] systemFamilies;
			// The Families array is read inside the using block and then walked after the
			// collection has been disposed.
			using (InstalledFontCollection systemFonts = new InstalledFontCollection())
				systemFamilies = systemFonts.Families;

			// Store off the style information in a Dictionary keyed off
			// of the NamedTypeface
			mStyleTable = new Dictionary<NamedTypeface, Styles>(systemFamilies.Length);
			foreach (System.Drawing.FontFamily systemFamily in systemFamilies)
			{
				// Each family is identified by its name alone.
				NamedTypeface namedTypeface = new NamedTypeface(systemFamily.Name);
				// An IOException raised while probing one family skips only that family, and the
				// loop goes on with the next.
				try
				{
					GlyphTypeface glyphTypeface;
					// Note: Don't add NamedTypefaces to the list and Dictionary unless we can
					// obtain a GlyphTypeface on the target system.
					if (namedTypeface.TryGetGlyphTypeface(out glyphTypeface))
					{
						// Each style is tested separately and the flags are OR-ed. For example, a
						// family offering regular and bold ends up as Regular|Bold = 0x03.
						Styles styles = Styles.None;
						if (systemFamily.IsStyleAvailable(System.Drawing.FontStyle.Regular))
							styles |= Styles.Regular;
						if (systemFamily.IsStyleAvailable(System.Drawing.FontStyle.Bold))
							styles |= Styles.Bold;
						if (systemFamily.IsStyleAvailable(System.Drawing.FontStyle.Italic))
							styles |= Styles.Italic;
						// BoldItalic gets its own bit, tested with the combined Bold|Italic style
						// rather than inferred from the Bold and Italic bits.
						if (systemFamily.IsStyleAvailable(System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))
							styles |= Styles.BoldItalic;
						// The list and the dictionary are filled together, so every listed
						// typeface has a style entry.
						Items.Add(namedTypeface);
						mStyleTable.Add(namedTypeface, styles);
					}
				}
				catch (IOException)
				{
					// Some Font files on some systems are corrupt. Rather than crash, just don't let those be added.
				}
			}
		}


		/// <summary>
		/// Queries the list of system fonts for whether it has a regular variant.
		/// </summary>
		/// <param name="source">The NamedTypeface to query for the existence of a regular variant.</param>
		/// <returns>True if the font family provides a regular variant, false otherwise.</returns>
		public bool HasRegularVariant(NamedTypeface source)
		{
			return hasVariant(source, Styles.Regular);
		}

		/// <summary>
		/// Queries the list of system fonts for whether it has a bold variant.
		/// </summary>
		/// <param name="source">The NamedTypeface to query for the existence of a bold variant.</param>
		/// <returns>True if the font family provides a bold variant, false otherwise.</returns>
		public bool HasBoldVariant(NamedTypeface source)
		{
			return hasVariant(source, Styles.Bold);
		}

		/// <summary>
		/// Queries the list of system fonts for whether it has an italic variant.
		/// </summary>
		/// <param name="source">The NamedTypeface to query for the existence of am italic variant.</param>
		/// <returns>True if the font family provides an italic variant, false otherwise.</returns>
		public bool HasItalicVariant(NamedTypeface source)
		{
			return hasVariant(source, Styles.Italic);
		}

		/// <summary>
		/// Queries the list of system fonts for whether it has a bold italic variant.
		/// </summary>
		/// <param name="source">The NamedTypeface to query for the existence of a bold italic variant.</param>
		/// <returns>True if the font family provides a bold italic variant, false otherwise.</returns>
		public bool HasBoldItalicVariant(NamedTypeface source)
		{
			return hasVariant(source, Styles.BoldItalic);
		}

		// Queries the internal Dictionary to see if the desired NamedTypeface has the desired style.
		private bool hasVariant(NamedTypeface source, Styles styles)
		{
			// A null source throws rather than answering false.
			if (source == null)
				throw new ArgumentNullException("source");
			Styles fontStyles;
			// Every requested bit must be present. With stored flags 0x03, asking for Bold gives
			// 0x03 & 0x02 = 0x02, which is true, while asking for Italic gives 0, which is false.
			// A typeface missing from the table, because it is not installed or was skipped,
			// always answers false.
			return (mStyleTable.TryGetValue(source, out fontStyles) && (((fontStyles & styles) == styles)));
		}

		/// <summary>
		/// Describes the type faces available to a particular NamedTypeface.
		/// </summary>
		[Flags]
		private enum Styles
		{
			/// <summary>
			/// The font family implements no typefaces.
			/// </summary>
			None = 0x00,

			/// <summary>
			/// The font family implements a regular typeface.
			/// </summary>
			Regular = 0x01,

			/// <summary>
			/// The font family implements a bold typeface.
			/// </summary>
			Bold = 0x02,

			/// <summary>
			/// The font family implements an italic typeface.
			/// </summary>
			Italic = 0x04,

			/// <summary>
			/// The font family implements a bold italic typeface.
			/// </summary>
			BoldItalic = 0x08,
		}

		// The Dictionary for querying the style type faces a NamedTypeface implements.
		private Dictionary<NamedTypeface, Styles> mStyleTable;

		#endregion
	}
}
