/*
 * Stand-in for the DevExpress rich-text import / export (document formats): copies content
 * between documents, and saves and loads plain text and .docx (OpenXml) — the form the program
 * stores — through the DocumentFormat.OpenXml package (see OpenXmlFormat.cs). Other formats are
 * read as plain text and written as their paragraphs' text: HTML and RTF (also for .doc) with one
 * paragraph each, anything else as plain text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.API.Native.Implementation;

namespace DevExpress.XtraRichEdit.Internal
{
	/// <summary>
	/// Every .docx save and load goes through OpenXmlFormat, and Snapshot and Restore use that same
	/// form for in-memory copies while history recording is switched off. Copy moves content run by
	/// run and matches styles across documents by name. DocumentFormat.Mht is written here as the
	/// same single-file HTML as Html, whereas DevExpress writes an MHT web archive.
	/// </summary>
	internal static class DocumentContent
	{
		public static void Save(Document document, Stream stream, DocumentFormat format)
		{
			if (format == DocumentFormat.OpenXml) { OpenXmlFormat.Save(document, stream); return; }
			string text = document.GetText(document.Range);
			if (format == DocumentFormat.Html || format == DocumentFormat.Mht)
				text = "<html><body>" + string.Concat(paragraphs(text).Select(p => "<p>" + System.Net.WebUtility.HtmlEncode(p) + "</p>")) + "</body></html>";
			else if (format == DocumentFormat.Rtf || format == DocumentFormat.Doc)
				text = @"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}" + string.Concat(paragraphs(text).Select(p => rtfEscape(p) + @"\par" + "\r\n")) + "}";
			byte[] bytes = (format == DocumentFormat.Rtf || format == DocumentFormat.Doc ? Encoding.ASCII : Encoding.UTF8).GetBytes(text);
			stream.Write(bytes, 0, bytes.Length);
		}

		/// <summary>The paragraphs of plain text, as HTML and RTF (and .doc, which Word opens as RTF) are written here.</summary>
		private static IEnumerable<string> paragraphs(string text)
		{
			return text.Replace("\r\n", "\r").Split('\r', '\n');
		}

		private static string rtfEscape(string text)
		{
			var result = new StringBuilder();
			foreach (char c in text)
			{
				if (c == '\\' || c == '{' || c == '}') result.Append('\\').Append(c);
				else if (c == '\t') result.Append(@"\tab ");
				else if (c == '\f') result.Append(@"\page ");
				else if (c > 127) result.Append(@"\u").Append((int)(short)c).Append('?');
				else if (c >= 32) result.Append(c);
			}
			return result.ToString();
		}

		public static Document Load(Stream stream, DocumentFormat format)
		{
			var document = new Document();
			document.History.Enabled = false;
			if (format == DocumentFormat.OpenXml) OpenXmlFormat.Load(document, stream);
			else
			{
				string text = new StreamReader(stream, Encoding.UTF8, true).ReadToEnd();
				document.InsertTextCore(0, text);
			}
			document.History.Enabled = true;
			return document;
		}

		public static byte[] Snapshot(Document document)
		{
			bool enabled = document.History.Enabled;
			document.History.Enabled = false;
			try
			{
				var stream = new MemoryStream();
				OpenXmlFormat.Save(document, stream);
				return stream.ToArray();
			}
			finally { document.History.Enabled = enabled; }
		}

		public static void Restore(Document document, byte[] snapshot)
		{
			bool enabled = document.History.Enabled;
			document.History.Enabled = false;
			try { document.TakeContentFrom(Load(new MemoryStream(snapshot), DocumentFormat.OpenXml)); }
			finally { document.History.Enabled = enabled; }
		}

		/// <summary>Copies [start, end) of one document into another at a position; styles are matched by name.</summary>
		public static DocumentRange Copy(SubDocument source, int start, int end, SubDocument target, int position, InsertOptions options)
		{
			position = target.ClampInsert(position);
			int begin = position;
			Document targetMain = target.Main;
			var styleMap = new Dictionary<object, object>();
			Func<CharacterStyle, CharacterStyle> mapChar = s =>
			{
				if (s == null || source.Main == targetMain) return s;
				CharacterStyle found = targetMain.CharacterStyles[s.Name];
				if (found == null) { found = targetMain.CharacterStyles.CreateNew(); found.Name = s.Name; found.mFormat = s.mFormat.Clone(); targetMain.CharacterStyles.mItems.Add(found); }
				return found;
			};
			Func<ParagraphStyle, ParagraphStyle> mapPara = s =>
			{
				if (s == null || source.Main == targetMain) return s;
				ParagraphStyle found = targetMain.ParagraphStyles[s.Name];
				if (found == null) { found = targetMain.ParagraphStyles.CreateNew(); found.Name = s.Name; found.mParaFormat = s.mParaFormat.Clone(); found.mCharFormat = s.mCharFormat.Clone(); targetMain.ParagraphStyles.mItems.Add(found); }
				return found;
			};
			var cellMap = new Dictionary<TableCell, NativeTableCell>();
			var tableMap = new Dictionary<Table, NativeTable>();
			var rowMap = new Dictionary<TableRow, NativeTableRow>();
			List<NativeParagraph> paragraphs = source.ParagraphsIn(start, Math.Max(end, start + 1));
			for (int i = 0; i < paragraphs.Count; i++)
			{
				NativeParagraph p = paragraphs[i];
				int ps = p.Start;
				bool last = i == paragraphs.Count - 1;
				bool markIncluded = ps + p.Length <= end;
				if (start <= ps && end >= ps + p.TextLength && ps + p.Length == source.TotalLength)
				{
					// The source's closing paragraph mark is not copied; an empty target paragraph takes the formatting of that whole last paragraph.
					markIncluded = false;
					int offset;
					NativeParagraph into = target.mParagraphs[target.Locate(position, out offset)];
					if (into.TextLength == 0)
					{
						into.mFormat = p.mFormat.Clone();
						into.mStyle = mapPara(p.mStyle);
						into.mListIndex = source.Main == targetMain ? p.mListIndex : -1;
						into.mListLevel = p.mListLevel;
					}
				}
				foreach (KeyValuePair<int, TextRun> pair in source.RunsIn(Math.Max(start, ps), Math.Min(end, ps + p.TextLength)))
				{
					TextRun run = pair.Value;
					int a = Math.Max(start, pair.Key) - pair.Key, b = Math.Min(end, pair.Key + run.Length) - pair.Key;
					if (run.Mark != FieldMark.None)
					{
						target.InsertRun(position, new TextRun { Text = run.Text, Mark = run.Mark, Format = run.Format.Clone(), Style = mapChar(run.Style) });
						position++;
						continue;
					}
					if (run.Image != null)
					{
						var image = new DocumentImage(target, run.Image.Image) { ScaleX = run.Image.ScaleX, ScaleY = run.Image.ScaleY };
						target.InsertRun(position, new TextRun { Text = "\uFFFC", Image = image, Format = run.Format.Clone(), Style = mapChar(run.Style) });
						position++;
						continue;
					}
					var format = new TextRun { Format = run.Format.Clone(), Style = mapChar(run.Style) };
					// Every InsertOptions value other than KeepTextOnly keeps the source run
					// formatting here, so MatchDestinationFormatting behaves like
					// KeepSourceFormatting, unlike in DevExpress.
					if (options == InsertOptions.KeepTextOnly) format = null;
					target.InsertTextCore(position, run.Text.Substring(a, b - a), format);
					position += b - a;
				}
				if (markIncluded)
				{
					int offset;
					NativeParagraph current = target.mParagraphs[target.Locate(position, out offset)];
					target.InsertTextCore(position, "\r");
					position++;
					current.mFormat = p.mFormat.Clone();
					current.mStyle = mapPara(p.mStyle);
					current.mListIndex = source.Main == targetMain ? p.mListIndex : -1;
					current.mListLevel = p.mListLevel;
					if (p.mCell != null)
					{
						NativeTableCell cell;
						if (!cellMap.TryGetValue(p.mCell, out cell))
						{
							NativeTable table;
							if (!tableMap.TryGetValue(p.mCell.Table, out table))
							{
								table = new NativeTable(target);
								CopyTableProperties(p.mCell.Table, table);
								tableMap[p.mCell.Table] = table;
								target.mTables.Add(table);
							}
							NativeTableRow row;
							if (!rowMap.TryGetValue(p.mCell.mRow, out row))
							{
								row = new NativeTableRow(table) { HeightType = p.mCell.mRow.HeightType, Height = p.mCell.mRow.Height, mCantSplit = p.mCell.mRow.mCantSplit, mHeader = p.mCell.mRow.mHeader };
								table.mRows.Add(row);
								rowMap[p.mCell.mRow] = row;
							}
							cell = new NativeTableCell(row);
							cell.CopyPropertiesFrom(p.mCell);
							row.mCells.Add(cell);
							cellMap[p.mCell] = cell;
						}
						current.mCell = cell;
					}
				}
			}
			// Positions map one to one, so links and bookmarks wholly inside the source range come along.
			foreach (Hyperlink link in source.mHyperlinks.ToList())
			{
				int a = link.Range.Start.ToInt(), b = link.Range.End.ToInt();
				if (a >= start && b <= end && a < b)
					target.mHyperlinks.Add(new Hyperlink(target.CreateRange(begin + a - start, b - a)) { NavigateUri = link.NavigateUri, Anchor = link.Anchor, ToolTip = link.ToolTip, Target = link.Target });
			}
			foreach (Bookmark mark in source.mBookmarks.ToList())
			{
				int a = mark.Range.Start.ToInt(), b = mark.Range.End.ToInt();
				if (a >= start && b <= end && target.mBookmarks.All(m => m.Name != mark.Name))
					target.mBookmarks.Add(new Bookmark(target.CreateRange(begin + a - start, b - a), mark.Name));
			}
			target.RebuildFields();
			target.Changed();
			return target.CreateRange(begin, position - begin);
		}

		internal static void CopyTableProperties(Table from, Table to)
		{
			to.Borders.CopyFrom(from.Borders);
			to.Borders.InsideHorizontalBorder.CopyFrom(from.Borders.InsideHorizontalBorder);
			to.Borders.InsideVerticalBorder.CopyFrom(from.Borders.InsideVerticalBorder);
			to.TableLayout = from.TableLayout; to.TableAlignment = from.TableAlignment;
			to.PreferredWidthType = from.PreferredWidthType; to.PreferredWidth = from.PreferredWidth;
			to.TableBackgroundColor = from.TableBackgroundColor; to.TableCellSpacing = from.TableCellSpacing; to.Indent = from.Indent;
			to.LeftPadding = from.LeftPadding; to.RightPadding = from.RightPadding; to.TopPadding = from.TopPadding; to.BottomPadding = from.BottomPadding;
		}
	}
}
