/*
 * Stand-in for the Aspose.Words savers. Writes a loaded Document as RTF, HTML, ODT or plain text
 * from its node model, keeping headings, bold/italic/underline runs, tables and paragraph borders.
 * PDF, XPS and .doc, which no served package renders, get a plain stand-in: PDF and XPS pages of
 * the document's text (XPS through WPF's XPS writer), and RTF content for .doc, which Word opens.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
	internal class DocumentWriter
	{
		private readonly Document mDocument;

		public DocumentWriter(Document document)
		{
			mDocument = document;
		}

		public void Write(Stream stream, SaveFormat format)
		{
			switch (format)
			{
				case SaveFormat.Rtf:
				case SaveFormat.Doc:
					// SaveFormat.Doc gets the same ASCII RTF text as SaveFormat.Rtf in this stub,
					// unlike Aspose.Words, which writes the binary Word 97-2003 format for it.
					writeText(stream, toRtf(), Encoding.ASCII);
					break;
				case SaveFormat.Html:
					writeText(stream, toHtml(), new UTF8Encoding(false));
					break;
				case SaveFormat.Text:
					writeText(stream, toPlainText(), new UTF8Encoding(true));
					break;
				case SaveFormat.Odt:
					writeOdt(stream);
					break;
				// Aspose.Words lays out the whole document for PDF, with its fonts, formatting and
				// images. This stub writes only the wrapped text lines in Helvetica and drops run
				// formatting, borders and table structure.
				case SaveFormat.Pdf:
					writePdf(stream);
					break;
				case SaveFormat.Xps:
					writeXps(stream);
					break;
				// WordML, Epub and Mhtml throw NotSupportedException in this stub, whereas
				// Aspose.Words can save a document in each of these formats.
				default:
					throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "Saving as {0} is not supported.", format));
			}
		}

		private static void writeText(Stream stream, string text, Encoding encoding)
		{
			byte[] bytes = encoding.GetBytes(text);
			byte[] preamble = encoding.GetPreamble();
			stream.Write(preamble, 0, preamble.Length);
			stream.Write(bytes, 0, bytes.Length);
		}

		/// <summary>The block nodes (paragraphs and tables) of every section, in order.</summary>
		private IEnumerable<Node> blocks()
		{
			foreach (Section section in mDocument.Sections)
			{
				foreach (Node node in blocks(section.Body))
					yield return node;
			}
		}

		private static IEnumerable<Node> blocks(CompositeNode parent)
		{
			foreach (Node node in parent)
			{
				if (node is Paragraph || node is Table)
					yield return node;
				else if (node is CompositeNode)
				{
					foreach (Node inner in blocks((CompositeNode)node))
						yield return inner;
				}
			}
		}

		private static string paragraphText(Paragraph paragraph)
		{
			return string.Concat(paragraph.OfType<Run>().Select(r => r.GetText()));
		}

		#region Plain text

		private string toPlainText()
		{
			StringBuilder text = new StringBuilder();
			foreach (string line in textLines())
				text.Append(line).Append("\r\n");
			return text.ToString();
		}

		/// <summary>One line per paragraph; a table row is one line with its cells split by tabs.</summary>
		private IEnumerable<string> textLines()
		{
			foreach (Node block in blocks())
			{
				Paragraph paragraph = block as Paragraph;
				if (paragraph != null)
				{
					foreach (string line in paragraphText(paragraph).Split('\v'))
						yield return line;
				}
				else
				{
					foreach (Row row in ((Table)block).OfType<Row>())
					{
						yield return string.Join("\t", row.OfType<Cell>().Select(cell =>
							string.Join(" ", blocks(cell).OfType<Paragraph>().Select(p => paragraphText(p).Replace('\v', ' ')))));
					}
				}
			}
		}

		#endregion

		#region HTML

		private string toHtml()
		{
			StringBuilder html = new StringBuilder();
			html.Append("<!DOCTYPE html>\r\n<html>\r\n<head>\r\n<meta charset=\"utf-8\" />\r\n<title>");
			html.Append(WebUtility.HtmlEncode(mDocument.Package.PackageProperties.Title ?? string.Empty));
			html.Append("</title>\r\n</head>\r\n<body>\r\n");
			foreach (Node block in blocks())
				appendHtml(html, block);
			html.Append("</body>\r\n</html>\r\n");
			return html.ToString();
		}

		private static void appendHtml(StringBuilder html, Node block)
		{
			Paragraph paragraph = block as Paragraph;
			if (paragraph != null)
			{
				int level = paragraph.HeadingLevel;
				string tag = level > 0 ? "h" + Math.Min(level, 6).ToString(CultureInfo.InvariantCulture) : "p";
				html.Append('<').Append(tag);
				Border border = paragraph.ParagraphFormat.Borders.Left;
				if (border.LineStyle != LineStyle.None)
				{
					System.Drawing.Color color = border.Color.IsEmpty ? System.Drawing.Color.Black : border.Color;
					html.AppendFormat(CultureInfo.InvariantCulture, " style=\"border-left: {0:0.#}px {1} #{2:X2}{3:X2}{4:X2}; padding-left: {5:0.#}pt\"",
						Math.Max(1f, border.LineWidth * 4f / 3f), cssStyle(border.LineStyle), color.R, color.G, color.B, border.DistanceFromText);
				}
				html.Append('>');
				foreach (Run run in paragraph.OfType<Run>())
				{
					string text = WebUtility.HtmlEncode(run.GetText()).Replace("\v", "<br />").Replace("\t", "&emsp;");
					if (text.Length == 0)
						continue;
					if (run.Bold) text = "<b>" + text + "</b>";
					if (run.Italic) text = "<i>" + text + "</i>";
					if (run.Underline) text = "<u>" + text + "</u>";
					html.Append(text);
				}
				html.Append("</").Append(tag).Append(">\r\n");
			}
			else
			{
				html.Append("<table border=\"1\" style=\"border-collapse: collapse\">\r\n");
				foreach (Row row in ((Table)block).OfType<Row>())
				{
					html.Append("<tr>");
					foreach (Cell cell in row.OfType<Cell>())
					{
						html.Append("<td>");
						foreach (Node inner in blocks(cell))
							appendHtml(html, inner);
						html.Append("</td>");
					}
					html.Append("</tr>\r\n");
				}
				html.Append("</table>\r\n");
			}
		}

		private static string cssStyle(LineStyle style)
		{
			return style == LineStyle.Wave ? "double" : "solid";
		}

		#endregion

		#region RTF

		private string toRtf()
		{
			List<System.Drawing.Color> colors = new List<System.Drawing.Color>();
			StringBuilder body = new StringBuilder();
			foreach (Node block in blocks())
				appendRtf(body, block, colors, false);

			StringBuilder rtf = new StringBuilder();
			rtf.Append("{\\rtf1\\ansi\\ansicpg1252\\deff0{\\fonttbl{\\f0\\fswiss Arial;}}\r\n{\\colortbl;");
			foreach (System.Drawing.Color color in colors)
				rtf.AppendFormat(CultureInfo.InvariantCulture, "\\red{0}\\green{1}\\blue{2};", color.R, color.G, color.B);
			rtf.Append("}\r\n\\viewkind4\\uc1\r\n");
			rtf.Append(body);
			rtf.Append("}\r\n");
			return rtf.ToString();
		}

		private static void appendRtf(StringBuilder rtf, Node block, List<System.Drawing.Color> colors, bool inTable)
		{
			Paragraph paragraph = block as Paragraph;
			if (paragraph != null)
			{
				rtf.Append("\\pard\\plain");
				if (inTable)
					rtf.Append("\\intbl");
				int level = paragraph.HeadingLevel;
				rtf.Append(level > 0 ? string.Format(CultureInfo.InvariantCulture, "\\b\\fs{0}", Math.Max(24, 36 - 4 * (level - 1))) : "\\fs20");
				Border border = paragraph.ParagraphFormat.Borders.Left;
				if (border.LineStyle != LineStyle.None)
				{
					rtf.Append("\\brdrl").Append(rtfStyle(border.LineStyle));
					rtf.AppendFormat(CultureInfo.InvariantCulture, "\\brdrw{0}\\brsp{1}", (int)Math.Round(border.LineWidth * 20), (int)Math.Round(border.DistanceFromText * 20));
					if (!border.Color.IsEmpty)
					{
						int index = colors.FindIndex(c => c.R == border.Color.R && c.G == border.Color.G && c.B == border.Color.B);
						if (index < 0)
						{
							colors.Add(border.Color);
							index = colors.Count - 1;
						}
						rtf.AppendFormat(CultureInfo.InvariantCulture, "\\brdrcf{0}", index + 1);
					}
				}
				rtf.Append(' ');
				foreach (Run run in paragraph.OfType<Run>())
				{
					string text = rtfEscape(run.GetText());
					if (text.Length == 0)
						continue;
					string controls = (run.Bold ? "\\b" : string.Empty) + (run.Italic ? "\\i" : string.Empty) + (run.Underline ? "\\ul" : string.Empty);
					rtf.Append('{');
					if (controls.Length > 0)
						rtf.Append(controls).Append(' ');
					rtf.Append(text).Append('}');
				}
				rtf.Append(inTable ? "\r\n" : "\\par\r\n");
			}
			else
			{
				foreach (Row row in ((Table)block).OfType<Row>())
				{
					List<Cell> cells = row.OfType<Cell>().ToList();
					rtf.Append("\\trowd\\trgaph108");
					for (int i = 0; i < cells.Count; i++)
						rtf.AppendFormat(CultureInfo.InvariantCulture, "\\clbrdrt\\brdrs\\clbrdrl\\brdrs\\clbrdrb\\brdrs\\clbrdrr\\brdrs\\cellx{0}", (i + 1) * 9000 / Math.Max(1, cells.Count));
					rtf.Append("\r\n");
					foreach (Cell cell in cells)
					{
						foreach (Node inner in blocks(cell))
						{
							if (inner is Paragraph)
								appendRtf(rtf, inner, colors, true);
						}
						rtf.Append("\\cell\r\n");
					}
					rtf.Append("\\row\r\n");
				}
			}
		}

		private static string rtfStyle(LineStyle style)
		{
			return style == LineStyle.Wave ? "\\brdrwavy" : "\\brdrs";
		}

		private static string rtfEscape(string text)
		{
			StringBuilder rtf = new StringBuilder();
			foreach (char c in text)
			{
				switch (c)
				{
					case '\\': rtf.Append("\\\\"); break;
					case '{': rtf.Append("\\{"); break;
					case '}': rtf.Append("\\}"); break;
					case '\t': rtf.Append("\\tab "); break;
					case '\v': rtf.Append("\\line "); break;
					default:
						if (c < 128)
							rtf.Append(c);
						else
							rtf.AppendFormat(CultureInfo.InvariantCulture, "\\u{0}?", (short)c);
						break;
				}
			}
			return rtf.ToString();
		}

		#endregion

		#region ODT

		private void writeOdt(Stream stream)
		{
			StringBuilder content = new StringBuilder();
			content.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n");
			content.Append("<office:document-content xmlns:office=\"urn:oasis:names:tc:opendocument:xmlns:office:1.0\" ");
			content.Append("xmlns:text=\"urn:oasis:names:tc:opendocument:xmlns:text:1.0\" ");
			content.Append("xmlns:table=\"urn:oasis:names:tc:opendocument:xmlns:table:1.0\" office:version=\"1.2\">\n");
			content.Append("<office:body><office:text>\n");
			foreach (Node block in blocks())
				appendOdt(content, block);
			content.Append("</office:text></office:body></office:document-content>\n");

			const string manifest = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n"
				+ "<manifest:manifest xmlns:manifest=\"urn:oasis:names:tc:opendocument:xmlns:manifest:1.0\" manifest:version=\"1.2\">\n"
				+ " <manifest:file-entry manifest:full-path=\"/\" manifest:media-type=\"application/vnd.oasis.opendocument.text\"/>\n"
				+ " <manifest:file-entry manifest:full-path=\"content.xml\" manifest:media-type=\"text/xml\"/>\n"
				+ "</manifest:manifest>\n";

			MemoryStream buffer = new MemoryStream();
			using (ZipArchive zip = new ZipArchive(buffer, ZipArchiveMode.Create, true))
			{
				addEntry(zip, "mimetype", "application/vnd.oasis.opendocument.text", CompressionLevel.NoCompression);
				addEntry(zip, "content.xml", content.ToString(), CompressionLevel.Optimal);
				addEntry(zip, "META-INF/manifest.xml", manifest, CompressionLevel.Optimal);
			}
			buffer.Position = 0;
			buffer.CopyTo(stream);
		}

		private static void addEntry(ZipArchive zip, string name, string text, CompressionLevel level)
		{
			ZipArchiveEntry entry = zip.CreateEntry(name, level);
			using (Stream entryStream = entry.Open())
			{
				byte[] bytes = new UTF8Encoding(false).GetBytes(text);
				entryStream.Write(bytes, 0, bytes.Length);
			}
		}

		private static void appendOdt(StringBuilder content, Node block)
		{
			Paragraph paragraph = block as Paragraph;
			if (paragraph != null)
			{
				string text = WebUtility.HtmlEncode(paragraphText(paragraph)).Replace("\v", "<text:line-break/>").Replace("\t", "<text:tab/>");
				int level = paragraph.HeadingLevel;
				if (level > 0)
					content.AppendFormat(CultureInfo.InvariantCulture, "<text:h text:outline-level=\"{0}\">{1}</text:h>\n", level, text);
				else
					content.Append("<text:p>").Append(text).Append("</text:p>\n");
			}
			else
			{
				List<Row> rows = ((Table)block).OfType<Row>().ToList();
				int columns = rows.Count > 0 ? rows.Max(r => r.OfType<Cell>().Count()) : 0;
				content.Append("<table:table>");
				content.AppendFormat(CultureInfo.InvariantCulture, "<table:table-column table:number-columns-repeated=\"{0}\"/>", Math.Max(1, columns));
				foreach (Row row in rows)
				{
					content.Append("<table:table-row>");
					foreach (Cell cell in row.OfType<Cell>())
					{
						content.Append("<table:table-cell office:value-type=\"string\">");
						foreach (Node inner in blocks(cell))
							appendOdt(content, inner);
						content.Append("</table:table-cell>");
					}
					content.Append("</table:table-row>\n");
				}
				content.Append("</table:table>\n");
			}
		}

		#endregion

		#region PDF (plain stand-in)

		/// <summary>Writes the text lines, wrapped, in Helvetica 10pt on pages of the first section's size and margins.</summary>
		private void writePdf(Stream stream)
		{
			double[] page = pageSetup();
			int lineLength = Math.Max(1, (int)((page[0] - page[2] - page[4]) / 20 / 5.2));
			int linesPerPage = Math.Max(1, (int)((page[1] - page[3] - page[5]) / 20 / 12));
			List<string> lines = new List<string>();
			foreach (string line in textLines())
				lines.AddRange(wrap(line.Replace('\t', ' '), lineLength));
			List<List<string>> pages = new List<List<string>>();
			for (int i = 0; i < lines.Count || pages.Count == 0; i += linesPerPage)
				pages.Add(lines.Skip(i).Take(linesPerPage).ToList());

			Encoding latin = Encoding.GetEncoding(1252);
			List<byte[]> objects = new List<byte[]>();
			int pageCount = pages.Count;
			// 1 catalog, 2 page tree, 3 font, then a page and its content stream for each page.
			objects.Add(latin.GetBytes("<< /Type /Catalog /Pages 2 0 R >>"));
			StringBuilder kids = new StringBuilder();
			for (int i = 0; i < pageCount; i++)
				kids.AppendFormat(CultureInfo.InvariantCulture, "{0} 0 R ", 4 + 2 * i);
			objects.Add(latin.GetBytes(string.Format(CultureInfo.InvariantCulture, "<< /Type /Pages /Kids [{0}] /Count {1} >>", kids.ToString().Trim(), pageCount)));
			objects.Add(latin.GetBytes("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"));
			for (int i = 0; i < pageCount; i++)
			{
				objects.Add(latin.GetBytes(string.Format(CultureInfo.InvariantCulture,
					"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {1:0.##} {2:0.##}] /Resources << /Font << /F1 3 0 R >> >> /Contents {0} 0 R >>", 5 + 2 * i, page[0] / 20, page[1] / 20)));
				StringBuilder text = new StringBuilder(string.Format(CultureInfo.InvariantCulture, "BT /F1 10 Tf 12 TL {0:0.##} {1:0.##} Td\n", page[2] / 20, (page[1] - page[3]) / 20));
				foreach (string line in pages[i])
					text.Append('(').Append(pdfEscape(line)).Append(") '\n");
				text.Append("ET");
				byte[] content = latin.GetBytes(text.ToString());
				byte[] head = latin.GetBytes(string.Format(CultureInfo.InvariantCulture, "<< /Length {0} >>\nstream\n", content.Length));
				byte[] tail = latin.GetBytes("\nendstream");
				objects.Add(head.Concat(content).Concat(tail).ToArray());
			}

			MemoryStream pdf = new MemoryStream();
			List<long> offsets = new List<long>();
			writeBytes(pdf, latin.GetBytes("%PDF-1.4\n"));
			for (int i = 0; i < objects.Count; i++)
			{
				offsets.Add(pdf.Position);
				writeBytes(pdf, latin.GetBytes(string.Format(CultureInfo.InvariantCulture, "{0} 0 obj\n", i + 1)));
				writeBytes(pdf, objects[i]);
				writeBytes(pdf, latin.GetBytes("\nendobj\n"));
			}
			long xref = pdf.Position;
			StringBuilder trailer = new StringBuilder();
			trailer.AppendFormat(CultureInfo.InvariantCulture, "xref\n0 {0}\n0000000000 65535 f \n", objects.Count + 1);
			foreach (long offset in offsets)
				trailer.AppendFormat(CultureInfo.InvariantCulture, "{0:D10} 00000 n \n", offset);
			trailer.AppendFormat(CultureInfo.InvariantCulture, "trailer\n<< /Size {0} /Root 1 0 R >>\nstartxref\n{1}\n%%EOF\n", objects.Count + 1, xref);
			writeBytes(pdf, latin.GetBytes(trailer.ToString()));
			pdf.Position = 0;
			pdf.CopyTo(stream);
		}

		/// <summary>
		/// The page of the first section in twips: width, height and left, top, right and bottom
		/// margins; A4 and one-inch margins for what the section leaves out.
		/// </summary>
		private double[] pageSetup()
		{
			W.SectionProperties properties = mDocument.Sections[0].Element as W.SectionProperties;
			W.PageSize size = properties != null ? properties.GetFirstChild<W.PageSize>() : null;
			W.PageMargin margin = properties != null ? properties.GetFirstChild<W.PageMargin>() : null;
			return new double[]
			{
				size != null && size.Width != null ? size.Width.Value : 11906,
				size != null && size.Height != null ? size.Height.Value : 16838,
				margin != null && margin.Left != null ? margin.Left.Value : 1440,
				margin != null && margin.Top != null ? Math.Abs(margin.Top.Value) : 1440,
				margin != null && margin.Right != null ? margin.Right.Value : 1440,
				margin != null && margin.Bottom != null ? Math.Abs(margin.Bottom.Value) : 1440,
			};
		}

		private static void writeBytes(Stream stream, byte[] bytes)
		{
			stream.Write(bytes, 0, bytes.Length);
		}

		private static IEnumerable<string> wrap(string line, int width)
		{
			if (line.Length <= width)
			{
				yield return line;
				yield break;
			}
			while (line.Length > width)
			{
				int cut = line.LastIndexOf(' ', width);
				if (cut <= 0)
					cut = width;
				yield return line.Substring(0, cut);
				line = line.Substring(cut).TrimStart();
			}
			if (line.Length > 0)
				yield return line;
		}

		private static string pdfEscape(string text)
		{
			StringBuilder escaped = new StringBuilder();
			foreach (char c in text)
			{
				if (c == '\\' || c == '(' || c == ')')
					escaped.Append('\\').Append(c);
				else if (c < 32)
					escaped.Append(' ');
				else if (c > 255 && Encoding.GetEncoding(1252).GetBytes(new[] { c })[0] == (byte)'?')
					escaped.Append('?');
				else
					escaped.Append(c);
			}
			return escaped.ToString();
		}

		#endregion

		#region XPS (plain stand-in)

		/// <summary>
		/// Lays the paragraphs and tables out as a WPF FlowDocument and writes its pages with the
		/// XPS document writer, on an STA thread of its own as WPF requires.
		/// </summary>
		private void writeXps(Stream stream)
		{
			List<Node> content = blocks().ToList();
			double[] page = pageSetup();
			byte[] bytes = null;
			Exception error = null;
			Thread thread = new Thread(() =>
			{
				try
				{
					bytes = renderXps(content, page);
				}
				catch (Exception e)
				{
					error = e;
				}
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();
			if (error != null)
				throw new InvalidOperationException("The XPS document could not be written.", error);
			stream.Write(bytes, 0, bytes.Length);
		}

		/// <summary>The page is given in twips (see pageSetup); WPF measures in 1/96 inch, 15 twips.</summary>
		private static byte[] renderXps(List<Node> content, double[] page)
		{
			System.Windows.Documents.FlowDocument flow = new System.Windows.Documents.FlowDocument();
			flow.PageWidth = page[0] / 15;
			flow.PageHeight = page[1] / 15;
			flow.PagePadding = new System.Windows.Thickness(page[2] / 15, page[3] / 15, page[4] / 15, page[5] / 15);
			flow.ColumnWidth = double.PositiveInfinity;
			flow.FontFamily = new System.Windows.Media.FontFamily("Arial");
			flow.FontSize = 13;
			foreach (Node block in content)
				flow.Blocks.Add(toFlowBlock(block));

			MemoryStream buffer = new MemoryStream();
			using (System.IO.Packaging.Package package = System.IO.Packaging.Package.Open(buffer, FileMode.Create, FileAccess.ReadWrite))
			{
				Uri uri = new Uri("pack://standin-" + Guid.NewGuid().ToString("N") + ".xps");
				System.IO.Packaging.PackageStore.AddPackage(uri, package);
				try
				{
					using (System.Windows.Xps.Packaging.XpsDocument xps = new System.Windows.Xps.Packaging.XpsDocument(package, System.IO.Packaging.CompressionOption.Normal, uri.AbsoluteUri))
					{
						System.Windows.Xps.XpsDocumentWriter writer = System.Windows.Xps.Packaging.XpsDocument.CreateXpsDocumentWriter(xps);
						writer.Write(((System.Windows.Documents.IDocumentPaginatorSource)flow).DocumentPaginator);
					}
				}
				finally
				{
					System.IO.Packaging.PackageStore.RemovePackage(uri);
				}
			}
			return buffer.ToArray();
		}

		private static System.Windows.Documents.Block toFlowBlock(Node block)
		{
			Paragraph paragraph = block as Paragraph;
			if (paragraph != null)
			{
				System.Windows.Documents.Paragraph result = new System.Windows.Documents.Paragraph();
				int level = paragraph.HeadingLevel;
				if (level > 0)
				{
					result.FontSize = Math.Max(14, 24 - 2 * (level - 1));
					result.FontWeight = System.Windows.FontWeights.Bold;
				}
				Border border = paragraph.ParagraphFormat.Borders.Left;
				if (border.LineStyle != LineStyle.None)
				{
					System.Drawing.Color color = border.Color.IsEmpty ? System.Drawing.Color.Black : border.Color;
					result.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(color.R, color.G, color.B));
					result.BorderThickness = new System.Windows.Thickness(Math.Max(1f, border.LineWidth * 4f / 3f), 0, 0, 0);
					result.Padding = new System.Windows.Thickness(border.DistanceFromText * 4f / 3f, 0, 0, 0);
				}
				foreach (Run run in paragraph.OfType<Run>())
				{
					System.Windows.Documents.Run inline = new System.Windows.Documents.Run(run.GetText().Replace('\v', '\n'));
					if (run.Bold) inline.FontWeight = System.Windows.FontWeights.Bold;
					if (run.Italic) inline.FontStyle = System.Windows.FontStyles.Italic;
					if (run.Underline) inline.TextDecorations = System.Windows.TextDecorations.Underline;
					result.Inlines.Add(inline);
				}
				return result;
			}

			System.Windows.Documents.Table table = new System.Windows.Documents.Table();
			table.CellSpacing = 0;
			System.Windows.Documents.TableRowGroup group = new System.Windows.Documents.TableRowGroup();
			table.RowGroups.Add(group);
			foreach (Row row in ((Table)block).OfType<Row>())
			{
				System.Windows.Documents.TableRow flowRow = new System.Windows.Documents.TableRow();
				foreach (Cell cell in row.OfType<Cell>())
				{
					System.Windows.Documents.TableCell flowCell = new System.Windows.Documents.TableCell();
					flowCell.BorderBrush = System.Windows.Media.Brushes.Black;
					flowCell.BorderThickness = new System.Windows.Thickness(0.5);
					flowCell.Padding = new System.Windows.Thickness(3);
					foreach (Node inner in blocks(cell))
						flowCell.Blocks.Add(toFlowBlock(inner));
					flowRow.Cells.Add(flowCell);
				}
				group.Rows.Add(flowRow);
			}
			return table;
		}

		#endregion
	}
}
