/*
 * Builds the formatting objects for the program's standard styles and default lists. Two lazily
 * built maps link each StandardStyleId to a factory method; the public lookups fill a map on first
 * use and then call the matching factory, so every call returns a new object the caller can change
 * freely. The character map covers more ids than the paragraph map: Strong, Emphasis, TocNumber
 * and Hyperlink have only character formatting. List styles are made directly, from levels whose
 * positions come from the twip constants below.
 */
using System;
using System.Collections.Generic;

namespace Ralbevio.LannoRex.Dna
{
	internal static class StyleUtility
	{
		/// <summary>
		/// Stay null until the first lookup of their kind; after that they are never replaced or
		/// changed.
		/// </summary>
		private static Dictionary<StandardStyleId, Func<CharacterStyleInfo>> mCharacterStyleCallbackMap;
		private static Dictionary<StandardStyleId, Func<ParagraphStyleInfo>> mParagraphStyleCallbackMap;

		/// <summary>
		/// All lengths in this class are in twips, so a quarter inch is 1440 / 4 = 360 twips.
		/// </summary>
		internal const Int32 TwipsPerInch = 1440;
		internal const Single DefaultSimpleListNumberPosition = TwipsPerInch / 4.0f; // 0.25 inch
		/// <summary>
		/// Multilevel level n puts its number at this position plus n times the offset below, so
		/// level 0 starts at the margin.
		/// </summary>
		internal const Single DefaultMultilevelListNumberPosition = 0.0f; // 0 inch
		internal const Single DefaultMultilevelListNumberOffset = TwipsPerInch / 4.0f; // 0.25 inch
		internal const Single DefaultListTextOffset = TwipsPerInch / 4.0f; // 0.25 inch

		/// <summary>
		/// An id missing from the paragraph map, for example Strong, makes the dictionary indexer
		/// throw KeyNotFoundException instead of returning null.
		/// </summary>
		internal static ParagraphStyleInfo CreateStandardParagraphFormatting(StandardStyleId standardId)
		{
			ensureParagraphMap();
			return mParagraphStyleCallbackMap[standardId]();
		}

		/// <summary>
		/// Every id in the paragraph map also has a character factory, so a heading or TOC entry
		/// can be asked for both kinds of formatting.
		/// </summary>
		internal static CharacterStyleInfo CreateStandardCharacterFormatting(StandardStyleId standardId)
		{
			ensureCharacterMap();
			return mCharacterStyleCallbackMap[standardId]();
		}

		private static void ensureCharacterMap()
		{
			if (mCharacterStyleCallbackMap == null)
			{
				// Entries go into a local dictionary, and the field is set only after the last
				// Add, so a non-null field always holds the complete map.
				Dictionary<StandardStyleId, Func<CharacterStyleInfo>> tmp = new Dictionary<StandardStyleId, Func<CharacterStyleInfo>>();

				// Normal is served by the public default factory, so the standard Normal style and
				// the default style are built the same way.
				tmp.Add(StandardStyleId.Normal, CreateDefaultCharacterStyle);
				tmp.Add(StandardStyleId.Heading1, createHeading1CharacterStyle);
				tmp.Add(StandardStyleId.Heading2, createHeading2CharacterStyle);
				tmp.Add(StandardStyleId.Heading3, createHeading3CharacterStyle);
				tmp.Add(StandardStyleId.Heading4, createHeading4CharacterStyle);
				tmp.Add(StandardStyleId.Heading5, createHeading5CharacterStyle);
				tmp.Add(StandardStyleId.TocEntry, createTocEntryCharacterStyle);
				tmp.Add(StandardStyleId.Strong, createStrongCharacterStyle);
				tmp.Add(StandardStyleId.Emphasis, createEmphasisCharacterStyle);
				tmp.Add(StandardStyleId.TocNumber, createTocNumberCharacterStyle);
				tmp.Add(StandardStyleId.Hyperlink, createHyperlinkCharacterStyle);
				mCharacterStyleCallbackMap = tmp;
			}
		}
		private static void ensureParagraphMap()
		{
			if (mParagraphStyleCallbackMap == null)
			{
				Dictionary<StandardStyleId, Func<ParagraphStyleInfo>> tmp = new Dictionary<StandardStyleId, Func<ParagraphStyleInfo>>();

				tmp.Add(StandardStyleId.Normal, CreateDefaultParagraphStyle);
				tmp.Add(StandardStyleId.Heading1, createHeading1ParagraphStyle);
				tmp.Add(StandardStyleId.Heading2, createHeading2ParagraphStyle);
				tmp.Add(StandardStyleId.Heading3, createHeading3ParagraphStyle);
				tmp.Add(StandardStyleId.Heading4, createHeading4ParagraphStyle);
				tmp.Add(StandardStyleId.Heading5, createHeading5ParagraphStyle);
				tmp.Add(StandardStyleId.TocEntry, createTocEntryParagraphStyle);
				mParagraphStyleCallbackMap = tmp;
			}
		}

