/*
 * Stand-in for the DevExpress .docx (OpenXml) import and export: writes and reads real .docx
 * packages through the DocumentFormat.OpenXml package, keeping what the in-memory document holds
 * (paragraphs and runs with their formatting, named styles, tables with cell properties, list
 * membership, inline images and the first section's page setup), so a saved body loads back the
 * same. Document units are 1/300 inch; .docx uses twips (x 4.8) and half-points.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.API.Native.Implementation;
using W = global::DocumentFormat.OpenXml.Wordprocessing;
using Pkg = global::DocumentFormat.OpenXml.Packaging;
using OX = global::DocumentFormat.OpenXml;
using A = global::DocumentFormat.OpenXml.Drawing;
using WP = global::DocumentFormat.OpenXml.Drawing.Wordprocessing;
using PIC = global::DocumentFormat.OpenXml.Drawing.Pictures;
using global::DocumentFormat.OpenXml.Packaging;

namespace DevExpress.XtraRichEdit.Internal
{
	internal static class OpenXmlFormat
	{
		private const float TwipsPerUnit = 4.8f;

		private static string Twips(float units) { return ((int)Math.Round(units * 24.0 / 5.0)).ToString(CultureInfo.InvariantCulture); }
		private static float Units(string twips) { int v; return int.TryParse(twips, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? FromTwips(v) : 0f; }
		private static float FromTwips(long twips) { return (float)(twips * 5.0 / 24.0); }
		private static string Hex(Color c) { return c.IsEmpty ? "auto" : string.Format("{0:X2}{1:X2}{2:X2}", c.R, c.G, c.B); }
		private static Color? FromHex(string s)
		{
			if (string.IsNullOrEmpty(s)) return null;
			if (s == "auto") return Color.Empty;
			int v;
			return int.TryParse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v) ? Color.FromArgb(255, (v >> 16) & 255, (v >> 8) & 255, v & 255) : (Color?)null;
		}

		#region Save

		public static void Save(Document document, Stream stream)
		{
			var memory = new MemoryStream();
			using (Pkg.WordprocessingDocument package = Pkg.WordprocessingDocument.Create(memory, OX.WordprocessingDocumentType.Document))
			{
				Pkg.MainDocumentPart main = package.AddMainDocumentPart();
				Pkg.StyleDefinitionsPart stylesPart = main.AddNewPart<Pkg.StyleDefinitionsPart>();
				stylesPart.Styles = WriteStyles(document);
				if (document.NumberingLists.Count > 0)
				{
					Pkg.NumberingDefinitionsPart numberingPart = main.AddNewPart<Pkg.NumberingDefinitionsPart>();
					numberingPart.Numbering = WriteNumbering(document);
				}
				// No pages are laid out here, so page fields hold 1: Word is asked to update the fields on open.
				if (document.mFields.Count > 0) main.AddNewPart<Pkg.DocumentSettingsPart>().Settings = new W.Settings(new W.UpdateFieldsOnOpen { Val = true });
				var body = new W.Body();
				// Each section but the last ends in a paragraph whose properties carry its settings.
				var breaks = new Dictionary<NativeParagraph, W.SectionProperties>();
				for (int i = 1; i < document.mSections.Count; i++)
				{
					int first = document.mSections[i].mFirstParagraph == null ? -1 : document.IndexOf(document.mSections[i].mFirstParagraph);
					if (first > 0) breaks[document.mParagraphs[first - 1]] = WriteSection(document.mSections[i - 1], main);
				}
				WriteBlocks(document, main, body, breaks);
				body.Append(WriteSection(document.mSections[document.mSections.Count - 1], main));
				main.Document = new W.Document(body);
			}
			memory.Position = 0;
			memory.CopyTo(stream);
		}

		private static W.SectionProperties WriteSection(Section section, Pkg.MainDocumentPart main)
		{
			var sectPr = new W.SectionProperties();
			foreach (KeyValuePair<HeaderFooterType, SubDocument> pair in section.mHeaders)
			{
				Pkg.HeaderPart part = main.AddNewPart<Pkg.HeaderPart>();
				var header = new W.Header();
				WriteBlocks(pair.Value, part, header, null);
				part.Header = header;
				sectPr.Append(new W.HeaderReference { Id = main.GetIdOfPart(part), Type = HeaderFooterKind(pair.Key) });
			}
			foreach (KeyValuePair<HeaderFooterType, SubDocument> pair in section.mFooters)
			{
				Pkg.FooterPart part = main.AddNewPart<Pkg.FooterPart>();
				var footer = new W.Footer();
				WriteBlocks(pair.Value, part, footer, null);
				part.Footer = footer;
				sectPr.Append(new W.FooterReference { Id = main.GetIdOfPart(part), Type = HeaderFooterKind(pair.Key) });
			}
			sectPr.Append(new W.SectionType { Val = section.StartType == SectionStartType.Continuous ? W.SectionMarkValues.Continuous : section.StartType == SectionStartType.OddPage ? W.SectionMarkValues.OddPage : section.StartType == SectionStartType.EvenPage ? W.SectionMarkValues.EvenPage : section.StartType == SectionStartType.Column ? W.SectionMarkValues.NextColumn : W.SectionMarkValues.NextPage });
			sectPr.Append(new W.PageSize { Width = (OX.UInt32Value)(uint)Math.Round(section.Page.Width * TwipsPerUnit), Height = (OX.UInt32Value)(uint)Math.Round(section.Page.Height * TwipsPerUnit), Orient = section.Page.Landscape ? W.PageOrientationValues.Landscape : W.PageOrientationValues.Portrait });
			sectPr.Append(new W.PageMargin
			{
				Left = (OX.UInt32Value)(uint)Math.Round(section.Margins.Left * TwipsPerUnit), Right = (OX.UInt32Value)(uint)Math.Round(section.Margins.Right * TwipsPerUnit),
				Top = (int)Math.Round(section.Margins.Top * TwipsPerUnit), Bottom = (int)Math.Round(section.Margins.Bottom * TwipsPerUnit),
				Header = (OX.UInt32Value)(uint)Math.Round(section.Margins.HeaderOffset * TwipsPerUnit), Footer = (OX.UInt32Value)(uint)Math.Round(section.Margins.FooterOffset * TwipsPerUnit)
			});
			if (section.DifferentFirstPage) sectPr.Append(new W.TitlePage());
			return sectPr;
		}

		private static W.HeaderFooterValues HeaderFooterKind(HeaderFooterType type)
		{
			return type == HeaderFooterType.First ? W.HeaderFooterValues.First : type == HeaderFooterType.Even ? W.HeaderFooterValues.Even : W.HeaderFooterValues.Default;
		}

		private static HeaderFooterType HeaderFooterKind(OX.EnumValue<W.HeaderFooterValues> type)
		{
			string t = type == null ? "default" : type.InnerText;
			return t == "first" ? HeaderFooterType.First : t == "even" ? HeaderFooterType.Even : HeaderFooterType.Primary;
		}

		private static W.Styles WriteStyles(Document document)
		{
			var styles = new W.Styles();
			styles.Append(new W.DocDefaults(new W.RunPropertiesDefault(new W.RunPropertiesBaseStyle(RunProps(document.mDefaultCharFormat, null).ChildElements.Select(e => e.CloneNode(true)).ToArray()))));
			int id = 0;
			var ids = new Dictionary<object, string>();
			foreach (ParagraphStyle s in document.ParagraphStyles.mItems) ids[s] = "P" + (id++);
			foreach (CharacterStyle s in document.CharacterStyles.mItems) ids[s] = "C" + (id++);
			foreach (ParagraphStyle s in document.ParagraphStyles.mItems)
			{
				var style = new W.Style { Type = W.StyleValues.Paragraph, StyleId = ids[s] };
				style.Append(new W.StyleName { Val = s.Name });
				if (s.Parent != null && ids.ContainsKey(s.Parent)) style.Append(new W.BasedOn { Val = ids[s.Parent] });
				if (s.NextStyle != null && ids.ContainsKey(s.NextStyle)) style.Append(new W.NextParagraphStyle { Val = ids[s.NextStyle] });
				if (s.LinkedStyle != null && ids.ContainsKey(s.LinkedStyle)) style.Append(new W.LinkedStyle { Val = ids[s.LinkedStyle] });
				style.Append(new W.StyleParagraphProperties(ParaProps(s.mParaFormat, null, s.NumberingListIndex, s.ListLevelIndex).ChildElements.Select(e => e.CloneNode(true)).ToArray()));
				CharFormat own = s.mCharFormat.Clone();
				if (s.LinkedStyle != null) own.Inherit(s.LinkedStyle.mFormat);
				style.Append(new W.StyleRunProperties(RunProps(own, null).ChildElements.Select(e => e.CloneNode(true)).ToArray()));
				styles.Append(style);
			}
			foreach (CharacterStyle s in document.CharacterStyles.mItems)
			{
				var style = new W.Style { Type = W.StyleValues.Character, StyleId = ids[s] };
				style.Append(new W.StyleName { Val = s.Name });
				if (s.Parent != null && ids.ContainsKey(s.Parent)) style.Append(new W.BasedOn { Val = ids[s.Parent] });
				if (s.LinkedStyle != null && ids.ContainsKey(s.LinkedStyle)) style.Append(new W.LinkedStyle { Val = ids[s.LinkedStyle] });
				style.Append(new W.StyleRunProperties(RunProps(s.mFormat, null).ChildElements.Select(e => e.CloneNode(true)).ToArray()));
				styles.Append(style);
			}
			return styles;
		}

		private static W.Numbering WriteNumbering(Document document)
		{
			var numbering = new W.Numbering();
			foreach (NativeAbstractNumberingList list in document.AbstractNumberingLists.mItems)
			{
				var abs = new W.AbstractNum { AbstractNumberId = list.Index };
				abs.Append(new W.MultiLevelType { Val = list.NumberingType == NumberingType.MultiLevel ? W.MultiLevelValues.Multilevel : W.MultiLevelValues.SingleLevel });
				for (int i = 0; i < list.Levels.Count; i++) abs.Append(WriteLevel(list.Levels[i], i, list.NumberingType == NumberingType.Bullet));
				numbering.Append(abs);
			}
			foreach (NumberingList list in document.NumberingLists.mItems)
			{
				var num = new W.NumberingInstance { NumberID = list.Index + 1 };
				num.Append(new W.AbstractNumId { Val = list.AbstractNumberingListIndex });
				for (int i = 0; i < list.Levels.Count; i++)
				{
					var over = new W.LevelOverride { LevelIndex = i };
					if (list.Levels[i].OverrideStart) over.Append(new W.StartOverrideNumberingValue { Val = list.Levels[i].NewStart });
					over.Append(WriteLevel(list.Levels[i], i, list.NumberingType == NumberingType.Bullet));
					num.Append(over);
				}
				numbering.Append(num);
			}
			return numbering;
		}

		private static readonly string[] FormatNames = { "decimal", "lowerLetter", "upperLetter", "lowerRoman", "upperRoman", "bullet", "none" };

		/// <summary>The levels of a bullet list are written as bullets, which is how reading knows the list again.</summary>
		private static W.Level WriteLevel(ListLevel level, int index, bool bulletList)
		{
			var l = new W.Level { LevelIndex = index };
			l.Append(new W.StartNumberingValue { Val = level.Start });
			l.Append(new W.NumberingFormat { Val = new OX.EnumValue<W.NumberFormatValues>(new W.NumberFormatValues(FormatNames[bulletList ? (int)NumberingFormat.Bullet : (int)level.NumberingFormat])) });
			if (level.SuppressRestart) l.Append(new W.LevelRestart { Val = 0 });
			if (level.ConvertPreviousLevelNumberingToDecimal) l.Append(new W.IsLegalNumberingStyle());
			l.Append(new W.LevelSuffix { Val = level.Separator == ' ' ? W.LevelSuffixValues.Space : level.Separator == '\0' ? W.LevelSuffixValues.Nothing : W.LevelSuffixValues.Tab });
			l.Append(new W.LevelText { Val = ToLevelText(level.DisplayFormatString ?? "") });
			float hanging = level.ParagraphProperties.FirstLineIndentType == ParagraphFirstLineIndent.Hanging ? level.ParagraphProperties.FirstLineIndent : 0;
			float first = level.ParagraphProperties.FirstLineIndentType == ParagraphFirstLineIndent.Indented ? level.ParagraphProperties.FirstLineIndent : 0;
			var ind = new W.Indentation { Left = Twips(level.ParagraphProperties.LeftIndent) };
			if (hanging != 0) ind.Hanging = Twips(hanging);
			if (first != 0) ind.FirstLine = Twips(first);
			l.Append(new W.PreviousParagraphProperties(ind));
			CharFormat bullet = ((StyleCharacterProperties)level.CharacterProperties).mFormat;
			W.RunProperties rPr = RunProps(bullet, null);
			if (rPr.HasChildren) l.Append(new W.NumberingSymbolRunProperties(rPr.ChildElements.Select(e => e.CloneNode(true)).ToArray()));
			return l;
		}

		private static string ToLevelText(string format)
		{
			for (int i = 0; i < 9; i++) format = format.Replace("{" + i + "}", "%" + (i + 1));
			return format;
		}

		private static string FromLevelText(string text)
		{
			for (int i = 0; i < 9; i++) text = text.Replace("%" + (i + 1), "{" + i + "}");
			return text;
		}

		private static void WriteBlocks(SubDocument document, Pkg.OpenXmlPart part, OX.OpenXmlElement body, Dictionary<NativeParagraph, W.SectionProperties> breaks)
		{
			// Runs are split where links and bookmarks start and end, so each run lies wholly in or out of them.
			foreach (Hyperlink link in document.mHyperlinks) { document.IsolateRuns(link.Range.Start.ToInt(), link.Range.End.ToInt()); }
			foreach (Bookmark mark in document.mBookmarks) { document.IsolateRuns(mark.Range.Start.ToInt(), mark.Range.End.ToInt()); }
			int bookmarkId = 0;
			var bookmarkIds = document.mBookmarks.ToDictionary(m => m, m => bookmarkId++);
			// Runs between a field's start and separator hold its code, written as w:instrText.
			var codeRuns = new HashSet<TextRun>();
			var open = new Stack<bool>();
			foreach (TextRun r in document.mParagraphs.SelectMany(x => x.mRuns))
			{
				if (r.Mark == FieldMark.Start) open.Push(true);
				else if (r.Mark == FieldMark.Separator && open.Count > 0) { open.Pop(); open.Push(false); }
				else if (r.Mark == FieldMark.End && open.Count > 0) open.Pop();
				else if (open.Count > 0 && open.Peek()) codeRuns.Add(r);
			}
			var styleIds = new Dictionary<object, string>();
			int id = 0;
			foreach (ParagraphStyle s in document.Main.ParagraphStyles.mItems) styleIds[s] = "P" + (id++);
			foreach (CharacterStyle s in document.Main.CharacterStyles.mItems) styleIds[s] = "C" + (id++);
			Table currentTable = null;
			W.Table table = null;
			W.TableRow row = null;
			TableRow currentRow = null;
			W.TableCell cell = null;
			TableCell currentCell = null;
			foreach (NativeParagraph p in document.mParagraphs)
			{
				OX.OpenXmlElement container = body;
				if (p.mCell != null)
				{
					if (p.mCell.Table != currentTable)
					{
						currentTable = p.mCell.Table;
						table = WriteTable(currentTable);
						table.Append(WriteGrid(currentTable));
						body.Append(table);
						currentRow = null;
					}
					if (p.mCell.mRow != currentRow)
					{
						currentRow = p.mCell.mRow;
						row = new W.TableRow();
						var trPr = new W.TableRowProperties();
						if (currentRow.mCantSplit) trPr.Append(new W.CantSplit());
						if (currentRow.mHeader) trPr.Append(new W.TableHeader());
						if (currentRow.HeightType != HeightType.Auto) trPr.Append(new W.TableRowHeight { Val = (OX.UInt32Value)(uint)Math.Round(currentRow.Height * TwipsPerUnit), HeightType = currentRow.HeightType == HeightType.Exact ? W.HeightRuleValues.Exact : W.HeightRuleValues.AtLeast });
						row.Append(trPr);
						table.Append(row);
						currentCell = null;
					}
					if (p.mCell != currentCell)
					{
						currentCell = p.mCell;
						cell = WriteCell(currentCell);
						row.Append(cell);
					}
					container = cell;
				}
				else currentTable = null;
				W.Paragraph written = WriteParagraph(document, part, p, styleIds, bookmarkIds, codeRuns);
				W.SectionProperties sectPr;
				if (breaks != null && breaks.TryGetValue(p, out sectPr)) written.ParagraphProperties.Append(sectPr);
				container.Append(written);
			}
		}

		private static W.TableBorders WriteTableBorders(TableBorders b)
		{
			return new W.TableBorders(Border(new W.TopBorder(), b.Top), Border(new W.LeftBorder(), b.Left), Border(new W.BottomBorder(), b.Bottom), Border(new W.RightBorder(), b.Right),
				Border(new W.InsideHorizontalBorder(), b.InsideHorizontalBorder), Border(new W.InsideVerticalBorder(), b.InsideVerticalBorder));
		}

		private static readonly string[] BorderNames = { "none", "single", "thick", "double", "dotted", "dashed", "dotDash", "dotDotDash", "triple", "thinThickSmallGap", "thickThinSmallGap", "thinThickThinSmallGap", "thinThickMediumGap", "thickThinMediumGap", "thinThickThinMediumGap", "thinThickLargeGap", "thickThinLargeGap", "thinThickThinLargeGap", "wave", "doubleWave", "dashSmallGap", "dashDotStroked", "threeDEmboss", "threeDEngrave", "outset", "inset", "nil" };

		private static T Border<T>(T element, TableBorder border) where T : W.BorderType
		{
			int style = (int)border.LineStyle;
			element.Val = new OX.EnumValue<W.BorderValues>(new W.BorderValues(DevExpress.XtraRichEdit.Export.OpenXml.WordProcessingMLBaseExporter.BorderName((DevExpress.XtraRichEdit.Model.BorderLineStyle)style, style >= 0 && style < BorderNames.Length ? BorderNames[style] : "nil")));
			element.Color = Hex(border.LineColor);
			element.Size = (OX.UInt32Value)(uint)Math.Round(border.LineThickness * 8);
			return element;
		}

		private static void ReadBorder(W.BorderType element, TableBorder border)
		{
			if (element == null) return;
			string val = element.Val != null ? element.Val.InnerText : "nil";
			int index = Array.IndexOf(BorderNames, val);
			border.LineStyle = index >= 0 ? (TableBorderLineStyle)index : TableBorderLineStyle.Single;
			border.LineColor = FromHex(element.Color != null ? element.Color.Value : null) ?? Color.Empty;
			if (element.Size != null) border.LineThickness = element.Size.Value / 8f;
		}

		private static W.TableWidthUnitValues WidthUnit(WidthType type) { return type == WidthType.Fixed ? W.TableWidthUnitValues.Dxa : type == WidthType.FiftiethsOfPercent ? W.TableWidthUnitValues.Pct : type == WidthType.None ? W.TableWidthUnitValues.Nil : W.TableWidthUnitValues.Auto; }

		private static string WidthValue(WidthType type, float width) { return type == WidthType.Fixed ? Twips(width) : ((int)Math.Round(width)).ToString(CultureInfo.InvariantCulture); }

		private static void ReadWidth(W.TableWidthType w, Action<WidthType, float> set)
		{
			if (w == null) return;
			string unit = w.Type != null ? w.Type.InnerText : "auto";
			WidthType type = unit == "dxa" ? WidthType.Fixed : unit == "pct" ? WidthType.FiftiethsOfPercent : unit == "nil" ? WidthType.None : WidthType.Auto;
			float value = type == WidthType.Fixed ? Units(w.Width) : w.Width != null ? float.Parse(w.Width.Value.TrimEnd('%'), CultureInfo.InvariantCulture) : 0f;
			set(type, value);
		}

		/// <summary>The column grid: as many columns as the widest row spans, equal shares of the fixed or page width.</summary>
		private static W.TableGrid WriteGrid(Table t)
		{
			int columns = Math.Max(1, t.mRows.Count == 0 ? 1 : t.mRows.Max(r => r.mCells.Sum(c => Math.Max(1, c.mColumnSpan))));
			float width = t.PreferredWidthType == WidthType.Fixed && t.PreferredWidth > 0 ? t.PreferredWidth : 1950f;
			var grid = new W.TableGrid();
			for (int i = 0; i < columns; i++) grid.Append(new W.GridColumn { Width = Twips(width / columns) });
			return grid;
		}

		private static W.Table WriteTable(Table t)
		{
			var tblPr = new W.TableProperties();
			tblPr.Append(new W.TableWidth { Type = WidthUnit(t.PreferredWidthType), Width = WidthValue(t.PreferredWidthType, t.PreferredWidth) });
			tblPr.Append(new W.TableJustification { Val = t.TableAlignment == TableRowAlignment.Center ? W.TableRowAlignmentValues.Center : t.TableAlignment == TableRowAlignment.Right ? W.TableRowAlignmentValues.Right : W.TableRowAlignmentValues.Left });
			if (t.TableCellSpacing != 0) tblPr.Append(new W.TableCellSpacing { Type = W.TableWidthUnitValues.Dxa, Width = Twips(t.TableCellSpacing) });
			tblPr.Append(new W.TableIndentation { Type = W.TableWidthUnitValues.Dxa, Width = (int)Math.Round(t.Indent * TwipsPerUnit) });
			tblPr.Append(WriteTableBorders(t.Borders));
			if (!t.TableBackgroundColor.IsEmpty) tblPr.Append(new W.Shading { Val = W.ShadingPatternValues.Clear, Fill = Hex(t.TableBackgroundColor) });
			tblPr.Append(new W.TableLayout { Type = t.TableLayout == TableLayoutType.Fixed ? W.TableLayoutValues.Fixed : W.TableLayoutValues.Autofit });
			tblPr.Append(new W.TableCellMarginDefault(new W.TopMargin { Type = W.TableWidthUnitValues.Dxa, Width = Twips(t.TopPadding) }, new W.TableCellLeftMargin { Type = W.TableWidthValues.Dxa, Width = (short)Math.Round(t.LeftPadding * TwipsPerUnit) },
				new W.BottomMargin { Type = W.TableWidthUnitValues.Dxa, Width = Twips(t.BottomPadding) }, new W.TableCellRightMargin { Type = W.TableWidthValues.Dxa, Width = (short)Math.Round(t.RightPadding * TwipsPerUnit) }));
			return new W.Table(tblPr);
		}

		private static W.TableCell WriteCell(TableCell c)
		{
			var tcPr = new W.TableCellProperties();
			tcPr.Append(new W.TableCellWidth { Type = WidthUnit(c.PreferredWidthType), Width = WidthValue(c.PreferredWidthType, c.PreferredWidth) });
			if (c.mColumnSpan > 1) tcPr.Append(new W.GridSpan { Val = c.mColumnSpan });
			if (c.mVerticalMerging != Model.MergingState.None) tcPr.Append(new W.VerticalMerge { Val = c.mVerticalMerging == Model.MergingState.Restart ? W.MergedCellValues.Restart : W.MergedCellValues.Continue });
			tcPr.Append(new W.TableCellBorders(Border(new W.TopBorder(), c.Borders.Top), Border(new W.LeftBorder(), c.Borders.Left), Border(new W.BottomBorder(), c.Borders.Bottom), Border(new W.RightBorder(), c.Borders.Right)));
			if (c.mUseBackgroundColor) tcPr.Append(new W.Shading { Val = W.ShadingPatternValues.Clear, Fill = Hex(c.BackgroundColor) });
			if (!c.WordWrap) tcPr.Append(new W.NoWrap());
			var mar = new W.TableCellMargin();
			if (c.mUseTopMargin) mar.Append(new W.TopMargin { Type = W.TableWidthUnitValues.Dxa, Width = Twips(c.TopPadding) });
			if (c.mUseLeftMargin) mar.Append(new W.LeftMargin { Type = W.TableWidthUnitValues.Dxa, Width = Twips(c.LeftPadding) });
			if (c.mUseBottomMargin) mar.Append(new W.BottomMargin { Type = W.TableWidthUnitValues.Dxa, Width = Twips(c.BottomPadding) });
			if (c.mUseRightMargin) mar.Append(new W.RightMargin { Type = W.TableWidthUnitValues.Dxa, Width = Twips(c.RightPadding) });
			if (mar.HasChildren) tcPr.Append(mar);
			if (c.mFitText) tcPr.Append(new W.TableCellFitText());
			tcPr.Append(new W.TableCellVerticalAlignment { Val = c.VerticalAlignment == TableCellVerticalAlignment.Center ? W.TableVerticalAlignmentValues.Center : c.VerticalAlignment == TableCellVerticalAlignment.Bottom ? W.TableVerticalAlignmentValues.Bottom : W.TableVerticalAlignmentValues.Top });
			return new W.TableCell(tcPr);
		}

		private static W.ParagraphProperties ParaProps(ParaFormat f, string styleId, int listIndex, int listLevel)
		{
			var pPr = new W.ParagraphProperties();
			if (styleId != null) pPr.Append(new W.ParagraphStyleId { Val = styleId });
			if (listIndex >= 0) pPr.Append(new W.NumberingProperties(new W.NumberingLevelReference { Val = listLevel }, new W.NumberingId { Val = listIndex + 1 }));
			if (f.SuppressLineNumbers.HasValue) pPr.Append(new W.SuppressLineNumbers { Val = f.SuppressLineNumbers.Value });
			if (f.Tabs != null && f.Tabs.Count > 0)
			{
				var tabs = new W.Tabs();
				foreach (TabInfo tab in f.Tabs)
					tabs.Append(new W.TabStop
					{
						Position = (int)Math.Round(tab.Position * TwipsPerUnit),
						Val = tab.Deleted ? W.TabStopValues.Clear : tab.Alignment == TabAlignmentType.Center ? W.TabStopValues.Center : tab.Alignment == TabAlignmentType.Right ? W.TabStopValues.Right : tab.Alignment == TabAlignmentType.Decimal ? W.TabStopValues.Decimal : W.TabStopValues.Left,
						Leader = tab.Leader == TabLeaderType.Dots ? W.TabStopLeaderCharValues.Dot : tab.Leader == TabLeaderType.Hyphens ? W.TabStopLeaderCharValues.Hyphen : tab.Leader == TabLeaderType.Underline ? W.TabStopLeaderCharValues.Underscore : tab.Leader == TabLeaderType.ThickLine ? W.TabStopLeaderCharValues.Heavy : tab.Leader == TabLeaderType.MiddleDots ? W.TabStopLeaderCharValues.MiddleDot : W.TabStopLeaderCharValues.None
					});
				pPr.Append(tabs);
			}
			if (f.SuppressHyphenation.HasValue) pPr.Append(new W.SuppressAutoHyphens { Val = f.SuppressHyphenation.Value });
			if (f.SpacingBefore.HasValue || f.SpacingAfter.HasValue || f.LineSpacingType.HasValue)
			{
				var sp = new W.SpacingBetweenLines();
				if (f.SpacingBefore.HasValue) sp.Before = Twips(f.SpacingBefore.Value);
				if (f.SpacingAfter.HasValue) sp.After = Twips(f.SpacingAfter.Value);
				if (f.LineSpacingType.HasValue)
				{
					ParagraphLineSpacing t = f.LineSpacingType.Value;
					if (t == ParagraphLineSpacing.Exactly || t == ParagraphLineSpacing.AtLeast)
					{
						sp.LineRule = t == ParagraphLineSpacing.Exactly ? W.LineSpacingRuleValues.Exact : W.LineSpacingRuleValues.AtLeast;
						sp.Line = Twips(f.LineSpacing ?? 0);
					}
					else
					{
						float m = t == ParagraphLineSpacing.Single ? 1f : t == ParagraphLineSpacing.Sesquialteral ? 1.5f : t == ParagraphLineSpacing.Double ? 2f : (f.LineSpacingMultiplier ?? 1f);
						sp.LineRule = W.LineSpacingRuleValues.Auto;
						sp.Line = ((int)Math.Round(m * 240)).ToString(CultureInfo.InvariantCulture);
					}
				}
				pPr.Append(sp);
			}
			if (f.LeftIndent.HasValue || f.RightIndent.HasValue || f.FirstLineIndentType.HasValue)
			{
				var ind = new W.Indentation();
				if (f.LeftIndent.HasValue) ind.Left = Twips(f.LeftIndent.Value);
				if (f.RightIndent.HasValue) ind.Right = Twips(f.RightIndent.Value);
				if (f.FirstLineIndentType == ParagraphFirstLineIndent.Hanging) ind.Hanging = Twips(f.FirstLineIndent ?? 0);
				else if (f.FirstLineIndentType == ParagraphFirstLineIndent.Indented) ind.FirstLine = Twips(f.FirstLineIndent ?? 0);
				else if (f.FirstLineIndentType == ParagraphFirstLineIndent.None) ind.FirstLine = "0";
				pPr.Append(ind);
			}
			if (f.Alignment.HasValue) pPr.Append(new W.Justification { Val = f.Alignment == ParagraphAlignment.Center ? W.JustificationValues.Center : f.Alignment == ParagraphAlignment.Right ? W.JustificationValues.Right : f.Alignment == ParagraphAlignment.Justify ? W.JustificationValues.Both : W.JustificationValues.Left });
			if (f.OutlineLevel.HasValue && f.OutlineLevel.Value > 0) pPr.Append(new W.OutlineLevel { Val = f.OutlineLevel.Value - 1 });
			return pPr;
		}

		private static W.RunProperties RunProps(CharFormat f, string styleId)
		{
			var rPr = new W.RunProperties();
			if (styleId != null) rPr.Append(new W.RunStyle { Val = styleId });
			if (f.FontName != null) rPr.Append(new W.RunFonts { Ascii = f.FontName, HighAnsi = f.FontName, ComplexScript = f.FontName });
			if (f.Bold.HasValue) rPr.Append(new W.Bold { Val = f.Bold.Value });
			if (f.Italic.HasValue) rPr.Append(new W.Italic { Val = f.Italic.Value });
			if (f.AllCaps.HasValue) rPr.Append(new W.Caps { Val = f.AllCaps.Value });
			if (f.Strikeout.HasValue) { rPr.Append(new W.Strike { Val = f.Strikeout == StrikeoutType.Single }); rPr.Append(new W.DoubleStrike { Val = f.Strikeout == StrikeoutType.Double }); }
			if (f.Hidden.HasValue) rPr.Append(new W.Vanish { Val = f.Hidden.Value });
			if (f.ForeColor.HasValue) rPr.Append(new W.Color { Val = Hex(f.ForeColor.Value) });
			if (f.FontSize.HasValue) rPr.Append(new W.FontSize { Val = ((int)Math.Round(f.FontSize.Value * 2)).ToString(CultureInfo.InvariantCulture) });
			if (f.Underline.HasValue)
			{
				var u = new W.Underline { Val = new OX.EnumValue<W.UnderlineValues>(new W.UnderlineValues(UnderlineName(f.Underline.Value))) };
				if (f.UnderlineColor.HasValue && !f.UnderlineColor.Value.IsEmpty) u.Color = Hex(f.UnderlineColor.Value);
				rPr.Append(u);
			}
			if (f.BackColor.HasValue) rPr.Append(new W.Shading { Val = W.ShadingPatternValues.Clear, Fill = Hex(f.BackColor.Value) });
			if (f.Subscript == true || f.Superscript == true) rPr.Append(new W.VerticalTextAlignment { Val = f.Subscript == true ? W.VerticalPositionValues.Subscript : W.VerticalPositionValues.Superscript });
			else if (f.Subscript.HasValue || f.Superscript.HasValue) rPr.Append(new W.VerticalTextAlignment { Val = W.VerticalPositionValues.Baseline });
			return rPr;
		}

		private static readonly string[] UnderlineNames = { "none", "single", "double", "thick", "dotted", "dottedHeavy", "dash", "dashedHeavy", "dotDash", "dashDotHeavy", "dotDotDash", "dashDotDotHeavy", "wave", "wavyHeavy", "wavyDouble", "dashLong", "dashLongHeavy", "dash" };
		private static string UnderlineName(UnderlineType u) { int i = (int)u; return i >= 0 && i < UnderlineNames.Length ? UnderlineNames[i] : "single"; }

		private static W.Paragraph WriteParagraph(SubDocument document, Pkg.OpenXmlPart part, NativeParagraph p, Dictionary<object, string> styleIds, Dictionary<Bookmark, int> bookmarkIds, HashSet<TextRun> codeRuns)
		{
			var para = new W.Paragraph();
			para.Append(ParaProps(p.mFormat, p.mStyle != null && styleIds.ContainsKey(p.mStyle) ? styleIds[p.mStyle] : null, p.mListIndex, p.mListLevel));
			int pos = p.Start;
			Hyperlink currentLink = null;
			W.Hyperlink linkElement = null;
			for (int index = 0; index <= p.mRuns.Count; index++)
			{
				foreach (KeyValuePair<Bookmark, int> mark in bookmarkIds)
				{
					if (mark.Key.Range.End.ToInt() == pos && mark.Key.Range.Length > 0) para.Append(new W.BookmarkEnd { Id = mark.Value.ToString(CultureInfo.InvariantCulture) });
					if (mark.Key.Range.Start.ToInt() == pos) para.Append(new W.BookmarkStart { Id = mark.Value.ToString(CultureInfo.InvariantCulture), Name = mark.Key.Name });
					if (mark.Key.Range.Start.ToInt() == pos && mark.Key.Range.Length == 0) para.Append(new W.BookmarkEnd { Id = mark.Value.ToString(CultureInfo.InvariantCulture) });
				}
				if (index == p.mRuns.Count) break;
				TextRun run = p.mRuns[index];
				if (run.Length == 0) continue;
				Hyperlink link = document.mHyperlinks.FirstOrDefault(h => h.Range.Start.ToInt() <= pos && h.Range.End.ToInt() > pos);
				if (link != currentLink)
				{
					currentLink = link;
					linkElement = null;
					if (link != null)
					{
						linkElement = new W.Hyperlink();
						if (!string.IsNullOrEmpty(link.NavigateUri))
						{
							Uri uri;
							if (Uri.TryCreate(link.NavigateUri, UriKind.RelativeOrAbsolute, out uri)) linkElement.Id = part.AddHyperlinkRelationship(uri, uri.IsAbsoluteUri).Id;
						}
						if (!string.IsNullOrEmpty(link.Anchor)) linkElement.Anchor = link.Anchor;
						if (!string.IsNullOrEmpty(link.ToolTip)) linkElement.Tooltip = link.ToolTip;
						if (!string.IsNullOrEmpty(link.Target)) linkElement.TargetFrame = link.Target;
						para.Append(linkElement);
					}
				}
				W.Run r = WriteRun(run, styleIds, part, codeRuns.Contains(run));
				if (linkElement != null) linkElement.Append(r); else para.Append(r);
				pos += run.Length;
			}
			return para;
		}

		private static W.Run WriteRun(TextRun run, Dictionary<object, string> styleIds, Pkg.OpenXmlPart part, bool code)
		{
			var r = new W.Run(RunProps(run.Format, run.Style != null && styleIds.ContainsKey(run.Style) ? styleIds[run.Style] : null));
			if (run.Mark != FieldMark.None)
			{
				r.Append(new W.FieldChar { FieldCharType = run.Mark == FieldMark.Start ? W.FieldCharValues.Begin : run.Mark == FieldMark.Separator ? W.FieldCharValues.Separate : W.FieldCharValues.End });
			}
			else if (run.Image != null)
			{
				r.Append(WriteImage(run.Image, part));
			}
			else
			{
				int start = 0;
				for (int i = 0; i <= run.Text.Length; i++)
				{
					if (i == run.Text.Length || run.Text[i] == '\t' || run.Text[i] == '\f')
					{
						if (i > start) r.Append(code ? (OX.OpenXmlElement)new W.FieldCode { Text = run.Text.Substring(start, i - start), Space = OX.SpaceProcessingModeValues.Preserve } : new W.Text { Text = run.Text.Substring(start, i - start), Space = OX.SpaceProcessingModeValues.Preserve });
						if (i < run.Text.Length) r.Append(run.Text[i] == '\t' ? (OX.OpenXmlElement)new W.TabChar() : new W.Break { Type = W.BreakValues.Page });
						start = i + 1;
					}
				}
			}
			return r;
		}

		private static uint sImageId;

		/// <summary>An inline picture: the image as a PNG part, its shown size (document units x 3048 = EMU) in the extent.</summary>
		private static W.Drawing WriteImage(DocumentImage image, Pkg.OpenXmlPart part)
		{
			Pkg.ImagePart imagePart = part is Pkg.MainDocumentPart ? ((Pkg.MainDocumentPart)part).AddImagePart(Pkg.ImagePartType.Png)
				: part is Pkg.HeaderPart ? ((Pkg.HeaderPart)part).AddImagePart(Pkg.ImagePartType.Png) : ((Pkg.FooterPart)part).AddImagePart(Pkg.ImagePartType.Png);
			using (var stream = new MemoryStream())
			{
				if (image.Image.NativeImage != null) image.Image.NativeImage.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
				else new Bitmap(1, 1).Save(stream, System.Drawing.Imaging.ImageFormat.Png);
				stream.Position = 0;
				imagePart.FeedData(stream);
			}
			string relId = part.GetIdOfPart(imagePart);
			SizeF size = image.Size;
			long cx = Math.Max(1L, (long)Math.Round(size.Width * 3048)), cy = Math.Max(1L, (long)Math.Round(size.Height * 3048));
			uint id = ++sImageId;
			var graphic = new A.Graphic(
				new A.GraphicData(
					new PIC.Picture(
						new PIC.NonVisualPictureProperties(
							new PIC.NonVisualDrawingProperties { Id = id, Name = "Picture " + id },
							new PIC.NonVisualPictureDrawingProperties()),
						new PIC.BlipFill(
							new A.Blip { Embed = relId },
							new A.Stretch(new A.FillRectangle())),
						new PIC.ShapeProperties(
							new A.Transform2D(new A.Offset { X = 0L, Y = 0L }, new A.Extents { Cx = cx, Cy = cy }),
							new A.PresetGeometry(new A.AdjustValueList()) { Preset = A.ShapeTypeValues.Rectangle })))
				{ Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture" });
			return new W.Drawing(new WP.Inline(
				new WP.Extent { Cx = cx, Cy = cy },
				new WP.EffectExtent { LeftEdge = 0L, TopEdge = 0L, RightEdge = 0L, BottomEdge = 0L },
				new WP.DocProperties { Id = id, Name = "Picture " + id },
				new WP.NonVisualGraphicFrameDrawingProperties(new A.GraphicFrameLocks { NoChangeAspect = true }),
				graphic) { DistanceFromTop = 0U, DistanceFromBottom = 0U, DistanceFromLeft = 0U, DistanceFromRight = 0U });
		}

		/// <summary>Reads an inline picture back: the image from its part, the scale from the extent over the image's own size.</summary>
		private static DocumentImage ReadImage(SubDocument document, W.Drawing drawing, Pkg.OpenXmlPart part)
		{
			var blip = drawing.Descendants<A.Blip>().FirstOrDefault();
			if (blip == null || blip.Embed == null) return null;
			Image bitmap = null;
			var imagePart = part.GetPartById(blip.Embed.Value) as Pkg.ImagePart;
			if (imagePart != null)
			{
				var memory = new MemoryStream();
				using (Stream stream = imagePart.GetStream()) stream.CopyTo(memory);
				memory.Position = 0;
				try { bitmap = Image.FromStream(memory); } catch (ArgumentException) { }
			}
			var image = new DocumentImage(document, new Utils.RichEditImage(bitmap));
			var extent = drawing.Descendants<WP.Extent>().FirstOrDefault();
			SizeF original = image.OriginalSize;
			if (extent != null && original.Width > 0 && original.Height > 0)
			{
				image.ScaleX = (float)Math.Round(extent.Cx.Value / 3048.0 / original.Width, 4);
				image.ScaleY = (float)Math.Round(extent.Cy.Value / 3048.0 / original.Height, 4);
			}
			return image;
		}

		#endregion

		#region Load

		/// <summary>Links and bookmarks met while reading, placed once the paragraphs are in.</summary>
		private class PendingMarks
		{
			public readonly List<Tuple<NativeParagraph, int, int, W.Hyperlink, Pkg.OpenXmlPart>> Links = new List<Tuple<NativeParagraph, int, int, W.Hyperlink, Pkg.OpenXmlPart>>();
			public readonly Dictionary<string, Tuple<string, NativeParagraph, int>> OpenBookmarks = new Dictionary<string, Tuple<string, NativeParagraph, int>>();
			public readonly List<Tuple<string, NativeParagraph, int, NativeParagraph, int>> Bookmarks = new List<Tuple<string, NativeParagraph, int, NativeParagraph, int>>();
		}

		private static int Offset(NativeParagraph p, int runCount) { int n = 0; for (int i = 0; i < runCount && i < p.mRuns.Count; i++) n += p.mRuns[i].Length; return p.Start + n; }

		public static void Load(Document document, Stream stream)
		{
			var memory = new MemoryStream();
			stream.CopyTo(memory);
			memory.Position = 0;
			using (Pkg.WordprocessingDocument package = Pkg.WordprocessingDocument.Open(memory, false))
			{
				Pkg.MainDocumentPart main = package.MainDocumentPart;
				var styles = new Dictionary<string, object>();
				if (main.StyleDefinitionsPart != null && main.StyleDefinitionsPart.Styles != null) ReadStyles(document, main.StyleDefinitionsPart.Styles, styles);
				if (main.NumberingDefinitionsPart != null && main.NumberingDefinitionsPart.Numbering != null) ReadNumbering(document, main.NumberingDefinitionsPart.Numbering);
				W.Body body = main.Document.Body;
				var sections = new List<Tuple<W.SectionProperties, int>>();
				ReadBlocks(document, main, body, styles, sections);
				W.SectionProperties last = body.Elements<W.SectionProperties>().FirstOrDefault();
				document.mSections.Clear();
				int firstParagraph = 0;
				foreach (Tuple<W.SectionProperties, int> pair in sections.Concat(new[] { Tuple.Create(last, document.mParagraphs.Count - 1) }))
				{
					var section = new Section(document) { mFirstParagraph = firstParagraph == 0 ? null : document.mParagraphs[firstParagraph] };
					if (pair.Item1 != null) ReadSection(document, main, pair.Item1, section, styles);
					document.mSections.Add(section);
					firstParagraph = pair.Item2 + 1;
					if (firstParagraph >= document.mParagraphs.Count) break;
				}
			}
			document.Changed();
		}

		private static void ReadBlocks(SubDocument document, Pkg.OpenXmlPart part, OX.OpenXmlElement container, Dictionary<string, object> styles, List<Tuple<W.SectionProperties, int>> sections)
		{
			var marks = new PendingMarks();
			document.mParagraphs.Clear();
			document.mTables.Clear();
			foreach (OX.OpenXmlElement element in container.ChildElements)
			{
				if (element is W.Paragraph)
				{
					var p = (W.Paragraph)element;
					document.mParagraphs.Add(ReadParagraph(document, part, p, styles, null, marks));
					W.SectionProperties sectPr = p.ParagraphProperties == null ? null : p.ParagraphProperties.GetFirstChild<W.SectionProperties>();
					if (sectPr != null && sections != null) sections.Add(Tuple.Create(sectPr, document.mParagraphs.Count - 1));
				}
				else if (element is W.Table) ReadTable(document, part, (W.Table)element, styles, marks);
			}
			if (document.mParagraphs.Count == 0 || document.mParagraphs[document.mParagraphs.Count - 1].mCell != null)
				document.mParagraphs.Add(new NativeParagraph(document) { mStyle = document.Main.ParagraphStyles.mItems.FirstOrDefault() });
			document.Changed();
			document.RebuildFields();
			document.mHyperlinks.Clear();
			foreach (var l in marks.Links)
			{
				int start = Offset(l.Item1, l.Item2), end = Offset(l.Item1, l.Item3);
				var link = new Hyperlink(document.CreateRange(start, end - start));
				if (l.Item4.Id != null && l.Item4.Id.Value != null)
				{
					Pkg.HyperlinkRelationship rel = l.Item5.HyperlinkRelationships.FirstOrDefault(r => r.Id == l.Item4.Id.Value);
					if (rel != null) link.NavigateUri = rel.Uri.OriginalString;
				}
				if (l.Item4.Anchor != null) link.Anchor = l.Item4.Anchor.Value;
				if (l.Item4.Tooltip != null) link.ToolTip = l.Item4.Tooltip.Value;
				if (l.Item4.TargetFrame != null) link.Target = l.Item4.TargetFrame.Value;
				document.mHyperlinks.Add(link);
			}
			document.mBookmarks.Clear();
			foreach (var b in marks.Bookmarks)
			{
				int start = Offset(b.Item2, b.Item3), end = Offset(b.Item4, b.Item5);
				document.mBookmarks.Add(new Bookmark(document.CreateRange(start, Math.Max(0, end - start)), b.Item1));
			}
		}

		private static void ReadSection(Document document, Pkg.MainDocumentPart main, W.SectionProperties sectPr, Section section, Dictionary<string, object> styles)
		{
			W.PageSize size = sectPr.GetFirstChild<W.PageSize>();
			if (size != null)
			{
				if (size.Width != null) section.Page.Width = size.Width.Value * 5f / 24f;
				if (size.Height != null) section.Page.Height = size.Height.Value * 5f / 24f;
				section.Page.Landscape = size.Orient != null && size.Orient.Value == W.PageOrientationValues.Landscape;
			}
			W.PageMargin margin = sectPr.GetFirstChild<W.PageMargin>();
			if (margin != null)
			{
				if (margin.Left != null) section.Margins.Left = margin.Left.Value * 5f / 24f;
				if (margin.Right != null) section.Margins.Right = margin.Right.Value * 5f / 24f;
				if (margin.Top != null) section.Margins.Top = margin.Top.Value * 5f / 24f;
				if (margin.Bottom != null) section.Margins.Bottom = margin.Bottom.Value * 5f / 24f;
				if (margin.Header != null) section.Margins.HeaderOffset = margin.Header.Value * 5f / 24f;
				if (margin.Footer != null) section.Margins.FooterOffset = margin.Footer.Value * 5f / 24f;
			}
			W.SectionType type = sectPr.GetFirstChild<W.SectionType>();
			if (type != null && type.Val != null)
			{
				string t = type.Val.InnerText;
				section.StartType = t == "continuous" ? SectionStartType.Continuous : t == "oddPage" ? SectionStartType.OddPage : t == "evenPage" ? SectionStartType.EvenPage : t == "nextColumn" ? SectionStartType.Column : SectionStartType.NextPage;
			}
			section.DifferentFirstPage = sectPr.GetFirstChild<W.TitlePage>() != null;
			foreach (W.HeaderReference reference in sectPr.Elements<W.HeaderReference>())
			{
				var part = main.GetPartById(reference.Id.Value) as Pkg.HeaderPart;
				if (part == null || part.Header == null) continue;
				ReadBlocks(section.BeginUpdateHeader(HeaderFooterKind(reference.Type)), part, part.Header, styles, null);
			}
			foreach (W.FooterReference reference in sectPr.Elements<W.FooterReference>())
			{
				var part = main.GetPartById(reference.Id.Value) as Pkg.FooterPart;
				if (part == null || part.Footer == null) continue;
				ReadBlocks(section.BeginUpdateFooter(HeaderFooterKind(reference.Type)), part, part.Footer, styles, null);
			}
		}

		private static void ReadStyles(Document document, W.Styles styles, Dictionary<string, object> map)
		{
			W.DocDefaults defaults = styles.GetFirstChild<W.DocDefaults>();
			if (defaults != null && defaults.RunPropertiesDefault != null && defaults.RunPropertiesDefault.RunPropertiesBaseStyle != null)
			{
				CharFormat f = ReadRunProps(defaults.RunPropertiesDefault.RunPropertiesBaseStyle);
				f.Inherit(document.mDefaultCharFormat);
				document.mDefaultCharFormat.FontName = f.FontName; document.mDefaultCharFormat.FontSize = f.FontSize;
			}
			document.CharacterStyles.mItems.Clear();
			document.ParagraphStyles.mItems.Clear();
			var all = styles.Elements<W.Style>().ToList();
			foreach (W.Style s in all)
			{
				string name = s.StyleName != null ? s.StyleName.Val.Value : s.StyleId.Value;
				if (s.Type != null && s.Type.Value == W.StyleValues.Character)
				{
					var style = document.CharacterStyles.CreateNew();
					style.Name = name;
					if (s.StyleRunProperties != null) style.mFormat = ReadRunProps(s.StyleRunProperties);
					document.CharacterStyles.mItems.Add(style);
					map[s.StyleId.Value] = style;
				}
				else if (s.Type == null || s.Type.Value == W.StyleValues.Paragraph)
				{
					var style = document.ParagraphStyles.CreateNew();
					style.Name = name;
					if (s.StyleRunProperties != null) style.mCharFormat = ReadRunProps(s.StyleRunProperties);
					if (s.StyleParagraphProperties != null) { style.mParaFormat = ReadParaProps(s.StyleParagraphProperties, out int li, out int ll, out string sid); style.NumberingListIndex = li; style.ListLevelIndex = ll; }
					document.ParagraphStyles.mItems.Add(style);
					map[s.StyleId.Value] = style;
				}
			}
			foreach (W.Style s in all)
			{
				object style;
				if (!map.TryGetValue(s.StyleId.Value, out style)) continue;
				object other;
				if (s.BasedOn != null && map.TryGetValue(s.BasedOn.Val.Value, out other))
				{
					if (style is ParagraphStyle && other is ParagraphStyle) ((ParagraphStyle)style).Parent = (ParagraphStyle)other;
					if (style is CharacterStyle && other is CharacterStyle) ((CharacterStyle)style).Parent = (CharacterStyle)other;
				}
				if (s.NextParagraphStyle != null && map.TryGetValue(s.NextParagraphStyle.Val.Value, out other) && style is ParagraphStyle && other is ParagraphStyle) ((ParagraphStyle)style).NextStyle = (ParagraphStyle)other;
				if (s.LinkedStyle != null && map.TryGetValue(s.LinkedStyle.Val.Value, out other) && style is ParagraphStyle && other is CharacterStyle) ((ParagraphStyle)style).LinkedStyle = (CharacterStyle)other;
			}
			if (document.ParagraphStyles.mItems.Count == 0) document.ParagraphStyles.mItems.Add(new NativeParagraphStyle { mName = "Normal" });
			if (document.CharacterStyles.mItems.Count == 0) document.CharacterStyles.mItems.Add(new CharacterStyle { mName = "Default Paragraph Font" });
		}

		private static void ReadNumbering(Document document, W.Numbering numbering)
		{
			var abstracts = new Dictionary<int, NativeAbstractNumberingList>();
			foreach (W.AbstractNum abs in numbering.Elements<W.AbstractNum>())
			{
				var list = (NativeAbstractNumberingList)document.AbstractNumberingLists.CreateNew();
				W.MultiLevelType type = abs.GetFirstChild<W.MultiLevelType>();
				list.NumberingType = type != null && type.Val != null && type.Val.Value == W.MultiLevelValues.Multilevel ? NumberingType.MultiLevel : NumberingType.Simple;
				foreach (W.Level level in abs.Elements<W.Level>()) ReadLevel(level, list.Levels[level.LevelIndex.Value]);
				if (list.NumberingType != NumberingType.MultiLevel && list.Levels[0].NumberingFormat == NumberingFormat.Bullet) list.NumberingType = NumberingType.Bullet;
				abstracts[abs.AbstractNumberId.Value] = list;
			}
			foreach (W.NumberingInstance num in numbering.Elements<W.NumberingInstance>().OrderBy(n => n.NumberID.Value))
			{
				NativeAbstractNumberingList abs;
				abstracts.TryGetValue(num.AbstractNumId.Val.Value, out abs);
				while (document.NumberingLists.Count < num.NumberID.Value - 1) document.NumberingLists.mItems.Add(new NumberingList(document, abs));
				var list = new NumberingList(document, abs);
				foreach (W.LevelOverride over in num.Elements<W.LevelOverride>())
				{
					OverrideListLevel level = list.Levels[over.LevelIndex.Value];
					if (over.Level != null) ReadLevel(over.Level, level);
					if (over.StartOverrideNumberingValue != null) { level.SetOverrideStart(true); level.NewStart = over.StartOverrideNumberingValue.Val.Value; }
				}
				document.NumberingLists.mItems.Add(list);
			}
		}

		private static void ReadLevel(W.Level l, ListLevel level)
		{
			if (l.StartNumberingValue != null) level.Start = l.StartNumberingValue.Val.Value;
			if (l.NumberingFormat != null && l.NumberingFormat.Val != null) { int i = Array.IndexOf(FormatNames, l.NumberingFormat.Val.InnerText); level.NumberingFormat = i >= 0 ? (NumberingFormat)i : NumberingFormat.Decimal; }
			if (l.LevelText != null) level.DisplayFormatString = FromLevelText(l.LevelText.Val.Value);
			if (l.LevelSuffix != null && l.LevelSuffix.Val != null) level.Separator = l.LevelSuffix.Val.Value == W.LevelSuffixValues.Space ? ' ' : l.LevelSuffix.Val.Value == W.LevelSuffixValues.Nothing ? '\0' : '\t';
			level.SuppressRestart = l.LevelRestart != null && l.LevelRestart.Val != null && l.LevelRestart.Val.Value == 0;
			level.ConvertPreviousLevelNumberingToDecimal = l.IsLegalNumberingStyle != null;
			if (l.NumberingSymbolRunProperties != null) ((StyleCharacterProperties)level.CharacterProperties).mFormat = ReadRunProps(l.NumberingSymbolRunProperties);
			W.Indentation ind = l.PreviousParagraphProperties == null ? null : l.PreviousParagraphProperties.GetFirstChild<W.Indentation>();
			if (ind != null)
			{
				if (ind.Left != null) level.ParagraphProperties.LeftIndent = Units(ind.Left.Value);
				if (ind.Hanging != null) { level.ParagraphProperties.FirstLineIndentType = ParagraphFirstLineIndent.Hanging; level.ParagraphProperties.FirstLineIndent = Units(ind.Hanging.Value); }
				else if (ind.FirstLine != null) { level.ParagraphProperties.FirstLineIndentType = ParagraphFirstLineIndent.Indented; level.ParagraphProperties.FirstLineIndent = Units(ind.FirstLine.Value); }
				else level.ParagraphProperties.FirstLineIndentType = ParagraphFirstLineIndent.None;
			}
		}

		private static void ReadTable(SubDocument document, Pkg.OpenXmlPart part, W.Table t, Dictionary<string, object> styles, PendingMarks marks)
		{
			var table = new NativeTable(document);
			W.TableProperties tblPr = t.GetFirstChild<W.TableProperties>();
			if (tblPr != null)
			{
				ReadWidth(tblPr.TableWidth, (type, v) => table.SetPreferredWidth(v, type));
				if (tblPr.TableJustification != null) { string j = tblPr.TableJustification.Val.InnerText; table.TableAlignment = j == "center" ? TableRowAlignment.Center : j == "right" || j == "end" ? TableRowAlignment.Right : TableRowAlignment.Left; }
				if (tblPr.TableCellSpacing != null) table.TableCellSpacing = Units(tblPr.TableCellSpacing.Width);
				if (tblPr.TableIndentation != null && tblPr.TableIndentation.Width != null) table.Indent = tblPr.TableIndentation.Width.Value * 5f / 24f;
				W.TableBorders b = tblPr.TableBorders;
				if (b != null)
				{
					ReadBorder(b.TopBorder, table.Borders.Top); ReadBorder(b.LeftBorder, table.Borders.Left); ReadBorder(b.BottomBorder, table.Borders.Bottom);
					ReadBorder(b.RightBorder, table.Borders.Right); ReadBorder(b.InsideHorizontalBorder, table.Borders.InsideHorizontalBorder); ReadBorder(b.InsideVerticalBorder, table.Borders.InsideVerticalBorder);
				}
				if (tblPr.Shading != null) table.TableBackgroundColor = FromHex(tblPr.Shading.Fill) ?? Color.Empty;
				if (tblPr.TableLayout != null) table.TableLayout = tblPr.TableLayout.Type.InnerText == "fixed" ? TableLayoutType.Fixed : TableLayoutType.Autofit;
				W.TableCellMarginDefault m = tblPr.TableCellMarginDefault;
				if (m != null)
				{
					if (m.TopMargin != null) table.TopPadding = Units(m.TopMargin.Width);
					if (m.BottomMargin != null) table.BottomPadding = Units(m.BottomMargin.Width);
					if (m.TableCellLeftMargin != null && m.TableCellLeftMargin.Width != null) table.LeftPadding = m.TableCellLeftMargin.Width.Value * 5f / 24f;
					if (m.TableCellRightMargin != null && m.TableCellRightMargin.Width != null) table.RightPadding = m.TableCellRightMargin.Width.Value * 5f / 24f;
				}
			}
			foreach (W.TableRow tr in t.Elements<W.TableRow>())
			{
				var row = new NativeTableRow(table);
				W.TableRowProperties trPr = tr.TableRowProperties;
				if (trPr != null)
				{
					row.mCantSplit = trPr.GetFirstChild<W.CantSplit>() != null;
					row.mHeader = trPr.GetFirstChild<W.TableHeader>() != null;
					W.TableRowHeight h = trPr.GetFirstChild<W.TableRowHeight>();
					if (h != null) { row.Height = (h.Val != null ? h.Val.Value : 0) * 5f / 24f; row.HeightType = h.HeightType != null && h.HeightType.Value == W.HeightRuleValues.Exact ? HeightType.Exact : HeightType.AtLeast; }
				}
				table.mRows.Add(row);
				foreach (W.TableCell tc in tr.Elements<W.TableCell>())
				{
					var cell = new NativeTableCell(row);
					row.mCells.Add(cell);
					W.TableCellProperties tcPr = tc.TableCellProperties;
					if (tcPr != null)
					{
						ReadWidth(tcPr.TableCellWidth, (type, v) => { cell.PreferredWidthType = type; cell.PreferredWidth = v; });
						if (tcPr.GridSpan != null) cell.mColumnSpan = tcPr.GridSpan.Val.Value;
						if (tcPr.VerticalMerge != null) cell.mVerticalMerging = tcPr.VerticalMerge.Val != null && tcPr.VerticalMerge.Val.Value == W.MergedCellValues.Restart ? Model.MergingState.Restart : Model.MergingState.Continue;
						W.TableCellBorders b = tcPr.TableCellBorders;
						if (b != null) { ReadBorder(b.TopBorder, cell.Borders.Top); ReadBorder(b.LeftBorder, cell.Borders.Left); ReadBorder(b.BottomBorder, cell.Borders.Bottom); ReadBorder(b.RightBorder, cell.Borders.Right); }
						if (tcPr.Shading != null) cell.BackgroundColor = FromHex(tcPr.Shading.Fill) ?? Color.Empty;
						cell.WordWrap = tcPr.NoWrap == null;
						W.TableCellMargin m = tcPr.TableCellMargin;
						if (m != null)
						{
							if (m.TopMargin != null) cell.TopPadding = Units(m.TopMargin.Width);
							if (m.LeftMargin != null) cell.LeftPadding = Units(m.LeftMargin.Width);
							if (m.BottomMargin != null) cell.BottomPadding = Units(m.BottomMargin.Width);
							if (m.RightMargin != null) cell.RightPadding = Units(m.RightMargin.Width);
						}
						cell.mFitText = tcPr.TableCellFitText != null;
						if (tcPr.TableCellVerticalAlignment != null) { string v = tcPr.TableCellVerticalAlignment.Val.InnerText; cell.VerticalAlignment = v == "center" ? TableCellVerticalAlignment.Center : v == "bottom" ? TableCellVerticalAlignment.Bottom : TableCellVerticalAlignment.Top; }
					}
					bool any = false;
					foreach (W.Paragraph p in tc.Elements<W.Paragraph>()) { document.mParagraphs.Add(ReadParagraph(document, part, p, styles, cell, marks)); any = true; }
					if (!any) document.mParagraphs.Add(new NativeParagraph(document) { mCell = cell, mStyle = document.Main.ParagraphStyles.mItems.FirstOrDefault() });
				}
			}
			document.mTables.Add(table);
		}

		private static ParaFormat ReadParaProps(OX.OpenXmlElement pPr, out int listIndex, out int listLevel, out string styleId)
		{
			var f = new ParaFormat();
			listIndex = -1; listLevel = 0; styleId = null;
			foreach (OX.OpenXmlElement e in pPr.ChildElements)
			{
				if (e is W.ParagraphStyleId) styleId = ((W.ParagraphStyleId)e).Val.Value;
				else if (e is W.NumberingProperties)
				{
					var n = (W.NumberingProperties)e;
					if (n.NumberingId != null) listIndex = n.NumberingId.Val.Value - 1;
					if (n.NumberingLevelReference != null) listLevel = n.NumberingLevelReference.Val.Value;
				}
				else if (e is W.SuppressLineNumbers) f.SuppressLineNumbers = ((W.SuppressLineNumbers)e).Val == null || ((W.SuppressLineNumbers)e).Val.Value;
				else if (e is W.SuppressAutoHyphens) f.SuppressHyphenation = ((W.SuppressAutoHyphens)e).Val == null || ((W.SuppressAutoHyphens)e).Val.Value;
				else if (e is W.Tabs)
				{
					f.Tabs = new TabInfoCollection();
					foreach (W.TabStop tab in e.Elements<W.TabStop>())
					{
						string val = tab.Val != null ? tab.Val.InnerText : "left";
						string leader = tab.Leader != null ? tab.Leader.InnerText : "none";
						f.Tabs.Add(new TabInfo
						{
							Position = tab.Position.Value * 5f / 24f, Deleted = val == "clear",
							Alignment = val == "center" ? TabAlignmentType.Center : val == "right" ? TabAlignmentType.Right : val == "decimal" ? TabAlignmentType.Decimal : TabAlignmentType.Left,
							Leader = leader == "dot" ? TabLeaderType.Dots : leader == "hyphen" ? TabLeaderType.Hyphens : leader == "underscore" ? TabLeaderType.Underline : leader == "heavy" ? TabLeaderType.ThickLine : leader == "middleDot" ? TabLeaderType.MiddleDots : TabLeaderType.None
						});
					}
				}
				else if (e is W.SpacingBetweenLines)
				{
					var sp = (W.SpacingBetweenLines)e;
					if (sp.Before != null) f.SpacingBefore = Units(sp.Before.Value);
					if (sp.After != null) f.SpacingAfter = Units(sp.After.Value);
					if (sp.Line != null)
					{
						string rule = sp.LineRule != null ? sp.LineRule.InnerText : "auto";
						if (rule == "exact" || rule == "atLeast") { f.LineSpacingType = rule == "exact" ? ParagraphLineSpacing.Exactly : ParagraphLineSpacing.AtLeast; f.LineSpacing = Units(sp.Line.Value); }
						else
						{
							float m = float.Parse(sp.Line.Value, CultureInfo.InvariantCulture) / 240f;
							f.LineSpacingType = m == 1f ? ParagraphLineSpacing.Single : m == 1.5f ? ParagraphLineSpacing.Sesquialteral : m == 2f ? ParagraphLineSpacing.Double : ParagraphLineSpacing.Multiple;
							f.LineSpacingMultiplier = m;
						}
					}
				}
				else if (e is W.Indentation)
				{
					var ind = (W.Indentation)e;
					if (ind.Left != null) f.LeftIndent = Units(ind.Left.Value);
					if (ind.Right != null) f.RightIndent = Units(ind.Right.Value);
					if (ind.Hanging != null) { f.FirstLineIndentType = ParagraphFirstLineIndent.Hanging; f.FirstLineIndent = Units(ind.Hanging.Value); }
					else if (ind.FirstLine != null) { f.FirstLineIndent = Units(ind.FirstLine.Value); f.FirstLineIndentType = f.FirstLineIndent == 0 ? ParagraphFirstLineIndent.None : ParagraphFirstLineIndent.Indented; }
				}
				else if (e is W.Justification)
				{
					string j = ((W.Justification)e).Val.InnerText;
					f.Alignment = j == "center" ? ParagraphAlignment.Center : j == "right" || j == "end" ? ParagraphAlignment.Right : j == "both" ? ParagraphAlignment.Justify : ParagraphAlignment.Left;
				}
				else if (e is W.OutlineLevel) f.OutlineLevel = ((W.OutlineLevel)e).Val.Value + 1;
			}
			return f;
		}

		private static bool OnOff(W.OnOffType e) { return e.Val == null || e.Val.Value; }

		private static CharFormat ReadRunProps(OX.OpenXmlElement rPr)
		{
			var f = new CharFormat();
			foreach (OX.OpenXmlElement e in rPr.ChildElements)
			{
				if (e is W.RunFonts) f.FontName = ((W.RunFonts)e).Ascii != null ? ((W.RunFonts)e).Ascii.Value : f.FontName;
				else if (e is W.Bold) f.Bold = OnOff((W.Bold)e);
				else if (e is W.Italic) f.Italic = OnOff((W.Italic)e);
				else if (e is W.Caps) f.AllCaps = OnOff((W.Caps)e);
				else if (e is W.Strike) { if (OnOff((W.Strike)e)) f.Strikeout = StrikeoutType.Single; else if (f.Strikeout == null) f.Strikeout = StrikeoutType.None; }
				else if (e is W.DoubleStrike) { if (OnOff((W.DoubleStrike)e)) f.Strikeout = StrikeoutType.Double; }
				else if (e is W.Vanish) f.Hidden = OnOff((W.Vanish)e);
				else if (e is W.Color) f.ForeColor = FromHex(((W.Color)e).Val);
				else if (e is W.FontSize) f.FontSize = float.Parse(((W.FontSize)e).Val.Value, CultureInfo.InvariantCulture) / 2f;
				else if (e is W.Underline)
				{
					var u = (W.Underline)e;
					int i = u.Val == null ? 1 : Array.IndexOf(UnderlineNames, u.Val.InnerText);
					f.Underline = i >= 0 ? (UnderlineType)i : UnderlineType.Single;
					if (u.Color != null) f.UnderlineColor = FromHex(u.Color.Value);
				}
				else if (e is W.Shading) f.BackColor = FromHex(((W.Shading)e).Fill);
				else if (e is W.VerticalTextAlignment)
				{
					string v = ((W.VerticalTextAlignment)e).Val.InnerText;
					f.Subscript = v == "subscript"; f.Superscript = v == "superscript";
				}
			}
			return f;
		}

		private static NativeParagraph ReadParagraph(SubDocument document, Pkg.OpenXmlPart part, W.Paragraph p, Dictionary<string, object> styles, TableCell cell, PendingMarks marks)
		{
			var para = new NativeParagraph(document) { mCell = cell, mStyle = document.Main.ParagraphStyles.mItems.FirstOrDefault() };
			W.ParagraphProperties pPr = p.ParagraphProperties;
			if (pPr != null)
			{
				int listIndex, listLevel; string styleId;
				para.mFormat = ReadParaProps(pPr, out listIndex, out listLevel, out styleId);
				para.mListIndex = listIndex; para.mListLevel = listLevel;
				object style;
				if (styleId != null && styles.TryGetValue(styleId, out style) && style is ParagraphStyle) para.mStyle = (ParagraphStyle)style;
			}
			foreach (OX.OpenXmlElement child in p.ChildElements) ReadInline(document, part, para, child, styles, marks);
			return para;
		}

		private static void ReadInline(SubDocument document, Pkg.OpenXmlPart part, NativeParagraph para, OX.OpenXmlElement child, Dictionary<string, object> styles, PendingMarks marks)
		{
			// Only runs, hyperlinks, bookmarks and the children of simple fields, SDT runs and
			// inserted runs are read in this stub. Any other inline element, such as a comment
			// range, is skipped and leaves nothing in the document. The DevExpress importer keeps
			// comments.
			if (child is W.Run) ReadRun(document, part, para, (W.Run)child, styles);
			else if (child is W.Hyperlink)
			{
				int first = para.mRuns.Count;
				foreach (OX.OpenXmlElement inner in child.ChildElements) ReadInline(document, part, para, inner, styles, marks);
				marks.Links.Add(Tuple.Create(para, first, para.mRuns.Count, (W.Hyperlink)child, part));
			}
			else if (child is W.BookmarkStart)
			{
				var start = (W.BookmarkStart)child;
				if (start.Id != null && start.Name != null) marks.OpenBookmarks[start.Id.Value] = Tuple.Create(start.Name.Value, para, para.mRuns.Count);
			}
			else if (child is W.BookmarkEnd)
			{
				var end = (W.BookmarkEnd)child;
				Tuple<string, NativeParagraph, int> open;
				if (end.Id != null && marks.OpenBookmarks.TryGetValue(end.Id.Value, out open))
				{
					marks.OpenBookmarks.Remove(end.Id.Value);
					marks.Bookmarks.Add(Tuple.Create(open.Item1, open.Item2, open.Item3, para, para.mRuns.Count));
				}
			}
			else if (child is W.SimpleField || child is W.SdtRun || child is W.InsertedRun)
			{
				// A w:fldSimple gives only its result runs here, because its instruction attribute
				// is never read, so no field is built from it. DevExpress turns a simple field
				// into a field with its code.
				foreach (OX.OpenXmlElement inner in child.ChildElements) ReadInline(document, part, para, inner, styles, marks);
			}
		}

		private static void ReadRun(SubDocument document, Pkg.OpenXmlPart part, NativeParagraph para, W.Run r, Dictionary<string, object> styles)
		{
			var format = r.RunProperties != null ? ReadRunProps(r.RunProperties) : new CharFormat();
			CharacterStyle charStyle = null;
			if (r.RunProperties != null && r.RunProperties.RunStyle != null)
			{
				object style;
				if (styles.TryGetValue(r.RunProperties.RunStyle.Val.Value, out style)) charStyle = style as CharacterStyle;
			}
			// The drawing is read through its first blip, whether it is inline or anchored. A
			// floating picture therefore loads here as an inline image run. DevExpress keeps an
			// anchored picture as a floating shape.
			W.Drawing drawing = r.GetFirstChild<W.Drawing>();
			if (drawing != null)
			{
				DocumentImage documentImage = ReadImage(document, drawing, part);
				if (documentImage != null) { para.mRuns.Add(new TextRun { Text = "\uFFFC", Image = documentImage, Format = format, Style = charStyle }); return; }
			}
			TextRun current = null;
			foreach (OX.OpenXmlElement e in r.ChildElements)
			{
				string text = null;
				FieldMark mark = FieldMark.None;
				if (e is W.Text) text = ((W.Text)e).Text;
				else if (e is W.TabChar) text = "\t";
				else if (e is W.Break) text = "\f";
				else if (e is W.FieldChar)
				{
					string t = ((W.FieldChar)e).FieldCharType.InnerText;
					mark = t == "begin" ? FieldMark.Start : t == "separate" ? FieldMark.Separator : FieldMark.End;
					text = mark == FieldMark.Start ? "\u0013" : mark == FieldMark.Separator ? "\u0014" : "\u0015";
				}
				else if (e is W.FieldCode) text = ((W.FieldCode)e).Text;
				if (text == null) continue;
				if (mark == FieldMark.None && current != null) { current.Text += text; continue; }
				var run = new TextRun { Text = text, Format = format.Clone(), Style = charStyle, Mark = mark };
				para.mRuns.Add(run);
				current = mark == FieldMark.None ? run : null;
			}
		}

		#endregion
	}
}
