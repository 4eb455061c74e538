/*
 * Stand-in for the Aspose.Words Document. It loads a .docx through the DocumentFormat.OpenXml
 * package into the node model (sections, bodies, paragraphs, tables), refreshes DOCPROPERTY and
 * document-information fields from the package properties, and saves. .docx is written back from
 * the edited Open XML package; .rtf, .html, .odt and plain text are written from the node model by
 * DocumentWriter; PDF, XPS and .doc, which no served package renders, get DocumentWriter's plain
 * stand-in output (text pages; RTF content for .doc).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
	/// <summary>A word-processing document.</summary>
	public class Document : CompositeNode
	{
		private readonly MemoryStream mStream;
		private readonly WordprocessingDocument mPackage;
		private readonly SectionCollection mSections;

		/// <summary>Loads the document from <paramref name="stream"/>. Only .docx is read.</summary>
		public Document(Stream stream, LoadOptions loadOptions)
			: base(null, null)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			mStream = new MemoryStream();
			stream.CopyTo(mStream);
			mStream.Position = 0;
			mPackage = WordprocessingDocument.Open(mStream, true);
			mSections = new SectionCollection();
			buildSections();
		}

		internal WordprocessingDocument Package
		{
			get { return mPackage; }
		}

		public SectionCollection Sections
		{
			get { return mSections; }
		}

		/// <summary>
		/// Splits the body at every section break (a w:sectPr in a paragraph's properties) and
		/// builds the nodes of each part.
		/// </summary>
		private void buildSections()
		{
			W.Body body = mPackage.MainDocumentPart != null && mPackage.MainDocumentPart.Document != null
				? mPackage.MainDocumentPart.Document.Body : null;
			List<OpenXmlElement> pending = new List<OpenXmlElement>();
			if (body != null)
			{
				foreach (OpenXmlElement element in body.ChildElements)
				{
					if (element is W.SectionProperties)
						continue;
					pending.Add(element);
					W.Paragraph paragraph = element as W.Paragraph;
					if (paragraph != null && paragraph.ParagraphProperties != null && paragraph.ParagraphProperties.SectionProperties != null)
					{
						addSection(paragraph.ParagraphProperties.SectionProperties, pending);
						pending.Clear();
					}
				}
			}
			if (pending.Count > 0 || mSections.Count == 0)
				addSection(body != null ? body.GetFirstChild<W.SectionProperties>() : null, pending);
		}

		private void addSection(W.SectionProperties properties, List<OpenXmlElement> elements)
		{
			Section section = new Section(this, properties);
			section.Body.AddBlocks(elements);
			Add(section);
			mSections.Add(section);
		}

		/// <summary>
		/// Refreshes the results of DOCPROPERTY, TITLE, SUBJECT, AUTHOR, KEYWORDS and COMMENTS
		/// fields from the package's properties. Fields that need page layout keep their results.
		/// </summary>
		public void UpdateFields()
		{
			foreach (OpenXmlPart part in textParts())
			{
				OpenXmlPartRootElement root = part.RootElement;
				if (root == null)
					continue;
				foreach (W.SimpleField field in root.Descendants<W.SimpleField>().ToList())
				{
					string value = evaluateField(field.Instruction != null ? field.Instruction.Value : null);
					if (value == null)
						continue;
					List<W.Run> runs = field.Elements<W.Run>().ToList();
					W.RunProperties properties = runs.Count > 0 && runs[0].RunProperties != null ? (W.RunProperties)runs[0].RunProperties.CloneNode(true) : null;
					foreach (W.Run run in runs)
						run.Remove();
					W.Run result = new W.Run();
					if (properties != null)
						result.Append(properties);
					result.Append(new W.Text(value) { Space = SpaceProcessingModeValues.Preserve });
					field.Append(result);
				}
				updateComplexFields(root);
				part.RootElement.Save();
			}
		}

		/// <summary>Fields built from begin/separate/end field characters and instruction runs.</summary>
		private void updateComplexFields(OpenXmlElement root)
		{
			List<W.Run> runs = root.Descendants<W.Run>().ToList();
			for (int i = 0; i < runs.Count; i++)
			{
				W.FieldChar begin = runs[i].GetFirstChild<W.FieldChar>();
				if (begin == null || begin.FieldCharType == null || begin.FieldCharType.Value != W.FieldCharValues.Begin)
					continue;
				string instruction = string.Empty;
				int separate = -1, end = -1;
				for (int j = i + 1; j < runs.Count && end < 0; j++)
				{
					W.FieldChar mark = runs[j].GetFirstChild<W.FieldChar>();
					if (mark != null && mark.FieldCharType != null)
					{
						if (mark.FieldCharType.Value == W.FieldCharValues.Separate)
							separate = j;
						else if (mark.FieldCharType.Value == W.FieldCharValues.End)
							end = j;
						else if (mark.FieldCharType.Value == W.FieldCharValues.Begin)
							break;
					}
					else if (separate < 0)
					{
						foreach (W.FieldCode code in runs[j].Elements<W.FieldCode>())
							instruction += code.Text;
					}
				}
				if (separate < 0 || end < 0)
					continue;
				string value = evaluateField(instruction);
				if (value != null)
				{
					bool first = true;
					for (int j = separate + 1; j < end; j++)
					{
						foreach (W.Text text in runs[j].Elements<W.Text>().ToList())
						{
							if (first)
							{
								text.Text = value;
								text.Space = SpaceProcessingModeValues.Preserve;
								first = false;
							}
							else
							{
								text.Remove();
							}
						}
					}
					if (first)
						runs[separate].InsertAfterSelf(new W.Run(new W.Text(value) { Space = SpaceProcessingModeValues.Preserve }));
				}
				i = end;
			}
		}

		/// <summary>The value of a document-information field, or null for any other field.</summary>
		private string evaluateField(string instruction)
		{
			if (string.IsNullOrWhiteSpace(instruction))
				return null;
			string[] words = instruction.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			string name = words[0].ToUpperInvariant();
			string argument = words.Length > 1 ? words[1].Trim('"') : null;
			if (name == "DOCPROPERTY" && argument != null)
			{
				name = argument.ToUpperInvariant();
				if (mPackage.CustomFilePropertiesPart != null && mPackage.CustomFilePropertiesPart.Properties != null)
				{
					foreach (DocumentFormat.OpenXml.CustomProperties.CustomDocumentProperty property in mPackage.CustomFilePropertiesPart.Properties.Elements<DocumentFormat.OpenXml.CustomProperties.CustomDocumentProperty>())
					{
						if (property.Name != null && string.Equals(property.Name.Value, argument, StringComparison.OrdinalIgnoreCase))
							return property.InnerText;
					}
				}
			}
			var core = mPackage.PackageProperties;
			switch (name)
			{
				case "TITLE": return core.Title ?? string.Empty;
				case "SUBJECT": return core.Subject ?? string.Empty;
				case "AUTHOR": return core.Creator ?? string.Empty;
				case "KEYWORDS": return core.Keywords ?? string.Empty;
				case "COMMENTS": return core.Description ?? string.Empty;
				default: return null;
			}
		}

		private IEnumerable<OpenXmlPart> textParts()
		{
			MainDocumentPart main = mPackage.MainDocumentPart;
			if (main == null)
				yield break;
			yield return main;
			foreach (HeaderPart header in main.HeaderParts)
				yield return header;
			foreach (FooterPart footer in main.FooterParts)
				yield return footer;
		}

		/// <summary>Saves the document in <paramref name="format"/>.</summary>
		public void Save(Stream stream, SaveFormat format)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			if (format == SaveFormat.Docx)
			{
				foreach (OpenXmlPart part in textParts())
				{
					if (part.RootElement != null)
						part.RootElement.Save();
				}
				saveDocx(stream);
				return;
			}
			new DocumentWriter(this).Write(stream, format);
		}

		private void saveDocx(Stream stream)
		{
			MemoryStream buffer = new MemoryStream();
			using (mPackage.Clone(buffer, true))
			{
			}
			buffer.Position = 0;
			buffer.CopyTo(stream);
		}
	}

	/// <summary>The sections of a document.</summary>
	public class SectionCollection : IEnumerable<Section>
	{
		private readonly List<Section> mSections = new List<Section>();

		internal void Add(Section section)
		{
			mSections.Add(section);
		}

		public int Count
		{
			get { return mSections.Count; }
		}

		public Section this[int index]
		{
			get { return mSections[index]; }
		}

		public IEnumerator<Section> GetEnumerator()
		{
			return mSections.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
