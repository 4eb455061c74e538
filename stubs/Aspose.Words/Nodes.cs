/*
 * Stand-in for the Aspose.Words document object model: Node, CompositeNode, Section, Body,
 * Paragraph, Run, Table, Row and Cell, plus ParagraphFormat, BorderCollection and Border. Each node
 * wraps the Open XML element it was read from, so a change made through the model (a paragraph
 * border) is written into the Open XML document and reaches every saved format.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using W = DocumentFormat.OpenXml.Wordprocessing;
using DocumentFormat.OpenXml;

namespace Aspose.Words
{
	/// <summary>A node of the document tree.</summary>
	public class Node
	{
		internal Node(Document document, OpenXmlElement element)
		{
			mDocument = document;
			Element = element;
		}

		internal OpenXmlElement Element { get; private set; }

		private readonly Document mDocument;

		/// <summary>The document the node belongs to.</summary>
		public Document Document
		{
			get { return mDocument ?? this as Document; }
		}

		public CompositeNode ParentNode { get; internal set; }

		/// <summary>The next node with the same parent, or null for the last one.</summary>
		public Node NextSibling
		{
			get
			{
				if (ParentNode == null)
					return null;
				List<Node> siblings = ParentNode.Children;
				int index = siblings.IndexOf(this);
				return index >= 0 && index + 1 < siblings.Count ? siblings[index + 1] : null;
			}
		}

	}

	/// <summary>A node that holds other nodes.</summary>
	public class CompositeNode : Node, IEnumerable<Node>
	{
		private readonly List<Node> mChildren = new List<Node>();

		internal CompositeNode(Document document, OpenXmlElement element)
			: base(document, element)
		{
		}

		internal List<Node> Children
		{
			get { return mChildren; }
		}

		public Node FirstChild
		{
			get { return mChildren.Count > 0 ? mChildren[0] : null; }
		}

		internal void Add(Node child)
		{
			child.ParentNode = this;
			mChildren.Add(child);
		}

		public IEnumerator<Node> GetEnumerator()
		{
			return mChildren.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Builds the nodes for the block-level Open XML children of <paramref name="container"/>:
		/// paragraphs, tables and any other element holding paragraphs (content controls).
		/// </summary>
		internal void AddBlocks(IEnumerable<OpenXmlElement> elements)
		{
			foreach (OpenXmlElement element in elements)
			{
				Node node = CreateBlock(Document, element);
				if (node != null)
					Add(node);
			}
		}

		internal static Node CreateBlock(Document document, OpenXmlElement element)
		{
			if (element is W.Paragraph)
				return new Paragraph(document, (W.Paragraph)element);
			if (element is W.Table)
				return new Table(document, (W.Table)element);
			if (element.Descendants<W.Paragraph>().Any())
			{
				CompositeNode node = new CompositeNode(document, element);
				node.AddBlocks(element.ChildElements);
				return node;
			}
			return null;
		}
	}

	/// <summary>A section: the part of the body up to a section break.</summary>
	public class Section : CompositeNode
	{
		internal Section(Document document, W.SectionProperties properties)
			: base(document, properties)
		{
			Body = new Body(document);
			Add(Body);
		}

		public Body Body { get; private set; }
	}

	/// <summary>The main text of a section.</summary>
	public class Body : CompositeNode
	{
		internal Body(Document document)
			: base(document, null)
		{
		}
	}

	/// <summary>A paragraph.</summary>
	public class Paragraph : CompositeNode
	{
		internal Paragraph(Document document, W.Paragraph element)
			: base(document, element)
		{
			foreach (W.Run run in element.Descendants<W.Run>())
				Add(new Run(document, run));
			ParagraphFormat = new ParagraphFormat(this);
		}

		internal W.Paragraph Para
		{
			get { return (W.Paragraph)Element; }
		}

		public ParagraphFormat ParagraphFormat { get; private set; }

		/// <summary>The style id of the paragraph, or null.</summary>
		internal string StyleId
		{
			get
			{
				W.ParagraphProperties properties = Para.ParagraphProperties;
				return properties != null && properties.ParagraphStyleId != null ? properties.ParagraphStyleId.Val : null;
			}
		}

		/// <summary>The heading level (1-9) taken from a HeadingN style, the paragraph's outline level or that of its style or the styles it is based on, else 0.</summary>
		internal int HeadingLevel
		{
			get
			{
				string style = StyleId;
				int level;
				if (style != null && style.StartsWith("Heading", StringComparison.OrdinalIgnoreCase)
					&& int.TryParse(style.Substring(7), NumberStyles.Integer, CultureInfo.InvariantCulture, out level) && level >= 1 && level <= 9)
					return level;
				W.ParagraphProperties properties = Para.ParagraphProperties;
				if (properties != null && properties.OutlineLevel != null && properties.OutlineLevel.Val != null && properties.OutlineLevel.Val.Value < 9)
					return properties.OutlineLevel.Val.Value + 1;
				DocumentFormat.OpenXml.Packaging.StyleDefinitionsPart styles = Document.Package.MainDocumentPart.StyleDefinitionsPart;
				for (W.Style s = findStyle(styles, style); s != null; s = s.BasedOn != null ? findStyle(styles, s.BasedOn.Val) : null)
				{
					W.OutlineLevel outline = s.StyleParagraphProperties != null ? s.StyleParagraphProperties.OutlineLevel : null;
					if (outline != null && outline.Val != null && outline.Val.Value < 9)
						return outline.Val.Value + 1;
				}
				return 0;
			}
		}

		private static W.Style findStyle(DocumentFormat.OpenXml.Packaging.StyleDefinitionsPart styles, string styleId)
		{
			return styleId == null || styles == null || styles.Styles == null ? null
				: styles.Styles.Elements<W.Style>().FirstOrDefault(s => s.StyleId != null && s.StyleId.Value == styleId);
		}
	}

	/// <summary>A run of text with one formatting.</summary>
	public class Run : Node
	{
		internal Run(Document document, W.Run element)
			: base(document, element)
		{
		}

		internal W.Run RunElement
		{
			get { return (W.Run)Element; }
		}

		/// <summary>The plain text of the run.</summary>
		public string GetText()
		{
			StringBuilder text = new StringBuilder();
			foreach (OpenXmlElement child in Element.ChildElements)
			{
				if (child is W.Text)
					text.Append(child.InnerText);
				else if (child is W.TabChar)
					text.Append('\t');
				else if (child is W.Break || child is W.CarriageReturn)
					text.Append('\v');
			}
			return text.ToString();
		}

		internal bool Bold
		{
			get { return isOn(RunElement.RunProperties != null ? RunElement.RunProperties.Bold : null); }
		}

		internal bool Italic
		{
			get { return isOn(RunElement.RunProperties != null ? RunElement.RunProperties.Italic : null); }
		}

		internal bool Underline
		{
			get
			{
				W.RunProperties properties = RunElement.RunProperties;
				return properties != null && properties.Underline != null && properties.Underline.Val != null
					&& properties.Underline.Val.Value != W.UnderlineValues.None;
			}
		}

		private static bool isOn(W.OnOffType value)
		{
			return value != null && (value.Val == null || value.Val.Value);
		}
	}

	/// <summary>A table.</summary>
	public class Table : CompositeNode
	{
		internal Table(Document document, W.Table element)
			: base(document, element)
		{
			foreach (W.TableRow row in element.Elements<W.TableRow>())
				Add(new Row(document, row));
		}
	}

	/// <summary>A table row.</summary>
	public class Row : CompositeNode
	{
		internal Row(Document document, W.TableRow element)
			: base(document, element)
		{
			foreach (W.TableCell cell in element.Elements<W.TableCell>())
				Add(new Cell(document, cell));
		}
	}

	/// <summary>A table cell.</summary>
	public class Cell : CompositeNode
	{
		internal Cell(Document document, W.TableCell element)
			: base(document, element)
		{
			AddBlocks(element.ChildElements);
		}
	}

	/// <summary>Paragraph formatting.</summary>
	public class ParagraphFormat
	{
		internal ParagraphFormat(Paragraph paragraph)
		{
			Borders = new BorderCollection(paragraph);
		}

		public BorderCollection Borders { get; private set; }
	}

	/// <summary>The borders of a paragraph.</summary>
	public class BorderCollection
	{
		internal BorderCollection(Paragraph paragraph)
		{
			Left = new Border(paragraph);
		}

		public Border Left { get; private set; }
	}

	/// <summary>
	/// The left border of a paragraph, kept in the paragraph's Open XML properties (w:pBdr): the
	/// width in eighths of a point, the distance from the text in points.
	/// </summary>
	public class Border
	{
		private readonly Paragraph mParagraph;

		internal Border(Paragraph paragraph)
		{
			mParagraph = paragraph;
		}

		public LineStyle LineStyle
		{
			get
			{
				W.BorderType border = find();
				if (border == null || border.Val == null)
					return LineStyle.None;
				string value = border.Val.InnerText;
				foreach (KeyValuePair<LineStyle, string> pair in sStyleNames)
				{
					if (pair.Value == value)
						return pair.Key;
				}
				return LineStyle.Single;
			}
			set { ensure().Val = new EnumValue<W.BorderValues> { InnerText = sStyleNames[value] }; }
		}

		public float LineWidth
		{
			get
			{
				W.BorderType border = find();
				return border != null && border.Size != null ? border.Size.Value / 8f : 0f;
			}
			set { ensure().Size = (UInt32Value)(uint)Math.Round(Math.Max(0f, value) * 8f); }
		}

		public float DistanceFromText
		{
			get
			{
				W.BorderType border = find();
				return border != null && border.Space != null ? border.Space.Value : 0f;
			}
			set { ensure().Space = (UInt32Value)(uint)Math.Round(Math.Max(0f, value)); }
		}

		public System.Drawing.Color Color
		{
			get
			{
				W.BorderType border = find();
				int rgb;
				if (border != null && border.Color != null && int.TryParse(border.Color.Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgb))
					return System.Drawing.Color.FromArgb(255, (rgb >> 16) & 0xff, (rgb >> 8) & 0xff, rgb & 0xff);
				return System.Drawing.Color.Empty;
			}
			set { ensure().Color = string.Format(CultureInfo.InvariantCulture, "{0:X2}{1:X2}{2:X2}", value.R, value.G, value.B); }
		}

		internal W.BorderType find()
		{
			W.ParagraphProperties properties = mParagraph.Para.ParagraphProperties;
			W.ParagraphBorders borders = properties != null ? properties.ParagraphBorders : null;
			return borders != null ? borders.LeftBorder : null;
		}

		private W.BorderType ensure()
		{
			W.BorderType border = find();
			if (border != null)
				return border;
			W.ParagraphProperties properties = mParagraph.Para.ParagraphProperties;
			if (properties == null)
				properties = mParagraph.Para.PrependChild(new W.ParagraphProperties());
			if (properties.ParagraphBorders == null)
				properties.ParagraphBorders = new W.ParagraphBorders();
			border = properties.ParagraphBorders.LeftBorder = new W.LeftBorder();
			border.Val = new EnumValue<W.BorderValues> { InnerText = "single" };
			border.Size = (UInt32Value)4U;
			border.Space = (UInt32Value)0U;
			return border;
		}

		private static readonly Dictionary<LineStyle, string> sStyleNames = new Dictionary<LineStyle, string>
		{
			{ LineStyle.None, "nil" },
			{ LineStyle.Single, "single" },
			{ LineStyle.Wave, "wave" },
		};
	}
}
