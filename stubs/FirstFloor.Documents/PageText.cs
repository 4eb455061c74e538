/*
 * Part of the FirstFloor.Documents stand-in: reads the text of a fixed page the way TextPointer
 * counts it - the Unicode strings of the page's Glyphs elements in document order, one character
 * index running through all of them - and finds the character under a point.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

namespace FirstFloor.Documents
{
	internal static class PageText
	{
		/// <summary>Marks the layers the annotation service adds to a page; they hold no page text.</summary>
		internal const string LayerTag = "FirstFloor.Documents.Annotations.Layer";

		/// <summary>The page's glyph runs that carry text, in document order.</summary>
		internal static List<Glyphs> GetGlyphs(FixedPage page)
		{
			List<Glyphs> glyphs = new List<Glyphs>();
			collect(page, glyphs);
			return glyphs;
		}

		/// <summary>The page's text.</summary>
		internal static string GetText(FixedPage page)
		{
			StringBuilder text = new StringBuilder();
			foreach (Glyphs run in GetGlyphs(page))
			{
				text.Append(run.UnicodeString);
			}
			return text.ToString();
		}

		/// <summary>The character index on the page of the glyph run position nearest to a point over the run.</summary>
		internal static int GetTextIndex(FixedPage page, Glyphs hit, Point pointInGlyphs)
		{
			int offset = 0;
			foreach (Glyphs run in GetGlyphs(page))
			{
				if (run == hit)
				{
					GlyphRun glyphRun = run.ToGlyphRun();
					double distance = pointInGlyphs.X - glyphRun.BaselineOrigin.X;
					if (glyphRun.BidiLevel % 2 == 1)
					{
						distance = -distance;
					}
					bool isInside;
					CharacterHit character = glyphRun.GetCaretCharacterHitFromDistance(distance, out isInside);
					int index = character.FirstCharacterIndex + character.TrailingLength;
					return offset + System.Math.Max(0, System.Math.Min(index, run.UnicodeString.Length));
				}
				offset += run.UnicodeString.Length;
			}
			return -1;
		}

		private static void collect(UIElement element, List<Glyphs> glyphs)
		{
			Glyphs run = element as Glyphs;
			if (run != null)
			{
				if (!string.IsNullOrEmpty(run.UnicodeString))
				{
					glyphs.Add(run);
				}
				return;
			}
			Panel panel = element as Panel;
			if (panel != null)
			{
				foreach (UIElement child in panel.Children)
				{
					FrameworkElement layer = child as FrameworkElement;
					if (layer == null || !LayerTag.Equals(layer.Tag))
					{
						collect(child, glyphs);
					}
				}
			}
		}
	}
}