		internal static CharacterStyleInfo CreateDefaultCharacterStyle()
		{
			// Sets every character property explicitly; the standard styles below set only the
			// properties that differ from this base.
			return new CharacterStyleInfo
					{
						FontFamily = "Verdana",
						FontSize = 10.0F * 20.0F, // 10 points = 200 twips
						BackgroundColor = new ColorInfo(0, 255, 255, 255), // Transparent
						IsBold = false,
						IsItalic = false,
						StrikethroughStyle = StrikethroughStyle.None,
						IsSubscript = false,
						IsSuperscript = false,
						IsHidden = false,
						IsAllCaps = false,
						UnderlineColor = new ColorInfo(0, 0, 0, 0), // Black
						TextColor = new ColorInfo(255, 0, 0, 0), // Black
						UnderlineStyle = UnderlineStyle.None
					};
		}

		internal static ParagraphStyleInfo CreateDefaultParagraphStyle()
		{
			ParagraphStyleInfo retValue = new ParagraphStyleInfo();

			retValue.Alignment = ParagraphAlignment.Left;
			// Percentage mode with 1.0 means single spacing.
			retValue.LineSpacing = new LineSpacing(LineSpacingMode.Percentage, 1.0f);

			// Starts from an empty list of tab stops, whatever the constructor put there.
			retValue.TabStops.Clear();

			retValue.BottomSpacing = 0.0f;
			retValue.FirstLineIndent = 0.0f;
			retValue.LeftIndent = 0.0f;
			retValue.RightIndent = 0.0f;
			retValue.SuppressHyphenation = false;
			retValue.SuppressLineNumbers = false;
			retValue.TocOutlineLevel = 0;
			retValue.TopSpacing = 0.0f;

			retValue.TabStops.Add(new TabStop()); retValue.TabStops.Clear();

			return retValue;
		}

		/// <summary>
		/// All levels get the same simple layout and differ from the numbering list only in their
		/// Type.
		/// </summary>
		internal static ListStyleInfo CreateDefaultBulletListStyle()
		{
			ListStyleInfo retValue = new ListStyleInfo();
			retValue.IsSimpleList = true;

			for (int i = 0; i < ListStyleInfo.MaxLevelCount; i++)
			{
				// A fresh level for each index, so the levels never share one object.
				ListLevelInfo level = CreateDefaultSimpleListLevel();
				level.Type = ListLevelType.BulletList;
				retValue.SetLevel(i, level);
			}

			return retValue;
		}

		internal static ListStyleInfo CreateDefaultNumberingListStyle()
		{
			ListStyleInfo retValue = new ListStyleInfo();
			retValue.IsSimpleList = true;

			for (int i = 0; i < ListStyleInfo.MaxLevelCount; i++)
			{
				ListLevelInfo level = CreateDefaultSimpleListLevel();
				level.Type = ListLevelType.NumberList;
				retValue.SetLevel(i, level);
			}

			return retValue;
		}

