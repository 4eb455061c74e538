/*
 * Stand-in for the DevExpress rich-text editor internals the program subclasses or reaches
 * (XtraRichEdit.Internal inner control and document server, Keyboard, Mouse, Drawing, Layout,
 * Export options, Utils, Menu, Tables.Native selection, Xpf.RichEdit painter / mouse classes and
 * the XtraSpellChecker interfaces). They keep the virtual steps the program overrides; there is
 * no layout, painting or mouse engine behind them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Model;

namespace DevExpress.XtraRichEdit.Internal
{
	public interface IInnerRichEditControlOwner
	{
		Mouse.RichEditMouseHandler CreateMouseHandler();
	}

	public interface IInnerRichEditDocumentServerOwner
	{
		Drawing.MeasurementAndDrawingStrategy CreateMeasurementAndDrawingStrategy(DocumentModel documentModel);
	}

	/// <summary>The document server: the document and its model.</summary>
	public class InnerRichEditDocumentServer : IDisposable
	{
		private readonly Dictionary<Type, object> mServices = new Dictionary<Type, object>();
		private Document mDocument;

		public InnerRichEditDocumentServer(object owner) : this(owner, new DocumentModel()) { }

		public InnerRichEditDocumentServer(object owner, DocumentModel documentModel)
		{
			Owner = owner;
			mDocument = documentModel.mDocument;
			Model = documentModel;
			mServices[typeof(Services.IAutoCorrectService)] = new Services.AutoCorrectService();
		}

		public object Owner { get; private set; }
		public DocumentModel Model { get; private set; }
		public Document Document { get { return mDocument; } }
		public bool IsReadOnly { get { var c = Owner as Xpf.RichEdit.RichEditControl; return c != null && c.ReadOnly; } }
		public T GetService<T>() where T : class { object s; return mServices.TryGetValue(typeof(T), out s) ? (T)s : null; }
		public void BeginInitialize() { }
		public void Dispose() { }
		public void EndInitialize() { }
		public virtual void CreateNewDocument() { mDocument.ResetContent(); mDocument.History.Clear(); OnEmptyDocumentCreated(); }
		protected virtual void OnEmptyDocumentCreated() { }
		protected virtual void OnDocumentLoaded() { }

		public void LoadDocument(Stream stream, DocumentFormat format, string sourceUri)
		{
			LoadDocumentCore(stream, format, sourceUri);
		}

		protected virtual void LoadDocumentCore(Stream stream, DocumentFormat documentFormat, string sourceUri)
		{
			mDocument.LoadDocument(stream, documentFormat);
			mDocument.History.Clear();
			OnDocumentLoaded();
		}
	}

	/// <summary>The inner editor control: document server plus the input handlers.</summary>
	public class InnerRichEditControl : InnerRichEditDocumentServer
	{
		private Keyboard.NormalKeyboardHandler mKeyboardHandler;
		private Mouse.MouseHandler mMouseHandler;

		public InnerRichEditControl(object owner) : base(owner)
		{
			mKeyboardHandler = CreateDefaultKeyboardHandler();
			mKeyboardHandler.View = new KeyboardView(owner as IRichEditControl);
			InitializeDefaultViewKeyboardHandlers(mKeyboardHandler, new KeyHashProvider());
			var mouseOwner = owner as IInnerRichEditControlOwner;
			mMouseHandler = mouseOwner != null ? mouseOwner.CreateMouseHandler() : null;
			Model.mDocument.SelectionChanged += (s, e) => OnInnerSelectionChanged(this, EventArgs.Empty);
		}

		public Mouse.MouseHandler MouseHandler { get { return mMouseHandler; } }
		public IList<Mouse.MouseHandler> MouseHandlers { get { return mMouseHandler == null ? new List<Mouse.MouseHandler>() : new List<Mouse.MouseHandler> { mMouseHandler }; } }
		public Keyboard.NormalKeyboardHandler KeyboardHandler { get { return mKeyboardHandler; } }

		protected virtual Keyboard.NormalKeyboardHandler CreateDefaultKeyboardHandler() { return new Keyboard.NormalKeyboardHandler(); }

		protected virtual void InitializeDefaultViewKeyboardHandlers(Keyboard.NormalKeyboardHandler keyboardHandler, DevExpress.Utils.KeyboardHandler.IKeyHashProvider provider)
		{
			keyboardHandler.RegisterDefaults(provider);
		}

		protected virtual void OnInnerSelectionChanged(object sender, EventArgs e) { }

		/// <summary>A drop on the control: dropped text goes in at the selection.</summary>
		protected virtual void OnDragDrop(System.Windows.Forms.DragEventArgs e)
		{
			string text = e.Data == null ? null : e.Data.GetData(System.Windows.Forms.DataFormats.UnicodeText) as string;
			if (text == null || IsReadOnly) return;
			Document.InsertText(Document.Selection.Start, text);
			e.Effect = System.Windows.Forms.DragDropEffects.Copy;
		}

		internal void RaiseDragDrop(System.Windows.Forms.DragEventArgs e) { OnDragDrop(e); }

		private class KeyHashProvider : DevExpress.Utils.KeyboardHandler.IKeyHashProvider { }
	}

	public class KeyboardView
	{
		internal KeyboardView(IRichEditControl control) { Control = control; }
		public IRichEditControl Control { get; private set; }
	}
}

namespace DevExpress.XtraRichEdit.Keyboard
{
	/// <summary>Maps keys to editor commands.</summary>
	public class NormalKeyboardHandler
	{
		private readonly Dictionary<Tuple<System.Windows.Forms.Keys, System.Windows.Forms.Keys>, Commands.RichEditCommandId> mKeys = new Dictionary<Tuple<System.Windows.Forms.Keys, System.Windows.Forms.Keys>, Commands.RichEditCommandId>();

		public Internal.KeyboardView View { get; internal set; }

		/// <summary>
		/// Only five shortcuts are registered here: Ctrl+B, Ctrl+I, Enter, Tab and Ctrl+A. The
		/// DevExpress handler maps the editor's full default key set, including caret movement,
		/// clipboard and undo keys.
		/// </summary>
		internal void RegisterDefaults(DevExpress.Utils.KeyboardHandler.IKeyHashProvider provider)
		{
			RegisterKeyHandler(provider, System.Windows.Forms.Keys.B, System.Windows.Forms.Keys.Control, Commands.RichEditCommandId.ToggleFontBold);
			RegisterKeyHandler(provider, System.Windows.Forms.Keys.I, System.Windows.Forms.Keys.Control, Commands.RichEditCommandId.ToggleFontItalic);
			RegisterKeyHandler(provider, System.Windows.Forms.Keys.Enter, System.Windows.Forms.Keys.None, Commands.RichEditCommandId.EnterKey);
			RegisterKeyHandler(provider, System.Windows.Forms.Keys.Tab, System.Windows.Forms.Keys.None, Commands.RichEditCommandId.TabKey);
			RegisterKeyHandler(provider, System.Windows.Forms.Keys.A, System.Windows.Forms.Keys.Control, Commands.RichEditCommandId.SelectAll);
		}

		/// <summary>
		/// The hash provider is ignored in this stub, and keys are stored by key and modifier
		/// alone.
		/// </summary>
		public void RegisterKeyHandler(DevExpress.Utils.KeyboardHandler.IKeyHashProvider provider, System.Windows.Forms.Keys key, System.Windows.Forms.Keys modifier, Commands.RichEditCommandId id)
		{
			mKeys[Tuple.Create(key, modifier)] = id;
		}

		public void UnregisterKeyHandler(DevExpress.Utils.KeyboardHandler.IKeyHashProvider provider, System.Windows.Forms.Keys key, System.Windows.Forms.Keys modifier)
		{
			mKeys.Remove(Tuple.Create(key, modifier));
		}

		internal bool TryGetCommand(System.Windows.Forms.Keys key, System.Windows.Forms.Keys modifier, out Commands.RichEditCommandId id)
		{
			return mKeys.TryGetValue(Tuple.Create(key, modifier), out id);
		}

		public virtual DevExpress.Utils.Commands.Command CreateHandlerCommand(Commands.RichEditCommandId id)
		{
			IRichEditControl control = View == null ? null : View.Control;
			var owner = control as Xpf.RichEdit.RichEditControl;
			var factory = owner == null ? null : owner.GetService<Services.IRichEditCommandFactoryService>();
			return factory == null ? null : factory.CreateCommand(id);
		}
	}
}

namespace DevExpress.XtraRichEdit.Mouse
{
	public class DefaultMouseHandlerState
	{
		protected DefaultMouseHandlerState(MouseHandler handler) { MouseHandler = handler; }
		public MouseHandler MouseHandler { get; private set; }
		public IRichEditControl Control { get { return MouseHandler.Control; } }
	}

	public class MouseHandler
	{
		protected MouseHandler(IRichEditControl control) { Control = control; }
		public IRichEditControl Control { get; private set; }
		private DefaultMouseHandlerState mState;
		public DefaultMouseHandlerState State { get { return mState ?? (mState = CreateDefaultState()); } }
		protected virtual DefaultMouseHandlerState CreateDefaultState() { return null; }
	}

	public class RichEditMouseHandler : MouseHandler
	{
		protected RichEditMouseHandler(IRichEditControl control) : base(control) { }
	}
}

namespace DevExpress.Xpf.RichEdit
{
	public class XpfRichEditMouseHandler : XtraRichEdit.Mouse.RichEditMouseHandler
	{
		public XpfRichEditMouseHandler(RichEditControl control) : base(control) { }
	}

	public class XpfDefaultMouseHandlerState : XtraRichEdit.Mouse.DefaultMouseHandlerState
	{
		public XpfDefaultMouseHandlerState(XtraRichEdit.Mouse.MouseHandler handler) : base(handler) { }

		/// <summary>Shows the cursor on the control.</summary>
		protected virtual void SetMouseCursor(XtraRichEdit.Utils.RichEditCursor cursor)
		{
			var control = Control as RichEditControl;
			if (control != null && cursor != null) control.Cursor = cursor.Cursor;
		}
	}

	public class XpfDrawingSurface : XtraRichEdit.Drawing.IDrawingSurface
	{
	}

	public class XpfPainterOverwrite : XtraRichEdit.Drawing.Painter
	{
		public XpfPainterOverwrite(XtraRichEdit.Layout.DocumentLayoutUnitConverter converter, XpfDrawingSurface surface) { }
		protected virtual System.Windows.Shapes.Rectangle CreateRectangle() { return new System.Windows.Shapes.Rectangle(); }
		/// <summary>
		/// Nothing is drawn in this stub: the rectangle is created and dropped, and the image and
		/// bounds go unused. The DevExpress painter draws the image into the given bounds.
		/// </summary>
		public virtual void DrawImage(XtraRichEdit.Utils.RichEditImage img, Rectangle bounds) { CreateRectangle(); }
		/// <summary>
		/// This has an empty body in this stub, so the transform is left as it was given.
		/// </summary>
		protected void SetMatrixTransform(System.Windows.Media.MatrixTransform transform, double scale, int offsetX, int offsetY) { }
	}

	public class WpfMeasurementAndDrawingStrategy : XtraRichEdit.Drawing.MeasurementAndDrawingStrategy
	{
		public WpfMeasurementAndDrawingStrategy(DocumentModel documentModel) { DocumentModel = documentModel; }
		public DocumentModel DocumentModel { get; private set; }
		public virtual XtraRichEdit.Drawing.Painter CreateDocumentPainter(XtraRichEdit.Drawing.IDrawingSurface surface)
		{
			return new XpfPainterOverwrite(DocumentModel.LayoutUnitConverter, surface as XpfDrawingSurface);
		}
	}
}

namespace DevExpress.XtraRichEdit.Drawing
{
	public interface IDrawingSurface { }
	public class Painter { }
	public class MeasurementAndDrawingStrategy { }
}

namespace DevExpress.XtraRichEdit.Layout
{
	public enum DocumentLayoutDetailsLevel { None, Page }

	/// <summary>The layout unit converter the program hands on; layout units are document units (1/300 inch) here.</summary>
	public class DocumentLayoutUnitConverter
	{
	}

	public class BoxBounds { public int Top { get; set; } public int Bottom { get; set; } }

	public class Box { public BoxBounds Bounds { get; } = new BoxBounds(); }

	public class BoxCollection : List<Box> { }

	/// <summary>
	/// Every page reports ordinal 1 in this stub. DevExpress gives each layout page its own number.
	/// </summary>
	public class LayoutPage { public int? PageOrdinal { get { return 1; } } }

	public class LayoutPosition
	{
		public LayoutPage Page { get; } = new LayoutPage();
	}

	public class CaretPosition
	{
		private readonly RichEditView mView;
		public CaretPosition(PrintLayoutView view) { mView = view; }
		public LayoutPosition LayoutPosition { get; } = new LayoutPosition();
		/// <summary>
		/// The detail level is ignored here, and the caret always reports a successful update
		/// because there is no layout to bring up to date.
		/// </summary>
		public bool Update(DocumentLayoutDetailsLevel level) { return true; }

		public InputPosition GetInputPosition()
		{
			var control = mView == null ? null : mView.Control as Xpf.RichEdit.RichEditControl;
			if (control == null) return null;
			return new InputPosition { LogPosition = new DocumentLogPosition(control.Document.CaretPosition.ToInt()) };
		}
	}
}

namespace DevExpress.XtraRichEdit.Export
{
	public class PlainTextDocumentExporterOptions
	{
		public Encoding Encoding { get; set; } = Encoding.UTF8;
		public bool ExportBulletsAndNumbering { get; set; } = true;
		public bool ExportHiddenText { get; set; }
		public string FieldCodeStartMarker { get; set; }
		public string FieldCodeEndMarker { get; set; }
		public string FieldResultEndMarker { get; set; }
	}
}

namespace DevExpress.XtraRichEdit.Export.OpenXml
{
	public class WordProcessingMLValue
	{
		public WordProcessingMLValue(string value) { Value = value; }
		internal string Value { get; }
	}

	/// <summary>The .docx writer's border names, as the program patches them.</summary>
	public class WordProcessingMLBaseExporter
	{
		/// <summary>
		/// Only None and Nil are in this stub's table, so every other style keeps the name passed
		/// to BorderName. The DevExpress exporter's table names every border style.
		/// </summary>
		private static readonly Dictionary<BorderLineStyle, WordProcessingMLValue> borderLineStyleTable = new Dictionary<BorderLineStyle, WordProcessingMLValue>
		{
			{ BorderLineStyle.None, new WordProcessingMLValue("none") }, { BorderLineStyle.Nil, new WordProcessingMLValue("nil") },
		};

		/// <summary>The name written for a border style: the table's, where the program may have patched it.</summary>
		internal static string BorderName(BorderLineStyle style, string name)
		{
			WordProcessingMLValue value;
			return borderLineStyleTable.TryGetValue(style, out value) ? value.Value : name;
		}
	}
}

namespace DevExpress.XtraRichEdit.Export.Rtf
{
	public class RtfTableWidthsCalculator
	{
		/// <summary>
		/// The unit converter is ignored in this stub.
		/// </summary>
		public RtfTableWidthsCalculator(Layout.DocumentLayoutUnitConverter converter) { }
	}
}

namespace DevExpress.XtraRichEdit.Tables.Native
{
	public class TableGridColumn { public float Width { get; set; } }

	public class TableGrid
	{
		public List<TableGridColumn> Columns { get; } = new List<TableGridColumn>();
	}

	/// <summary>Works out column widths: each row's cells shared out by preferred width over the given width.</summary>
	public class TableGridCalculator
	{
		/// <summary>
		/// All three arguments are ignored in this stub.
		/// </summary>
		public TableGridCalculator(DocumentModel documentModel, Export.Rtf.RtfTableWidthsCalculator widthsCalculator, int maxTableWidth) { }

		public TableGrid CalculateTableGrid(Model.Table table, int width)
		{
			var grid = new TableGrid();
			int columns = table.mTable.mRows.Count == 0 ? 0 : table.mTable.mRows.Max(r => r.mCells.Sum(c => c.mColumnSpan));
			// Every column gets an equal share of the width, whatever widths the cells prefer. For
			// example, 900 over a widest row spanning 3 columns gives 300 each. The DevExpress
			// calculator takes the cells' widths into account.
			for (int i = 0; i < columns; i++) grid.Columns.Add(new TableGridColumn { Width = columns == 0 ? 0 : width / (float)columns });
			return grid;
		}
	}

	public class SelectedCellsIntervalInRow
	{
		internal SelectedCellsIntervalInRow(API.Native.TableRow row, int start, int end) { mRow = row; NormalizedStartCellIndex = start; NormalizedEndCellIndex = end; }
		private readonly API.Native.TableRow mRow;
		public Model.TableRow Row { get { return new Model.TableRow((API.Native.Implementation.NativeTableRow)mRow); } }
		public int NormalizedStartCellIndex { get; private set; }
		public int NormalizedEndCellIndex { get; private set; }
		public Model.TableCell NormalizedStartCell { get { return Row.Cells[NormalizedStartCellIndex]; } }
		public Model.TableCell NormalizedEndCell { get { return Row.Cells[NormalizedEndCellIndex]; } }
		public int GetNormalizedColumnSpan() { int n = 0; for (int i = NormalizedStartCellIndex; i <= NormalizedEndCellIndex; i++) n += mRow.mCells[i].mColumnSpan; return n; }
	}

	/// <summary>The table cells the selection covers, row by row.</summary>
	public class SelectedCellsCollection
	{
		private readonly List<SelectedCellsIntervalInRow> mRows = new List<SelectedCellsIntervalInRow>();

		internal SelectedCellsCollection(Document document)
		{
			DocumentRange selection = document.Selection;
			int start = selection.Start.ToInt(), end = Math.Max(selection.End.ToInt(), start + 1);
			var cells = document.ParagraphsIn(start, end).Where(p => p.mCell != null).Select(p => p.mCell).Distinct().ToList();
			foreach (var group in cells.GroupBy(c => c.mRow))
			{
				var indexes = group.Select(c => c.Index).ToList();
				mRows.Add(new SelectedCellsIntervalInRow(group.Key, indexes.Min(), indexes.Max()));
			}
		}

		public int RowsCount { get { return mRows.Count; } }
		public SelectedCellsIntervalInRow this[int index] { get { return mRows[index]; } }
		public SelectedCellsIntervalInRow NormalizedFirst { get { return mRows.FirstOrDefault(); } }
	}
}

namespace DevExpress.XtraRichEdit.Utils
{
	public delegate void EmptyDelegate();

	public class RichEditCursor
	{
		/// <summary>
		/// Nothing sets this in this stub, so it is always null, and SetMouseCursor then sets the
		/// control's cursor to null. DevExpress cursors each wrap a cursor to show.
		/// </summary>
		public System.Windows.Input.Cursor Cursor { get; private set; }
	}

	public class LanguageId
	{
		private LanguageId() { }
		public static readonly LanguageId English = new LanguageId();
	}

	/// <summary>An image held in a document.</summary>
	public class RichEditImage
	{
		public RichEditImage(Image image) { NativeImage = image; }
		public Image NativeImage { get; private set; }
		public Size SizeInPixels { get { return NativeImage == null ? Size.Empty : NativeImage.Size; } }
		/// <summary>Size in hundredths of a millimetre.</summary>
		public SizeF SizeInOriginalUnits { get { SizeF d = SizeInDocuments; return new SizeF(d.Width * 2540f / 300f, d.Height * 2540f / 300f); } }
		internal SizeF SizeInDocuments
		{
			get
			{
				if (NativeImage == null) return SizeF.Empty;
				float dx = NativeImage.HorizontalResolution > 0 ? NativeImage.HorizontalResolution : 96f;
				float dy = NativeImage.VerticalResolution > 0 ? NativeImage.VerticalResolution : 96f;
				return new SizeF(NativeImage.Width * 300f / dx, NativeImage.Height * 300f / dy);
			}
		}
	}

	/// <summary>Counts list items: the number each paragraph of a list shows at each level.</summary>
	public class NumberingListCountersCalculator
	{
		private readonly DocumentModel mModel;
		private readonly Model.AbstractNumberingList mList;

		public NumberingListCountersCalculator(DocumentModel documentModel, Model.AbstractNumberingList list) { mModel = documentModel; mList = list; }

		public int[] CalculateRangeCounters(Model.Paragraph paragraph)
		{
			var counters = new int[9];
			Document document = mModel.mDocument;
			foreach (API.Native.Implementation.NativeParagraph p in document.mParagraphs)
			{
				if (p.mListIndex >= 0 && p.mListIndex < document.NumberingLists.Count && document.NumberingLists[p.mListIndex].AbstractNumberingListIndex == mList.Index)
				{
					API.Native.NumberingList list = document.NumberingLists[p.mListIndex];
					int level = Math.Max(0, Math.Min(8, p.mListLevel));
					if (counters[level] == 0) counters[level] = list.Levels[level].OverrideStart ? list.Levels[level].NewStart : list.Levels[level].Start;
					else counters[level]++;
					for (int l = level + 1; l < 9; l++) counters[l] = 0;
				}
				if (p == paragraph.mParagraph) break;
			}
			return counters;
		}
	}
}

namespace DevExpress.XtraRichEdit.Utils.NumberConverters
{
	/// <summary>Writes list numbers as decimal, letters or roman numerals.</summary>
	public class OrdinalBasedNumberConverter
	{
		private readonly int mFormat;
		private OrdinalBasedNumberConverter(int format) { mFormat = format; }

		/// <summary>The format's number is that of NumberingFormat (0 decimal, 1/2 lower/upper letter, 3/4 lower/upper roman).</summary>
		public static OrdinalBasedNumberConverter CreateConverter(Enum format, LanguageId language) { return new OrdinalBasedNumberConverter(Convert.ToInt32(format)); }

		public string ConvertNumber(long value)
		{
			switch (mFormat)
			{
				case 1: return Letters(value).ToLowerInvariant();
				case 2: return Letters(value);
				case 3: return Roman(value).ToLowerInvariant();
				case 4: return Roman(value);
				default: return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		private static string Letters(long value)
		{
			if (value <= 0) return "";
			char c = (char)('A' + (value - 1) % 26);
			return new string(c, (int)((value - 1) / 26) + 1);
		}

		private static string Roman(long value)
		{
			var sb = new StringBuilder();
			int[] n = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
			string[] s = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
			for (int i = 0; i < n.Length; i++) while (value >= n[i]) { sb.Append(s[i]); value -= n[i]; }
			return sb.ToString();
		}
	}
}

namespace DevExpress.XtraRichEdit.Menu
{
	public class XpfRichEditMenuBuilderUIFactory { }

	public class RichEditMenuItem : DevExpress.Utils.Menu.IDXMenuItemBase<Commands.RichEditCommandId>
	{
		public bool BeginGroup { get; set; }
		public object Content { get; set; }
		public System.Windows.Input.ICommand Command { get; set; }
		public object CommandParameter { get; set; }
		public System.Windows.Media.ImageSource Glyph { get; set; }
		public bool IsEnabled { get; set; } = true;
		public bool IsVisible { get; set; } = true;
	}

	public class SpellCheckerCommandBuilder
	{
		private readonly object mControl;
		public SpellCheckerCommandBuilder(object control, XpfRichEditMenuBuilderUIFactory factory) { mControl = control; }

		/// <summary>Adds the spelling items for the marked word at the caret.</summary>
		public void PopulatePopupMenu(object menu)
		{
			var control = mControl as Xpf.RichEdit.RichEditControl;
			var popup = menu as DevExpress.Utils.Menu.IDXPopupMenu<Commands.RichEditCommandId>;
			if (control != null && popup != null) control.AddSpellingItems(popup);
		}
	}
}

namespace DevExpress.XtraSpellChecker
{
	public enum SpellCheckMode { OnDemand, AsYouType }
	public enum CheckSpellingResultType { Correct, Misspelled, Repeated }

	public enum SpellCheckOperation { Cancel, Ignore, IgnoreAll }

	public class AfterCheckWordEventArgs : EventArgs
	{
		/// <summary>
		/// Every argument is dropped in this stub, so a handler can read none of them back.
		/// </summary>
		public AfterCheckWordEventArgs(object editControl, string originalWord, string word, SpellCheckOperation result, Parser.Position startPosition) { }
	}
	public delegate void AfterCheckWordEventHandler(object sender, AfterCheckWordEventArgs e);

	public class WordAddedEventArgs : EventArgs
	{
		/// <summary>
		/// The word is dropped in this stub, so a handler cannot read it back.
		/// </summary>
		public WordAddedEventArgs(string word) { }
	}
	public delegate void WordAddedEventHandler(object sender, WordAddedEventArgs e);

	public class SuggestionBase
	{
		/// <summary>
		/// The distance is dropped in this stub, unlike DevExpress suggestions, which keep it.
		/// </summary>
		public SuggestionBase(string suggestion, int distance) { Suggestion = suggestion; }
		public string Suggestion { get; private set; }
	}

	public class Suggestions : List<SuggestionBase>
	{
		public void Add(string suggestion) { Add(new SuggestionBase(suggestion, 0)); }
	}

	public interface IIgnoreList
	{
		void Add(string word);
		void Add(Parser.Position start, Parser.Position end, string word);
	}

	public interface ICheckSpellingResult
	{
		int Index { get; }
		int Length { get; }
		string Text { get; }
		string Value { get; }
		CheckSpellingResultType Result { get; }
		bool HasError { get; }
	}

	public interface IOptionsSpellings
	{
		void BeginUpdate();
		void EndUpdate();
		DevExpress.Utils.DefaultBoolean CheckFromCursorPos { get; set; }
		DevExpress.Utils.DefaultBoolean CheckSelectedTextFirst { get; set; }
		DevExpress.Utils.DefaultBoolean IgnoreMixedCaseWords { get; set; }
		DevExpress.Utils.DefaultBoolean IgnoreMarkupTags { get; set; }
		DevExpress.Utils.DefaultBoolean IgnoreUpperCaseWords { get; set; }
		DevExpress.Utils.DefaultBoolean IgnoreRepeatedWords { get; set; }
		DevExpress.Utils.DefaultBoolean IgnoreUrls { get; set; }
		DevExpress.Utils.DefaultBoolean IgnoreEmails { get; set; }
		DevExpress.Utils.DefaultBoolean IgnoreWordsWithNumbers { get; set; }
		event EventHandler OptionChanged;
	}

	/// <summary>The spell checker the control calls as the user types and from its context menu.</summary>
	public interface ISpellChecker
	{
		System.Globalization.CultureInfo Culture { get; set; }
		SpellCheckMode SpellCheckMode { get; set; }
		ICheckSpellingResult CheckText(object control, string text, int index, System.Globalization.CultureInfo culture);
		Suggestions GetSuggestions(string word, System.Globalization.CultureInfo culture);
		void IgnoreAll(object control, string word);
		void AddToDictionary(string word);
		void RegisterIgnoreList(object control, IIgnoreList ignoreList);
		void UnregisterIgnoreList(object control);
		event EventHandler SpellCheckModeChanged;
		event WordAddedEventHandler WordAdded;
		event AfterCheckWordEventHandler AfterCheckWord;
	}
}

namespace DevExpress.XtraSpellChecker.Parser
{
	public class Position
	{
		public static readonly Position Null = new Position();
	}
}
