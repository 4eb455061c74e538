/*
 * Stand-in for the DevExpress rich-text document API (XtraRichEdit.API.Native lists and
 * numbering, fields, bookmarks, hyperlinks, inline images, sections with page setup and
 * headers / footers).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.XtraRichEdit.API.Native.Implementation;

namespace DevExpress.XtraRichEdit.API.Native
{
	public enum NumberingFormat { Decimal = 0, LowerLetter = 1, UpperLetter = 2, LowerRoman = 3, UpperRoman = 4, Bullet = 5, None = 6 }

	public class ListLevelParagraphProperties
	{
		public float LeftIndent { get; set; }
		public float FirstLineIndent { get; set; }
		public ParagraphFirstLineIndent FirstLineIndentType { get; set; } = ParagraphFirstLineIndent.Hanging;
	}

	public class ListLevel
	{
		public ListLevelParagraphProperties ParagraphProperties { get; } = new ListLevelParagraphProperties();
		public CharacterPropertiesBase CharacterProperties { get; } = new StyleCharacterProperties(new CharFormat());
		public NumberingFormat NumberingFormat { get; set; }
		public string DisplayFormatString { get; set; }
		public int Start { get; set; } = 1;
		public char Separator { get; set; } = '\t';
		public bool BulletLevel { get { return NumberingFormat == NumberingFormat.Bullet; } set { if (value) NumberingFormat = NumberingFormat.Bullet; } }
		public bool ConvertPreviousLevelNumberingToDecimal { get; set; }
		public bool SuppressBulletResize { get; set; }
		public bool SuppressRestart { get; set; }
		public int RelativeRestartLevel { get; set; }

		internal void CopyFrom(ListLevel o)
		{
			ParagraphProperties.LeftIndent = o.ParagraphProperties.LeftIndent; ParagraphProperties.FirstLineIndent = o.ParagraphProperties.FirstLineIndent;
			ParagraphProperties.FirstLineIndentType = o.ParagraphProperties.FirstLineIndentType;
			((StyleCharacterProperties)CharacterProperties).mFormat = ((StyleCharacterProperties)o.CharacterProperties).mFormat.Clone();
			NumberingFormat = o.NumberingFormat; DisplayFormatString = o.DisplayFormatString; Start = o.Start; Separator = o.Separator;
			ConvertPreviousLevelNumberingToDecimal = o.ConvertPreviousLevelNumberingToDecimal; SuppressBulletResize = o.SuppressBulletResize;
			SuppressRestart = o.SuppressRestart; RelativeRestartLevel = o.RelativeRestartLevel;
		}
	}

	public class OverrideListLevel : ListLevel
	{
		private int mNewStart = 1;
		public bool OverrideStart { get; private set; }
		public int NewStart { get { return mNewStart; } set { mNewStart = value; } }
		public void SetOverrideStart(bool value) { OverrideStart = value; }
	}

	public class ListLevelCollection<T> : IEnumerable<T> where T : ListLevel
	{
		internal readonly List<T> mItems = new List<T>();
		public int Count { get { return mItems.Count; } }
		public T this[int index] { get { return mItems[index]; } }
		public IEnumerator<T> GetEnumerator() { return mItems.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public abstract class AbstractNumberingList
	{
		internal Document mDocument;
		internal AbstractNumberingList(Document document)
		{
			mDocument = document;
			for (int i = 0; i < 9; i++)
			{
				var level = new ListLevel { DisplayFormatString = "{" + i + "}.", NumberingFormat = NumberingFormat.Decimal };
				level.ParagraphProperties.LeftIndent = 36 * (i + 1);
				level.ParagraphProperties.FirstLineIndent = 18;
				Levels.mItems.Add(level);
			}
		}
		public int Index { get { return mDocument.AbstractNumberingLists.mItems.IndexOf((NativeAbstractNumberingList)this); } }
		public NumberingType NumberingType { get; set; } = NumberingType.Simple;
		public ListLevelCollection<ListLevel> Levels { get; } = new ListLevelCollection<ListLevel>();
	}

	public class NumberingList
	{
		internal Document mDocument;
		internal NativeAbstractNumberingList mAbstract;

		internal NumberingList(Document document, NativeAbstractNumberingList abstractList)
		{
			mDocument = document;
			mAbstract = abstractList;
			for (int i = 0; i < 9; i++)
			{
				var level = new OverrideListLevel();
				if (abstractList != null) level.CopyFrom(abstractList.Levels[i]);
				Levels.mItems.Add(level);
			}
		}

		public int Index { get { return mDocument.NumberingLists.mItems.IndexOf(this); } }
		public int AbstractNumberingListIndex { get { return mAbstract == null ? -1 : mAbstract.Index; } }
		public AbstractNumberingList AbstractNumberingList { get { return mAbstract; } }
		public ListLevelCollection<OverrideListLevel> Levels { get; } = new ListLevelCollection<OverrideListLevel>();
		public NumberingType NumberingType
		{
			get { return mAbstract == null ? NumberingType.Simple : mAbstract.NumberingType; }
			set { if (mAbstract != null) mAbstract.NumberingType = value; }
		}
	}

	public class Field
	{
		internal SubDocument mDocument;
		internal readonly TextRun mStart, mSeparator, mEnd;

		internal Field(SubDocument document, TextRun start, TextRun separator, TextRun end)
		{
			mDocument = document; mStart = start; mSeparator = separator; mEnd = end;
		}

		private int S { get { return mDocument.PositionOf(mStart); } }
		private int P { get { return mDocument.PositionOf(mSeparator); } }
		private int E { get { return mDocument.PositionOf(mEnd); } }
		internal bool IsLive { get { return S >= 0 && P >= 0 && E >= 0; } }

		public DocumentRange Range { get { int s = S; return mDocument.CreateRange(s, E + 1 - s); } }
		public DocumentRange CodeRange { get { int s = S + 1; return mDocument.CreateRange(s, P - s); } }
		public DocumentRange ResultRange { get { int s = P + 1; return mDocument.CreateRange(s, E - s); } }
		public bool ShowCodes { get; set; }

		/// <summary>Works the result out from the code (page fields give 1; others keep their result).</summary>
		public void Update()
		{
			DocumentRange code = CodeRange;
			string text = mDocument.RawText(code.Start.ToInt(), code.End.ToInt()).Trim();
			string word = text.Split(' ')[0].ToUpperInvariant();
			string result = null;
			if (word == "PAGE" || word == "NUMPAGES" || word == "PAGEREF" || word == "SECTIONPAGES") result = "1";
			else if (word == "DATE") result = DateTime.Now.ToShortDateString();
			else if (word == "TIME") result = DateTime.Now.ToShortTimeString();
			if (result == null) return;
			DocumentRange old = ResultRange;
			int at = old.Start.ToInt();
			TextRun format = mSeparator;
			mDocument.DeleteCore(at, old.Length);
			mDocument.InsertTextCore(at, result, format);
		}
	}

	public class FieldCollection : IEnumerable<Field>
	{
		private readonly SubDocument mDocument;
		internal FieldCollection(SubDocument document) { mDocument = document; }

		/// <summary>Makes the text of the range the code of a new field.</summary>
		public Field Add(DocumentRange range)
		{
			int start = range.Start.ToInt(), end = range.End.ToInt();
			var endMark = new TextRun { Text = "\u0015", Mark = FieldMark.End };
			var separator = new TextRun { Text = "\u0014", Mark = FieldMark.Separator };
			var startMark = new TextRun { Text = "\u0013", Mark = FieldMark.Start };
			mDocument.InsertRun(end, endMark);
			mDocument.InsertRun(end, separator);
			mDocument.InsertRun(start, startMark);
			var field = new Field(mDocument, startMark, separator, endMark);
			mDocument.mFields.Add(field);
			field.Update();
			return field;
		}

		public Field Add(DocumentPosition position, string code)
		{
			DocumentRange range = mDocument.InsertText(position, code);
			return Add(range);
		}
		public IEnumerator<Field> GetEnumerator() { return mDocument.mFields.OrderBy(f => f.Range.Start.ToInt()).ToList().GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class Bookmark
	{
		internal Bookmark(DocumentRange range, string name) { Range = range; Name = name; }
		public string Name { get; private set; }
		public DocumentRange Range { get; private set; }
	}

	public class BookmarkCollection : IEnumerable<Bookmark>
	{
		private readonly SubDocument mDocument;
		internal BookmarkCollection(SubDocument document) { mDocument = document; }
		public Bookmark Create(DocumentRange range, string name)
		{
			mDocument.mBookmarks.RemoveAll(b => b.Name == name);
			var bookmark = new Bookmark(mDocument.CreateRange(range.Start, range.Length), name);
			mDocument.mBookmarks.Add(bookmark);
			return bookmark;
		}
		public IEnumerator<Bookmark> GetEnumerator() { return mDocument.mBookmarks.ToList().GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class Hyperlink
	{
		internal Hyperlink(DocumentRange range) { Range = range; }
		public DocumentRange Range { get; private set; }
		public string NavigateUri { get; set; }
		public string Anchor { get; set; }
		public string ToolTip { get; set; }
		public string Target { get; set; }
		internal Hyperlink MoveTo(SubDocument document)
		{
			return new Hyperlink(document.CreateRange(Range.Start.ToInt(), Range.Length)) { NavigateUri = NavigateUri, Anchor = Anchor, ToolTip = ToolTip, Target = Target };
		}
	}

	/// <summary>
	/// Unlike DevExpress, whose hyperlink collection also has Create for turning a range into a
	/// hyperlink, this stub only lists the hyperlinks the document already holds, as a copy taken
	/// at the moment of enumeration.
	/// </summary>
	public class HyperlinkCollection : IEnumerable<Hyperlink>
	{
		private readonly SubDocument mDocument;
		internal HyperlinkCollection(SubDocument document) { mDocument = document; }
		public IEnumerator<Hyperlink> GetEnumerator() { return mDocument.mHyperlinks.ToList().GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class DocumentImage
	{
		internal SubDocument mDocument;
		internal DocumentRange mRange;
		private float mScaleX = 1, mScaleY = 1;

		internal DocumentImage(SubDocument document, Utils.RichEditImage image) { mDocument = document; Image = image; }

		public Utils.RichEditImage Image { get; private set; }
		public DocumentRange Range { get { return mRange; } }
		public float ScaleX { get { return mScaleX; } set { mScaleX = value; mDocument.Changed(); } }
		public float ScaleY { get { return mScaleY; } set { mScaleY = value; mDocument.Changed(); } }
		/// <summary>Size in document units (1/300 inch) of the image unscaled.</summary>
		public SizeF OriginalSize { get { return Image.SizeInDocuments; } }
		public SizeF Size
		{
			get { SizeF o = OriginalSize; return new SizeF(o.Width * mScaleX, o.Height * mScaleY); }
			set { SizeF o = OriginalSize; if (o.Width > 0) mScaleX = value.Width / o.Width; if (o.Height > 0) mScaleY = value.Height / o.Height; }
		}
	}

	public class DocumentImageCollection : IEnumerable<DocumentImage>
	{
		private readonly List<DocumentImage> mItems = new List<DocumentImage>();
		internal void Add(DocumentImage image) { mItems.Add(image); }
		public int Count { get { return mItems.Count; } }
		public DocumentImage this[int index] { get { return mItems[index]; } }
		public IEnumerator<DocumentImage> GetEnumerator() { return mItems.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class SectionPage
	{
		public float Width { get; set; } = 2550f;
		public float Height { get; set; } = 3300f;
		public bool Landscape { get; set; }
	}

	public class SectionMargins
	{
		public float Left { get; set; } = 375f;
		public float Right { get; set; } = 375f;
		public float Top { get; set; } = 300f;
		public float Bottom { get; set; } = 300f;
		public float HeaderOffset { get; set; } = 150f;
		public float FooterOffset { get; set; } = 150f;
	}

	public class Section
	{
		internal Document mDocument;
		internal NativeParagraph mFirstParagraph;
		internal readonly Dictionary<HeaderFooterType, SubDocument> mHeaders = new Dictionary<HeaderFooterType, SubDocument>();
		internal readonly Dictionary<HeaderFooterType, SubDocument> mFooters = new Dictionary<HeaderFooterType, SubDocument>();

		internal Section(Document document) { mDocument = document; }

		public SectionPage Page { get; } = new SectionPage();
		public SectionMargins Margins { get; } = new SectionMargins();
		public SectionStartType StartType { get; set; } = SectionStartType.NextPage;
		public bool DifferentFirstPage { get; set; }

		internal void CopyPageFrom(Section o)
		{
			Page.Width = o.Page.Width; Page.Height = o.Page.Height; Page.Landscape = o.Page.Landscape;
			Margins.Left = o.Margins.Left; Margins.Right = o.Margins.Right; Margins.Top = o.Margins.Top; Margins.Bottom = o.Margins.Bottom;
			Margins.HeaderOffset = o.Margins.HeaderOffset; Margins.FooterOffset = o.Margins.FooterOffset;
		}

		private static SubDocument Part(Dictionary<HeaderFooterType, SubDocument> parts, Document document, HeaderFooterType type)
		{
			SubDocument part;
			if (!parts.TryGetValue(type, out part)) { part = new SubDocument(document); parts[type] = part; }
			return part;
		}

		public bool HasHeader(HeaderFooterType type) { return mHeaders.ContainsKey(type); }
		public bool HasFooter(HeaderFooterType type) { return mFooters.ContainsKey(type); }
		public SubDocument BeginUpdateHeader() { return BeginUpdateHeader(HeaderFooterType.Primary); }
		public SubDocument BeginUpdateHeader(HeaderFooterType type) { return Part(mHeaders, mDocument, type); }
		/// <summary>
		/// The argument is ignored, and the call only raises the document's change notice.
		/// DevExpress uses this call to finish editing the header it handed out. Here, edits to the
		/// part returned by BeginUpdateHeader already went straight into the stored header, so it
		/// is never a copy that needs writing back.
		/// </summary>
		public void EndUpdateHeader(SubDocument document) { mDocument.Changed(); }
		public SubDocument BeginUpdateFooter() { return BeginUpdateFooter(HeaderFooterType.Primary); }
		public SubDocument BeginUpdateFooter(HeaderFooterType type) { return Part(mFooters, mDocument, type); }
		/// <summary>
		/// As with EndUpdateHeader, the passed footer is ignored, and only the document's change
		/// notice is raised.
		/// </summary>
		public void EndUpdateFooter(SubDocument document) { mDocument.Changed(); }
	}

	public class SectionCollection : IEnumerable<Section>
	{
		private readonly Document mDocument;
		internal SectionCollection(Document document) { mDocument = document; }
		public Section this[int index] { get { return mDocument.mSections[index]; } }
		public IEnumerator<Section> GetEnumerator() { return mDocument.mSections.ToList().GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
}

namespace DevExpress.XtraRichEdit.API.Native.Implementation
{
	public class NativeAbstractNumberingList : AbstractNumberingList
	{
		internal NativeAbstractNumberingList(Document document) : base(document) { }
		public Model.AbstractNumberingList InnerAbstractNumberingList { get { return new Model.AbstractNumberingList(this); } }
	}

	public class NativeAbstractNumberingListCollection : IEnumerable<AbstractNumberingList>
	{
		internal readonly List<NativeAbstractNumberingList> mItems = new List<NativeAbstractNumberingList>();
		private readonly Document mDocument;
		internal NativeAbstractNumberingListCollection(Document document) { mDocument = document; }
		public AbstractNumberingList CreateNew() { var list = new NativeAbstractNumberingList(mDocument); mItems.Add(list); return list; }
		internal void Invalidate() { }
		public IEnumerator<AbstractNumberingList> GetEnumerator() { return mItems.Cast<AbstractNumberingList>().GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class NativeNumberingListCollection : IEnumerable<NumberingList>
	{
		internal readonly List<NumberingList> mItems = new List<NumberingList>();
		private readonly Document mDocument;
		internal NativeNumberingListCollection(Document document) { mDocument = document; }
		public int Count { get { return mItems.Count; } }
		public NumberingList this[int index] { get { return mItems[index]; } }
		public NumberingList CreateNew(int abstractNumberingListIndex)
		{
			var list = new NumberingList(mDocument, mDocument.AbstractNumberingLists.mItems[abstractNumberingListIndex]);
			mItems.Add(list);
			return list;
		}
		internal void Invalidate() { }
		public IEnumerator<NumberingList> GetEnumerator() { return mItems.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
}