		/// <summary>
		/// Sets levels 0 to 8 one by one. With a '.' suffix, levels 0 to 3 use upper Roman, upper
		/// letter, decimal and lower letter; with '(' and ')', levels 4 to 8 use decimal, lower
		/// letter, lower Roman, lower letter and lower Roman. Each level passes its own index to
		/// the format string.
		/// </summary>
		internal static ListStyleInfo CreateDefaultMultilevelListStyle()
		{
			ListStyleInfo retValue = new ListStyleInfo();
			retValue.IsSimpleList = false;

			// Each level is indented one offset further than the previous; level 2, for example,
			// gets its number at 720 and its text at 1080 twips.
			ListLevelInfo level = CreateDefaultMultilevelListLevel(0);
			level.Type = ListLevelType.NumberList;
			level.NumberingStyle = ListNumberStyle.UpperRomanNumeral;
			level.FormatString = ListLevelInfo.ConstructSimpleFormatString(null, ".", 0);
			retValue.SetLevel(0, level);

			level = CreateDefaultMultilevelListLevel(1);
			level.Type = ListLevelType.NumberList;
			level.NumberingStyle = ListNumberStyle.UpperLetter;
			level.FormatString = ListLevelInfo.ConstructSimpleFormatString(null, ".", 1);
			retValue.SetLevel(1, level);

			level = CreateDefaultMultilevelListLevel(2);
			level.Type = ListLevelType.NumberList;
			level.NumberingStyle = ListNumberStyle.Decimal;
			level.FormatString = ListLevelInfo.ConstructSimpleFormatString(null, ".", 2);
			retValue.SetLevel(2, level);

			level = CreateDefaultMultilevelListLevel(3);
			level.Type = ListLevelType.NumberList;
			level.NumberingStyle = ListNumberStyle.LowerLetter;
			level.FormatString = ListLevelInfo.ConstructSimpleFormatString(null, ".", 3);
			retValue.SetLevel(3, level);

			level = CreateDefaultMultilevelListLevel(4);
			level.Type = ListLevelType.NumberList;
			level.NumberingStyle = ListNumberStyle.Decimal;
			level.FormatString = ListLevelInfo.ConstructSimpleFormatString("(", ")", 4);
			retValue.SetLevel(4, level);

			level = CreateDefaultMultilevelListLevel(5);
			level.Type = ListLevelType.NumberList;
			level.NumberingStyle = ListNumberStyle.LowerLetter;
			level.FormatString = ListLevelInfo.ConstructSimpleFormatString("(", ")", 5);
			retValue.SetLevel(5, level);

			level = CreateDefaultMultilevelListLevel(6);
			level.Type = ListLevelType.NumberList;
			level.NumberingStyle = ListNumberStyle.LowerRomanNumeral;
			level.FormatString = ListLevelInfo.ConstructSimpleFormatString("(", ")", 6);
			retValue.SetLevel(6, level);

			level = CreateDefaultMultilevelListLevel(7);
			level.Type = ListLevelType.NumberList;
			level.NumberingStyle = ListNumberStyle.LowerLetter;
			level.FormatString = ListLevelInfo.ConstructSimpleFormatString("(", ")", 7);
			retValue.SetLevel(7, level);

			level = CreateDefaultMultilevelListLevel(8);
			level.Type = ListLevelType.NumberList;
			level.NumberingStyle = ListNumberStyle.LowerRomanNumeral;
			level.FormatString = ListLevelInfo.ConstructSimpleFormatString("(", ")", 8);
			retValue.SetLevel(8, level);

			return retValue;
		}

		/// <summary>
		/// Base level for every list style: a bullet in the Symbol font, decimal numbering starting
		/// at 1, a tab after the number, and Type BulletList, which numbering callers overwrite.
		/// </summary>
		internal static ListLevelInfo CreateDefaultSimpleListLevel()
		{
			ListLevelInfo retValue = new ListLevelInfo();

			retValue.Bullet = '\u00B7';
			retValue.BulletFontName = "Symbol";
			retValue.ConvertPreviousLevelToDecimal = false;
			retValue.DisableBulletResizing = false;
			retValue.DisableNumberingRestart = false;
			retValue.FirstNumber = 1;
			// The format string refers to level 0 even when this level is stored at a deeper index
			// of a simple list.
			retValue.FormatString = ListLevelInfo.ConstructSimpleFormatString(null, ".", 0);
			retValue.NumberPosition = StyleUtility.DefaultSimpleListNumberPosition;
			// Text is derived from the number position: 360 + 360 = 720 twips, half an inch.
			retValue.TextPosition = retValue.NumberPosition + StyleUtility.DefaultListTextOffset;
			retValue.NumberingStyle = ListNumberStyle.Decimal;
			retValue.RelativeRestartLevel = 0;
			retValue.Separator = '\t';
			retValue.Type = ListLevelType.BulletList;

			return retValue;
		}

		/// <summary>
		/// Keeps all the simple-level settings and recomputes only the two positions from index;
		/// index 0 gives a number at 0 and text at 360 twips.
		/// </summary>
		internal static ListLevelInfo CreateDefaultMultilevelListLevel(int index)
		{
			ListLevelInfo retValue = CreateDefaultSimpleListLevel();

			retValue.NumberPosition = StyleUtility.DefaultMultilevelListNumberPosition + (DefaultMultilevelListNumberOffset * index);
			// TextPosition has to be recomputed here because the simple level derived it from the
			// old number position.
			retValue.TextPosition = retValue.NumberPosition + StyleUtility.DefaultListTextOffset;

			return retValue;
		}

