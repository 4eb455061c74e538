/*
 * Stand-in for the DevExpress rich-text editor's view (no layout engine): the control's document
 * shown as a WPF FlowDocument, rebuilt from the in-memory document after each change. Paragraphs
 * carry their runs' character formatting, list items their number or bullet, table paragraphs sit
 * in table cells, pictures are inline images; field codes, field marks and hidden text are not
 * shown. The view keeps, for every paragraph, which WPF element shows which document positions,
 * so positions map both ways between the document and the WPF text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.API.Native.Implementation;
using WpfParagraph = System.Windows.Documents.Paragraph;
using WpfTable = System.Windows.Documents.Table;
using WpfTableCell = System.Windows.Documents.TableCell;
using WpfTableRow = System.Windows.Documents.TableRow;

namespace DevExpress.Xpf.RichEdit
{
	/// <summary>The document shown as a FlowDocument, with the map between their positions.</summary>
	internal class DocumentView
	{
		/// <summary>Document positions [Start, Start + Length) shown by a WPF inline (none when not shown).</summary>
		private class Segment { public int Start, Length; public Inline Inline; }

		/// <summary>One document paragraph: where it starts and its shown pieces.</summary>
		private class ParagraphMap { public WpfParagraph Block; public int Start, TextLength; public readonly List<Segment> Segments = new List<Segment>(); }

		private const double UnitsToPixels = 96.0 / 300.0;
		private static readonly TextDecoration SpellingMark = Frozen(new TextDecoration(TextDecorationLocation.Underline, new Pen(Brushes.Red, 1) { DashStyle = DashStyles.Dot }, 1, TextDecorationUnit.FontRecommended, TextDecorationUnit.Pixel));

		private static TextDecoration Frozen(TextDecoration decoration) { decoration.Freeze(); return decoration; }

		private readonly List<ParagraphMap> mParagraphs = new List<ParagraphMap>();
		private readonly Dictionary<WpfParagraph, ParagraphMap> mByBlock = new Dictionary<WpfParagraph, ParagraphMap>();
		private Dictionary<XtraRichEdit.Utils.RichEditImage, ImageSource> mImages = new Dictionary<XtraRichEdit.Utils.RichEditImage, ImageSource>();

		/// <summary>Texts of the paragraphs as the spell checker sees them: shown text, anything else a space.</summary>
		public static List<KeyValuePair<int, string>> CheckTexts(Document document, Dictionary<TextRun, bool> shown)
		{
			var result = new List<KeyValuePair<int, string>>();
			int pos = 0;
			foreach (NativeParagraph p in document.mParagraphs)
			{
				var text = new System.Text.StringBuilder();
				foreach (TextRun run in p.mRuns) text.Append(shown[run] && run.Image == null ? run.Text : new string(' ', run.Length));
				result.Add(new KeyValuePair<int, string>(pos, text.ToString()));
				pos += p.Length;
			}
			return result;
		}

		/// <summary>Whether each run is shown: not a field mark, not in a field code, not hidden.</summary>
		public static Dictionary<TextRun, bool> Shown(Document document)
		{
			var result = new Dictionary<TextRun, bool>();
			var codes = new Stack<bool>();
			foreach (NativeParagraph p in document.mParagraphs)
				foreach (TextRun run in p.mRuns)
				{
					if (run.Mark == FieldMark.Start) codes.Push(true);
					else if (run.Mark == FieldMark.Separator && codes.Count > 0) { codes.Pop(); codes.Push(false); }
					else if (run.Mark == FieldMark.End && codes.Count > 0) codes.Pop();
					result[run] = run.Mark == FieldMark.None && !codes.Contains(true) && !(document.EffectiveFormat(p, run).Hidden ?? false);
				}
			return result;
		}

		/// <summary>Fills the FlowDocument from the document's shown runs; marked ranges (start, length) get the spelling underline.</summary>
		public void Build(Document document, Dictionary<TextRun, bool> shown, FlowDocument flow, IList<KeyValuePair<int, int>> marks, bool printLayout)
		{
			mParagraphs.Clear();
			mByBlock.Clear();
			var images = new Dictionary<XtraRichEdit.Utils.RichEditImage, ImageSource>();
			CharFormat defaults = document.mDefaultCharFormat;
			flow.Blocks.Clear();
			flow.FontFamily = new FontFamily(defaults.FontName ?? "Times New Roman");
			flow.FontSize = (defaults.FontSize ?? 12f) * 96.0 / 72.0;
			// Page size and margins come only from the first section, and print layout only sets
			// the FlowDocument's page width and padding without paginating, unlike the DevExpress
			// print layout, which breaks the text into pages using each section's own page
			// settings.
			XtraRichEdit.API.Native.Section section = document.mSections[0];
			flow.PageWidth = printLayout ? section.Page.Width * UnitsToPixels : double.NaN;
			flow.PagePadding = printLayout ? new Thickness(section.Margins.Left * UnitsToPixels, section.Margins.Top * UnitsToPixels, section.Margins.Right * UnitsToPixels, section.Margins.Bottom * UnitsToPixels) : new Thickness(8);
			var counters = new Dictionary<int, int[]>();
			var cells = new Dictionary<XtraRichEdit.API.Native.TableCell, WpfTableCell>();
			int pos = 0;
			foreach (NativeParagraph p in document.mParagraphs)
			{
				var map = new ParagraphMap { Block = new WpfParagraph(), Start = pos, TextLength = p.TextLength };
				FormatParagraph(document, p, map.Block, counters);
				foreach (TextRun run in p.mRuns)
				{
					if (!shown[run]) map.Segments.Add(new Segment { Start = pos, Length = run.Length });
					else if (run.Image != null) map.Segments.Add(new Segment { Start = pos, Length = 1, Inline = new InlineUIContainer(ImageOf(run.Image, images)) });
					else AddText(document, p, run, pos, map, marks);
					pos += run.Length;
				}
				foreach (Segment s in map.Segments) if (s.Inline != null) map.Block.Inlines.Add(s.Inline);
				pos++;
				mParagraphs.Add(map);
				mByBlock[map.Block] = map;
				if (p.mCell == null) flow.Blocks.Add(map.Block);
				else CellOf(p.mCell, cells, flow).Blocks.Add(map.Block);
			}
			mImages = images;
		}

		/// <summary>Paragraph formatting, and the number or bullet of a list item as its first inline.</summary>
		private static void FormatParagraph(Document document, NativeParagraph p, WpfParagraph block, Dictionary<int, int[]> counters)
		{
			ParaFormat f = document.EffectiveParaFormat(p);
			float left = f.LeftIndent ?? 0, first = f.FirstLineIndent ?? 0;
			ParagraphFirstLineIndent firstType = f.FirstLineIndentType ?? ParagraphFirstLineIndent.None;
			if (p.mListIndex >= 0 && p.mListIndex < document.NumberingLists.Count)
			{
				NumberingList list = document.NumberingLists[p.mListIndex];
				int level = Math.Max(0, Math.Min(8, p.mListLevel));
				ListLevel listLevel = list.Levels[level];
				if (p.mFormat.LeftIndent == null) { left = listLevel.ParagraphProperties.LeftIndent; first = listLevel.ParagraphProperties.FirstLineIndent; firstType = listLevel.ParagraphProperties.FirstLineIndentType; }
				var marker = new Run(ListMarker(list, level, counters));
				TextRun firstRun = p.mRuns.FirstOrDefault();
				Format(marker, document.EffectiveFormat(p, firstRun), false);
				block.Inlines.Add(marker);
			}
			block.Margin = new Thickness(left * UnitsToPixels, (f.SpacingBefore ?? 0) * UnitsToPixels, (f.RightIndent ?? 0) * UnitsToPixels, (f.SpacingAfter ?? 0) * UnitsToPixels);
			block.TextIndent = (firstType == ParagraphFirstLineIndent.Hanging ? -first : firstType == ParagraphFirstLineIndent.Indented ? first : 0) * UnitsToPixels;
			ParagraphAlignment alignment = f.Alignment ?? ParagraphAlignment.Left;
			block.TextAlignment = alignment == ParagraphAlignment.Center ? TextAlignment.Center : alignment == ParagraphAlignment.Right ? TextAlignment.Right : alignment == ParagraphAlignment.Justify ? TextAlignment.Justify : TextAlignment.Left;
		}

		/// <summary>The text a list item starts with: its level's bullet, or its numbers counted through the list.</summary>
		private static string ListMarker(NumberingList list, int level, Dictionary<int, int[]> counters)
		{
			int[] counter;
			if (!counters.TryGetValue(list.AbstractNumberingListIndex, out counter)) counters[list.AbstractNumberingListIndex] = counter = new int[9];
			Func<int, int> start = l => list.Levels[l].OverrideStart ? list.Levels[l].NewStart : list.Levels[l].Start;
			counter[level] = counter[level] == 0 ? start(level) : counter[level] + 1;
			for (int l = level + 1; l < 9; l++) counter[l] = 0;
			string text = list.Levels[level].DisplayFormatString ?? "";
			if (list.NumberingType != NumberingType.Bullet && list.Levels[level].NumberingFormat != NumberingFormat.Bullet)
				for (int l = 0; l <= level; l++)
				{
					var converter = XtraRichEdit.Utils.NumberConverters.OrdinalBasedNumberConverter.CreateConverter(list.Levels[l].NumberingFormat, XtraRichEdit.Utils.LanguageId.English);
					text = text.Replace("{" + l + "}", converter.ConvertNumber(counter[l] == 0 ? start(l) : counter[l]));
				}
			char separator = list.Levels[level].Separator;
			return separator == '\0' ? text : text + separator;
		}

		/// <summary>A text run, cut where spelling marks begin and end.</summary>
		private static void AddText(Document document, NativeParagraph p, TextRun run, int pos, ParagraphMap map, IList<KeyValuePair<int, int>> marks)
		{
			CharFormat format = document.EffectiveFormat(p, run);
			var cuts = new SortedSet<int> { 0, run.Length };
			foreach (KeyValuePair<int, int> m in marks)
			{
				if (m.Key > pos && m.Key < pos + run.Length) cuts.Add(m.Key - pos);
				if (m.Key + m.Value > pos && m.Key + m.Value < pos + run.Length) cuts.Add(m.Key + m.Value - pos);
			}
			int[] at = cuts.ToArray();
			for (int i = 0; i + 1 < at.Length; i++)
			{
				int a = pos + at[i];
				string text = run.Text.Substring(at[i], at[i + 1] - at[i]);
				if (format.AllCaps == true) text = new string(text.Select(char.ToUpperInvariant).ToArray());
				var inline = new Run(text);
				Format(inline, format, marks.Any(m => m.Key <= a && a < m.Key + m.Value));
				map.Segments.Add(new Segment { Start = a, Length = at[i + 1] - at[i], Inline = inline });
			}
		}

		private static void Format(Inline inline, CharFormat f, bool misspelt)
		{
			if (f.FontName != null) inline.FontFamily = new FontFamily(f.FontName);
			bool script = f.Subscript == true || f.Superscript == true;
			if (f.FontSize.HasValue) inline.FontSize = f.FontSize.Value * 96.0 / 72.0 * (script ? 0.65 : 1.0);
			if (f.Bold == true) inline.FontWeight = FontWeights.Bold;
			if (f.Italic == true) inline.FontStyle = FontStyles.Italic;
			if (f.ForeColor.HasValue && f.ForeColor.Value.A > 0) inline.Foreground = new SolidColorBrush(ColorOf(f.ForeColor.Value));
			if (f.BackColor.HasValue && f.BackColor.Value.A > 0) inline.Background = new SolidColorBrush(ColorOf(f.BackColor.Value));
			if (script) inline.BaselineAlignment = f.Subscript == true ? BaselineAlignment.Subscript : BaselineAlignment.Superscript;
			var decorations = new TextDecorationCollection();
			if ((f.Underline ?? UnderlineType.None) != UnderlineType.None) decorations.Add(TextDecorations.Underline);
			if ((f.Strikeout ?? StrikeoutType.None) != StrikeoutType.None) decorations.Add(TextDecorations.Strikethrough);
			if (misspelt) decorations.Add(SpellingMark);
			if (decorations.Count > 0) inline.TextDecorations = decorations;
		}

		private static Color ColorOf(System.Drawing.Color c) { return Color.FromArgb(c.A, c.R, c.G, c.B); }

		/// <summary>A picture at its size in the document; one that can't be read is a blank placeholder.</summary>
		private UIElement ImageOf(DocumentImage image, Dictionary<XtraRichEdit.Utils.RichEditImage, ImageSource> images)
		{
			System.Drawing.SizeF size = image.Image.SizeInDocuments;
			double width = size.Width * image.ScaleX * UnitsToPixels, height = size.Height * image.ScaleY * UnitsToPixels;
			ImageSource source;
			if (!images.TryGetValue(image.Image, out source) && !mImages.TryGetValue(image.Image, out source) && image.Image.NativeImage != null)
			{
				try
				{
					var stream = new MemoryStream();
					image.Image.NativeImage.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
					stream.Position = 0;
					var bitmap = new BitmapImage();
					bitmap.BeginInit(); bitmap.CacheOption = BitmapCacheOption.OnLoad; bitmap.StreamSource = stream; bitmap.EndInit();
					bitmap.Freeze();
					source = bitmap;
				}
				catch (Exception) { source = null; }
			}
			images[image.Image] = source;
			if (source == null) return new System.Windows.Shapes.Rectangle { Width = Math.Max(1, width), Height = Math.Max(1, height), Stroke = Brushes.LightGray };
			return new System.Windows.Controls.Image { Source = source, Width = width, Height = height, Stretch = Stretch.Fill };
		}

		/// <summary>The WPF cell of a table cell; the table is made, with all its rows and cells, at its first paragraph.</summary>
		private static WpfTableCell CellOf(XtraRichEdit.API.Native.TableCell cell, Dictionary<XtraRichEdit.API.Native.TableCell, WpfTableCell> cells, FlowDocument flow)
		{
			WpfTableCell result;
			if (cells.TryGetValue(cell, out result)) return result;
			var table = new WpfTable { CellSpacing = 0 };
			var group = new TableRowGroup();
			table.RowGroups.Add(group);
			foreach (NativeTableRow row in cell.Table.mRows)
			{
				var wpfRow = new WpfTableRow();
				foreach (NativeTableCell c in row.mCells)
				{
					var wpfCell = new WpfTableCell { ColumnSpan = Math.Max(1, c.mColumnSpan), Padding = new Thickness(4, 1, 4, 1), BorderBrush = Brushes.Black };
					Func<TableBorder, double> side = b => b.LineStyle == TableBorderLineStyle.None || b.LineStyle == TableBorderLineStyle.Nil || b.LineStyle == TableBorderLineStyle.Undefined ? 0 : Math.Max(1, b.LineThickness * 96.0 / 72.0);
					wpfCell.BorderThickness = new Thickness(side(c.Borders.Left), side(c.Borders.Top), side(c.Borders.Right), side(c.Borders.Bottom));
					TableBorder shownBorder = new[] { c.Borders.Left, c.Borders.Top, c.Borders.Right, c.Borders.Bottom }.FirstOrDefault(b => side(b) > 0);
					if (shownBorder != null && shownBorder.LineColor.A > 0) wpfCell.BorderBrush = new SolidColorBrush(ColorOf(shownBorder.LineColor));
					if (c.mUseBackgroundColor && c.BackgroundColor.A > 0) wpfCell.Background = new SolidColorBrush(ColorOf(c.BackgroundColor));
					wpfRow.Cells.Add(wpfCell);
					cells[c] = wpfCell;
				}
				group.Rows.Add(wpfRow);
			}
			flow.Blocks.Add(table);
			return cells.TryGetValue(cell, out result) ? result : new WpfTableCell();
		}

		/// <summary>The WPF text position showing a document position.</summary>
		public TextPointer ToPointer(int pos)
		{
			if (mParagraphs.Count == 0) return null;
			ParagraphMap map = mParagraphs.LastOrDefault(m => m.Start <= pos) ?? mParagraphs[0];
			foreach (Segment s in map.Segments)
			{
				if (s.Inline == null) continue;
				var run = s.Inline as Run;
				if (pos <= s.Start) return run != null ? run.ContentStart : s.Inline.ElementStart;
				if (run != null && pos <= s.Start + s.Length) return run.ContentStart.GetPositionAtOffset(pos - s.Start);
			}
			return map.Block.ContentEnd;
		}

		/// <summary>The document position a WPF text position shows.</summary>
		public int ToPosition(TextPointer pointer)
		{
			WpfParagraph block = pointer.Paragraph ?? pointer.GetInsertionPosition(LogicalDirection.Forward).Paragraph;
			ParagraphMap map;
			if (block == null || !mByBlock.TryGetValue(block, out map)) return mParagraphs.Count == 0 ? 0 : mParagraphs[mParagraphs.Count - 1].Start;
			foreach (Segment s in map.Segments)
			{
				if (s.Inline == null) continue;
				var run = s.Inline as Run;
				if (run == null && pointer.CompareTo(s.Inline.ElementStart) <= 0) return s.Start;
				if (run != null && pointer.CompareTo(run.ContentEnd) <= 0) return s.Start + Math.Max(0, Math.Min(s.Length, run.ContentStart.GetOffsetToPosition(pointer)));
			}
			return map.Start + map.TextLength;
		}
	}
}