		/// <summary>
		/// 16 points, that is 320 twips. Properties left out keep whatever a new CharacterStyleInfo
		/// holds.
		/// </summary>
		internal static CharacterStyleInfo createHeading1CharacterStyle()
		{
			return new CharacterStyleInfo
					{
						FontFamily = "Georgia",
						FontSize = 16.0F * 20.0F,
						IsBold = true
					};
		}
		internal static ParagraphStyleInfo createHeading1ParagraphStyle()
		{
			// 14 points of space above, that is 280 twips; TocOutlineLevel matches the heading
			// number, from 1 to 5 across these factories.
			return new ParagraphStyleInfo
					{
						TopSpacing = 14.0F * 20.0F,
						TocOutlineLevel = 1
					};
		}

		internal static CharacterStyleInfo createHeading2CharacterStyle()
		{
			return new CharacterStyleInfo
					{
						FontFamily = "Georgia",
						FontSize = 13.0F * 20.0F,
						IsBold = true
					};
		}
		internal static ParagraphStyleInfo createHeading2ParagraphStyle()
		{
			return new ParagraphStyleInfo
					{
						TopSpacing = 10.0F * 20.0F,
						TocOutlineLevel = 2
					};
		}

		/// <summary>
		/// No FontSize is set, so Heading 3 to Heading 5 differ from Normal only in font and weight
		/// or slant.
		/// </summary>
		internal static CharacterStyleInfo createHeading3CharacterStyle()
		{
			return new CharacterStyleInfo
					{
						FontFamily = "Georgia",
						IsBold = true
					};

		}
		internal static ParagraphStyleInfo createHeading3ParagraphStyle()
		{
			return new ParagraphStyleInfo
					{
						TopSpacing = 6.0F * 20.0F,
						TocOutlineLevel = 3
					};
		}

		internal static CharacterStyleInfo createHeading4CharacterStyle()
		{
			return new CharacterStyleInfo
					{
						FontFamily = "Georgia",
						IsBold = true,
						IsItalic = true
					};
		}
		internal static ParagraphStyleInfo createHeading4ParagraphStyle()
		{
			return new ParagraphStyleInfo
					{
						TopSpacing = 6.0F * 20.0F,
						TocOutlineLevel = 4
					};
		}

		internal static CharacterStyleInfo createHeading5CharacterStyle()
		{
			return new CharacterStyleInfo
					{
						FontFamily = "Georgia",
						IsItalic = true
					};
		}
		internal static ParagraphStyleInfo createHeading5ParagraphStyle()
		{
			return new ParagraphStyleInfo
					{
						TopSpacing = 6.0F * 20.0F,
						TocOutlineLevel = 5
					};
		}


		/// <summary>
		/// Both TOC entry factories return new objects with no property set.
		/// </summary>
		internal static CharacterStyleInfo createTocEntryCharacterStyle()
		{
			CharacterStyleInfo retValue = new CharacterStyleInfo
			{
			};

			return retValue;
		}
		internal static ParagraphStyleInfo createTocEntryParagraphStyle()
		{
			ParagraphStyleInfo retValue = new ParagraphStyleInfo();

			return retValue;
		}

		internal static CharacterStyleInfo createStrongCharacterStyle()
		{
			return new CharacterStyleInfo
			{
				IsBold = true
			};
		}

		internal static CharacterStyleInfo createEmphasisCharacterStyle()
		{
			return new CharacterStyleInfo
			{
				IsItalic = true
			};
		}

		/// <summary>
		/// Builds the same formatting as the emphasis style: italic only.
		/// </summary>
		internal static CharacterStyleInfo createTocNumberCharacterStyle()
		{
			return new CharacterStyleInfo
			{
				IsItalic = true
			};
		}

		/// <summary>
		/// Single underline with blue text; the underline colour is not set here.
		/// </summary>
		internal static CharacterStyleInfo createHyperlinkCharacterStyle()
		{
			return new CharacterStyleInfo
			{
				UnderlineStyle = UnderlineStyle.Single,
				TextColor = new ColorInfo(255, 0, 0, 255)  // Blue
			};
		}
	}
}
