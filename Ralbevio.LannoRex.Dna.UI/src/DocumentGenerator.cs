/*
 * Builds a rich-text document on a worker thread and keeps it as DOCX bytes that can later be
 * converted to other formats. Subclasses supply the body through AppendDocumentCore. The base
 * class sets up the editor, brings in project styles, adds a title page, and provides
 * append/insert helpers plus brace-delimited placeholder replacement. StartCore runs a fixed
 * sequence: initialize, prepareEditor, addProjectStyles, addDocumentStyles, title page, body, then
 * makeStyleNamesReadable. After that it pins table widths, refreshes fields, patches the saved
 * package XML and stores the bytes in mPreFinalizedDocx. SaveConvertedDocument turns those bytes
 * into the requested format later, even though the editor itself is disposed when StartCore ends.
 */
namespace Ralbevio.LannoRex.Dna.UI {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Threading;
	using System.Xml;
	using DevExpress.Utils.Commands;
	using DevExpress.XtraRichEdit;
	using DevExpress.XtraRichEdit.API.Native;
	using DevExpress.XtraRichEdit.API.Native.Implementation;
	using DevExpress.XtraRichEdit.Commands;
	using DevExpress.XtraRichEdit.Internal;
	using DevExpress.XtraRichEdit.Services.Implementation;
	using DevExpress.XtraRichEdit.Utils;
	using ICSharpCode.SharpZipLib.Zip;
	using Ralbevio.LannoRex.Dna.Serialization;
	using Ralbevio.LannoRex.Dna.UI.Properties;
	using Box = DevExpress.XtraRichEdit.Layout.Box;
	using LoadFormat = Aspose.Words.LoadFormat;
	using LoadOptions = Aspose.Words.LoadOptions;
	using SaveFormat = Aspose.Words.SaveFormat;
	using RichEditCharacterStyle = DevExpress.XtraRichEdit.API.Native.CharacterStyle;
	using RichEditParagraphStyle = DevExpress.XtraRichEdit.API.Native.ParagraphStyle;
	using CharacterStyle = Ralbevio.LannoRex.Dna.CharacterStyle;
	using ParagraphStyle = Ralbevio.LannoRex.Dna.ParagraphStyle;

	/// <summary>
	/// Abstract generator that reports Progress from 0 to 100 while StartCore runs. The
	/// editor-based helpers below are only usable during that run, because the editor exists only
	/// between initialize and the end of StartCore.
	/// </summary>
	internal abstract class DocumentGenerator : OperationWithProgress, IDisposable {
		#region Constants

		/// <summary>
		/// Paragraph terminator used by every Line/Text append helper. InsertFormattedText trims
		/// the resulting paragraph mark off the range it returns.
		/// </summary>
		protected const string NewLine = "\r\n";
		protected const string Tab = "\t";
		protected const string PageBreak = "\f";
		/// <summary>
		/// Paragraph style looked up by exact name in appendTitlePage. If no editor style has this
		/// name, the project-name line is given a null style.
		/// </summary>
		private const string TitleStyleName = "TITLE¤";

		#endregion

		#region Nested Types

		/// <summary>
		/// Per-row data collected from word/document.xml when a table lacks a grid. The two arrays
		/// are parallel, with one slot per w:tc: the cell's gridSpan (default 1) and its parsed dxa
		/// width, or null.
		/// </summary>
		private struct RowWidthInfo {
			public long[] CellSpans;
			public long?[] CellWidths;

			public RowWidthInfo(long[] cellSpans, long?[] cellWidths) {
				this.CellSpans = cellSpans;
				this.CellWidths = cellWidths;
			}
		}

		/// <summary>
		/// Lets the editor model queue UI work onto the WPF dispatcher asynchronously through
		/// BeginInvoke. StartCore registers it on the model next to the layout service before
		/// fields are updated.
		/// </summary>
		private class ThreadSyncService : IThreadSyncService {
			private System.Windows.Threading.Dispatcher mDispatcher;

			public ThreadSyncService(System.Windows.Threading.Dispatcher dispatcher) {
				this.mDispatcher = dispatcher;
			}

			public void EnqueueInvokeInUIThread(EmptyDelegate action) {
				this.mDispatcher.BeginInvoke(action);
			}
		}

		/// <summary>
		/// SharpZipLib data source for a rewritten package part. Each GetSource call serialises the
		/// XmlDocument into a fresh memory stream and rewinds it, so the zip update reads the whole
		/// part from its start.
		/// </summary>
		private class XmlDataSource : IStaticDataSource {
			private XmlDocument mDocument;

			public XmlDataSource(XmlDocument document) {
				this.mDocument = document;
			}

			public Stream GetSource() {
				MemoryStream stream = new MemoryStream();
				this.mDocument.Save(stream);
				stream.Seek(0, SeekOrigin.Begin);
				return stream;
			}
		}

		/// <summary>
		/// Insert-table command that skips the dialog. ForceExecute passes the row and column
		/// counts fixed at construction straight to ShowInsertTableFormCallback.
		/// </summary>
		public class CustomInsertTableCommand : InsertTableCommand {
			int rowCount;
			int columnCount;
			public CustomInsertTableCommand(RichEditorPlus control, int rowCount, int columnCount) : base(control) {
				this.rowCount = rowCount;
				this.columnCount = columnCount;
			}
			public override void ForceExecute(ICommandUIState state) {
				this.ShowInsertTableFormCallback(new CreateTableParameters(rowCount, columnCount), state);
			}
		}

		/// <summary>
		/// Defines a table of contents position.
		/// </summary>
		protected class TocReplacementInfo {
			/// <summary>
			/// Character offset of the opening brace of a table-of-contents placeholder.
			/// </summary>
			public int Start;
			/// <summary>
			/// Length of the placeholder text that was consumed, or 0 when TOC replacement was not
			/// allowed and the placeholder text was left in place.
			/// </summary>
			public int OriginalLength;
		}


		/// <summary>
		/// When document is null, the callback only computes and returns the text, which is how
		/// GetReplacementExample uses it. Otherwise it also replaces the range of the given length
		/// starting at start.
		/// </summary>
		delegate string ReplacementCallback(DocumentGenerator generator, SubDocument document, DocumentPosition start, int length);

		/// <summary>
		/// One placeholder kind: Replacement is the user-visible token (it may contain spaces),
		/// HelpText is its description, and CreationFunction produces or inserts the value.
		/// </summary>
		class ReplacementInfo {
			public string Replacement;
			public ReplacementCallback CreationFunction;
			public string HelpText;

			public ReplacementInfo(string replacement, string helpText, ReplacementCallback creationFunction) {
				this.Replacement = replacement;
				this.CreationFunction = creationFunction;
				this.HelpText = helpText;
			}
		}

		/// <summary>
		/// Temporarily renames the editor character style stored under the hyperlink style's
		/// internal name to its visible project name. Dispose renames it back once and then clears
		/// both fields, so a second Dispose does nothing. If no style has the internal name,
		/// neither step changes anything.
		/// </summary>
		class HyperlinkEnabler : IDisposable {
			private string mRestoredName;
			private RichEditCharacterStyle mStyle;

			public HyperlinkEnabler(Project project, RichEditorPlus editor) {
				this.mRestoredName = StyleUtility.GetInternalStyleName(project.GetStandardStyle(StandardStyleId.Hyperlink));
				string newName = project.GetStandardStyle(StandardStyleId.Hyperlink).Name;
				this.mStyle = editor.Document.CharacterStyles[this.mRestoredName];
				if (this.mStyle != null) {
					this.mStyle.Name = newName;
				}
			}

			public void Dispose() {
				if (this.mStyle != null && this.mRestoredName != null) {
					this.mStyle.Name = this.mRestoredName;
					this.mStyle = null;
					this.mRestoredName = null;
				}
			}
		}

		#endregion

		#region Fields

		/// <summary>
		/// Token strings come from resources. The *Comparison variants have spaces removed so they
		/// can be matched against placeholder text that performReplacement has stripped of
		/// whitespace.
		/// </summary>
		private static readonly string TocReplacement;
		private static readonly string PageNumberReplacement;
		private static readonly string PageCountReplacement;
		private static readonly string TocReplacementComparison;
		internal static readonly string PageNumberReplacementComparison;
		internal static readonly string PageCountReplacementComparison;
		/// <summary>
		/// Keyed by the token with spaces removed, compared case-insensitively. Every lookup must
		/// strip the key the same way.
		/// </summary>
		private static readonly Dictionary<string, ReplacementInfo> ReplacementTable;

		/// <summary>
		/// Created in initialize, then disposed and set to null in StartCore's outer finally block.
		/// </summary>
		private RichEditorPlus mEditor;
		/// <summary>
		/// Patched DOCX package produced by the last complete run. initialize resets it to null,
		/// and SaveConvertedDocument writes nothing while it is null.
		/// </summary>
		private byte[] mPreFinalizedDocx;
		private Project mProject;
		private ProjectStorage mStorage;
		/// <summary>
		/// Every paragraph and character style name present after project names were restored; it
		/// is filled by makeStyleNamesReadable. ReplaceStyleName depends on it, so it is null until
		/// that step has run.
		/// </summary>
		private HashSet<string> mUsedStyleNames;
		/// <summary>
		/// One position per TOC placeholder expanded with allowToc set, each pointing one character
		/// past where the placeholder began. The list is recreated on every initialize.
		/// </summary>
		private List<DocumentPosition> mTocPositions;
		/// <summary>
		/// Set by Dispose. After that, StartCore throws ObjectDisposedException.
		/// </summary>
		private bool mIsDisposed;

		#endregion

		#region Properties

		protected abstract string DocumentTitle {
			get;
		}

		protected virtual string DocumentSubtitle {
			get { return null; }
		}

		protected virtual string SupplementalTitle {
			get { return null; }
		}

		protected virtual bool IncludeTitlePage {
			get { return true; }
		}

		protected Project Project {
			get { return this.mProject; }
		}

		protected ProjectStorage Storage {
			get { return this.mStorage; }
		}

		protected RichEditorPlus Editor {
			get { return this.mEditor; }
		}

		/// <summary>
		/// Page setup applied in CreateNewDocument; by default the project's own.
		/// </summary>
		protected virtual PageSetupInfo PageSetup {
			get { return this.mProject.PageSetup; }
		}

		/// <summary>
		/// Decides which conditional blocks survive in performReplacement. (S) content is kept when
		/// this is false, and (C) content is kept when it is true.
		/// </summary>
		protected abstract bool IsComparisonDocument {
			get;
		}

		protected HashSet<string> UsedStyleNames {
			get { return this.mUsedStyleNames; }
		}

		/// <summary>
		/// Upper bound used by SelectChange's range check; the base has no changes.
		/// </summary>
		public virtual int ChangeCount {
			get { return 0; }
		}

		protected List<DocumentPosition> TocPositions {
			get { return this.mTocPositions; }
		}

		/// <summary>
		/// Value substituted for the source-name placeholder by its ReplacementTable entry.
		/// </summary>
		protected abstract string SourceDocumentName {
			get;
		}

		protected abstract string ComparisonDocumentName {
			get;
		}

		protected abstract string SourceSnapshotName {
			get;
		}

		#endregion

		#region Construction

		/// <summary>
		/// Fills ReplacementTable once per AppDomain. Dictionary.Add throws if two tokens become
		/// equal after removing spaces and ignoring case, and the type then fails to initialise.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		[SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "Ralbevio.LannoRex.Dna.UI.DocumentGenerator.simpleReplace(TXTextControl.TextControl,TXTextControl.HeaderFooter,System.Int32,System.Int32,System.String)")]
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		static DocumentGenerator() {
			TocReplacement = Resources.Replacement_TableOfContents;
			PageNumberReplacement = Resources.Replacement_PageNumber;
			PageCountReplacement = Resources.Replacement_PageCount;
			// Only spaces are stripped here. Tabs and line breaks are removed from the placeholder
			// text at match time instead.
			TocReplacementComparison = TocReplacement.Replace(" ", "");
			PageNumberReplacementComparison = PageNumberReplacement.Replace(" ", "");
			PageCountReplacementComparison = PageCountReplacement.Replace(" ", "");
			ReplacementTable = new Dictionary<string, ReplacementInfo>(StringComparer.OrdinalIgnoreCase);
			var tempTable = new ReplacementInfo[] {
				new ReplacementInfo(
					TocReplacement,
					Resources.Replacement_TableOfContents_Description,
					(generator, document, start, length) => {
						// The TOC token is replaced with two paragraph marks. performReplacement
						// records a position inside them in TocPositions.
						simpleReplace(document, start, length, NewLine + NewLine);
						return NewLine + NewLine;
					}),
				new ReplacementInfo(
					Resources.Replacement_ProjectName,
					Resources.Replacement_ProjectName_Description,
					(generator, document, start, length) => simpleReplace(document, start, length, ProjectUtility.GetUserVisibleProjectName(generator.mProject, generator.mStorage))),
				new ReplacementInfo(
					Resources.Replacement_AuthorName,
					Resources.Replacement_AuthorName_Description,
					(generator, document, start, length) => simpleReplace(document, start, length, generator.mProject.AuthorName)),
				new ReplacementInfo(
					Resources.Replacement_Organization,
					Resources.Replacement_Organization_Description,
					(generator, document, start, length) => simpleReplace(document, start, length, generator.mProject.CompanyName)),
				new ReplacementInfo(
					Resources.Replacement_FileName,
					Resources.Replacement_FileName_Description,
					(generator, document, start, length) => simpleReplace(document, start, length, generator.mStorage == null ? string.Empty : generator.mStorage.Name)),
				new ReplacementInfo(
					Resources.Replacement_DateLong,
					Resources.Replacement_DateLong_Description,
					(generator, document, start, length) => simpleReplace(document, start, length, DateTimeOffset.Now.ToString("D", CultureInfo.CurrentCulture))),
				new ReplacementInfo(
					Resources.Replacement_DateShort,
					Resources.Replacement_DateShort_Description,
					(generator, document, start, length) => simpleReplace(document, start, length, DateTimeOffset.Now.ToString("d", CultureInfo.CurrentCulture))),
				new ReplacementInfo(
					Resources.Replacement_Time,
					Resources.Replacement_Time_Description,
					(generator, document, start, length) => simpleReplace(document, start, length, DateTimeOffset.Now.ToString("T", CultureInfo.CurrentCulture))),
				new ReplacementInfo(
					Resources.Replacement_SourceName,
					Resources.Replacement_SourceName_Description,
					(generator, document, start, length) => simpleReplace(document, start, length, generator.SourceDocumentName)),
				new ReplacementInfo(
					Resources.Replacement_ComparisonName,
					Resources.Replacement_ComparisonName_Description,
					(generator, document, start, length) => simpleReplace(document, start, length, generator.ComparisonDocumentName)),
				new ReplacementInfo(
					Resources.Replacement_SourceSnapshot,
					Resources.Replacement_SourceSnapshot_Description,
					(generator, document, start, length) => simpleReplace(document, start, length, generator.SourceSnapshotName)),
				new ReplacementInfo(
					PageNumberReplacement,
					Resources.Replacement_PageNumber_Description,
					(generator, document, start, length) => {
						// Replaces the token with the field code PAGE, turns that same range into
						// a field with its codes hidden, and returns the current field result.
						// With no document there is nothing to render, so it returns an empty
						// string.
						if (document != null) {
						    DocumentRange range = document.CreateRange(start, length);
							document.Replace(range, "PAGE");
							Field field = document.Fields.Add(range);
							field.ShowCodes = false;
							return document.GetText(field.ResultRange);
						}
						else {
							return string.Empty;
						}
					}),
				new ReplacementInfo(
					PageCountReplacement,
					Resources.Replacement_TotalPages_Description,
					(generator, document, start, length) => {
						// Same as the page-number entry, but uses the NUMPAGES field code for the
						// total page count.
						if (document != null) {
						    DocumentRange range = document.CreateRange(start, length);
							document.Replace(range, "NUMPAGES");
							Field field = document.Fields.Add(range);
							field.ShowCodes = false;
							return document.GetText(field.ResultRange);
						}
						else {
							return string.Empty;
						}
					}),
			};
			// Keys have their spaces removed, so a token typed inside braces with extra spaces,
			// tabs or line breaks still matches after performReplacement strips them.
			foreach (var info in tempTable) {
				ReplacementTable.Add(info.Replacement.Replace(" ", ""), info);
			}
		}

		/// <summary>
		/// A null value becomes an empty string. The document is edited only when one is supplied,
		/// and the returned text is what was, or would be, inserted.
		/// </summary>
		private static string simpleReplace(SubDocument document, DocumentPosition start, int length, string text) {
			text = text ?? string.Empty;
			if (document != null) {
			    document.Replace(document.CreateRange(start, length), text);
			}
			return text;
		}

		/// <summary>
		/// Returns the display forms with their spaces intact, in the dictionary's enumeration
		/// order.
		/// </summary>
		internal static IEnumerable<string> GetStaticReplacements() {
			return ReplacementTable.Values.Select(info => info.Replacement);
		}

		/// <summary>
		/// The lookup strips spaces the same way the keys were built. An unknown token returns an
		/// empty string, and a null argument throws NullReferenceException when Replace is called
		/// on it.
		/// </summary>
		internal static string GetReplacementHelpText(string replacement) {
			ReplacementInfo info;
			if (ReplacementTable.TryGetValue(replacement.Replace(" ", ""), out info)) {
				return info.HelpText;
			}
			else {
				return string.Empty;
			}
		}

		/// <summary>
		/// Page tokens get the fixed samples 3 and 15, and the TOC gets nothing. Every other token
		/// runs its real callback against a temporary SpecDocumentGenerator built from the context,
		/// with a null document so nothing is edited. Date and time tokens therefore show the
		/// current clock.
		/// </summary>
		internal static string GetReplacementExample(string replacement, ApplicationContext context) {
			ReplacementInfo info;
			if (ReplacementTable.TryGetValue(replacement.Replace(" ", ""), out info)) {
				if (info.Replacement == PageNumberReplacement) {
					return "3";
				}
				else if (info.Replacement == PageCountReplacement) {
					return "15";
				}
				else if (info.Replacement == TocReplacement) {
					return string.Empty;
				}
				else {
					using (SpecDocumentGenerator generator = new SpecDocumentGenerator(
						context.Storage,
						context.SpecOptions,
						context.DirectProjectSettings,
						context.Project)) {
						// initialize is needed so the temporary generator has an editor and TOC
						// list. Disposing the generator at the end of the using block also
						// disposes that editor.
						generator.initialize();
						return info.CreationFunction(generator, null, null, 0);
					}
				}
			}
			else {
				return string.Empty;
			}
		}

		/// <summary>
		/// A project is required. Storage may be null, in which case the file-name placeholder
		/// expands to an empty string.
		/// </summary>
		protected DocumentGenerator(Project project, ProjectStorage storage) {
			if (project == null) {
				throw new ArgumentNullException("project");
			}
			this.mProject = project;
			this.mStorage = storage;
		}

		#endregion

		#region Helpers

		public void Dispose() {
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Marks the instance disposed and disposes any editor still held. StartCore normally
		/// disposes the editor itself already.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			this.mIsDisposed = true;
			if (this.mEditor != null) {
				this.mEditor.Dispose();
			}
		}

		private void checkDisposed() {
			if (this.mIsDisposed) {
				throw new ObjectDisposedException(this.GetType().FullName);
			}
		}

		#endregion

		#region Methods

		internal string GetDocumentTitle() {
			return this.DocumentTitle;
		}

		public DocumentGenerator Clone(ProjectStorage newStorage) {
			return this.CreateClone(newStorage);
		}

		protected abstract DocumentGenerator CreateClone(ProjectStorage newStorage);

		/// <summary>
		/// Returns bytes only after a finished, uncancelled, error-free run, and null otherwise.
		/// XPS is not one of needsFinalization's listed cases, so it always goes through the Aspose
		/// path.
		/// </summary>
		public byte[] GetGeneratedXps() {
			if (this.IsFinished && !this.IsCanceled && this.Error == null) {
				using (MemoryStream xpsStream = new MemoryStream()) {
					this.SaveConvertedDocument(xpsStream, SaveFormat.Xps);
					return xpsStream.ToArray();
				}
			}
			else {
				return null;
			}
		}

		/// <summary>
		/// There are three routes. Formats needing finalization are reloaded into Aspose.Words,
		/// passed to FinalizeDocument, have their fields refreshed, and are saved. Docx without
		/// finalization is copied verbatim. Anything else is reloaded into a new DevExpress editor
		/// and saved through convertFormat.
		/// </summary>
		public void SaveConvertedDocument(Stream stream, SaveFormat format) {
			if (this.mPreFinalizedDocx == null) {
				// Generate was not called -- nothing to do
				return;
			}
			if (this.needsFinalization(format)) {
				Aspose.Words.Document document;
				using (MemoryStream wordStream = new MemoryStream(this.mPreFinalizedDocx)) {
					// The Aspose document is fully constructed inside the using block, so the
					// memory stream is needed only during loading.
					document = new Aspose.Words.Document(wordStream, new LoadOptions() { LoadFormat = LoadFormat.Docx });
				}
				this.FinalizeDocument(document);
				// Fields are updated after the subclass hook so their results reflect any edits it
				// made.
				document.UpdateFields();
				document.Save(stream, format);
			}
			else if (format == SaveFormat.Docx) {
				stream.Write(this.mPreFinalizedDocx, 0, this.mPreFinalizedDocx.Length);
			}
			else {
				// Only Doc, and the other listed formats whose NeedsFinalizationCore returns
				// false, reach this branch. All of them have a mapping in convertFormat, so its
				// default throw is not hit from here.
				using (DevExpress.Xpf.RichEdit.RichEditControl editor = new DevExpress.Xpf.RichEdit.RichEditControl()) {
					using (MemoryStream wordStream = new MemoryStream(this.mPreFinalizedDocx)) {
						editor.LoadDocument(wordStream, DevExpress.XtraRichEdit.DocumentFormat.OpenXml);
					}
					editor.SaveDocument(stream, this.convertFormat(format));
				}
			}
		}

		private DevExpress.XtraRichEdit.DocumentFormat convertFormat(SaveFormat format){
			switch (format){
				case SaveFormat.Doc:
					return DevExpress.XtraRichEdit.DocumentFormat.Doc;
				case SaveFormat.Docx:
					return DevExpress.XtraRichEdit.DocumentFormat.OpenXml;
				case SaveFormat.WordML:
					return DevExpress.XtraRichEdit.DocumentFormat.WordML;
				case SaveFormat.Rtf:
					return DevExpress.XtraRichEdit.DocumentFormat.Rtf;
				case SaveFormat.Epub:
					return DevExpress.XtraRichEdit.DocumentFormat.ePub;
				case SaveFormat.Odt:
					return DevExpress.XtraRichEdit.DocumentFormat.OpenDocument;
				case SaveFormat.Mhtml:
					return DevExpress.XtraRichEdit.DocumentFormat.Mht;
				case SaveFormat.Html:
					return DevExpress.XtraRichEdit.DocumentFormat.Html;
				case SaveFormat.Text:
					return DevExpress.XtraRichEdit.DocumentFormat.PlainText;
				default:
					throw new InvalidEnumArgumentException("format", (int) format, typeof(SaveFormat));
				}
		}

		/// <summary>
		/// Doc always bypasses finalization. A format not listed, such as Xps, always requires it,
		/// because convertFormat has no DevExpress equivalent for it. Listed formats defer to the
		/// subclass.
		/// </summary>
		private bool needsFinalization(SaveFormat format) {
			switch (format) {
				case SaveFormat.Doc: // Doc has trouble with table width; Auto would be the only different setting. Also, `DOCPROPERTY` fields do not update properly.
					return false;
				case SaveFormat.Docx:
				case SaveFormat.WordML:
				case SaveFormat.Epub:
				case SaveFormat.Odt:
				case SaveFormat.Html:
				case SaveFormat.Mhtml: // The requirements are the same as Html
				case SaveFormat.Rtf:
				case SaveFormat.Text:
					return this.NeedsFinalizationCore(format);
				default:
					return true;
			}
		}

		/// <summary>
		/// Default: every listed format is finalized through Aspose.Words.
		/// </summary>
		protected virtual bool NeedsFinalizationCore(SaveFormat format) {
			return true;
		}

		/// <summary>
		/// Performs the generation.
		/// </summary>
		protected sealed override void StartCore() {
			// Progress budget for the run: 0.2 after initialize, 0.5 after the editor is prepared,
			// 2.5 spread across project styles, 3.5 to 4 for the title page, 93.5 for the body (4
			// to 97.5), then 100. A cancellation check returns early and leaves mPreFinalizedDocx
			// null. The outer finally block disposes the editor on every path.
			this.checkDisposed();
			try {
				this.initialize();
				if (this.IsCanceled) {
					return;
				}
				this.Progress = 0.2;
				try {
					// BeginUpdate is paired with EndUpdate in the inner finally block, so the
					// editor leaves batch mode even when cancelled.
					this.mEditor.BeginUpdate();
					this.prepareEditor();
					if (this.IsCanceled) {
						return;
					}
					this.Progress = 0.5;

					// The returned object restores readable style names. It is handed to
					// makeStyleNamesReadable, which disposes it after the body has been appended.
					IDisposable styleNameRestorer = this.addProjectStyles(2.5);
					if (this.IsCanceled) {
						return;
					}

					// The base hook does nothing with its 0.5 share; Progress is set to 3.5
					// explicitly afterwards.
					this.addDocumentStyles(0.5);
					if (this.IsCanceled) {
						return;
					}

					this.Progress = 3.5;
					if (this.IncludeTitlePage) {
						this.appendTitlePage();
						if (this.IsCanceled) {
							return;
						}
					}

					this.Progress = 4;
					// The subclass is expected to advance Progress by at most 93.5, which is
					// exactly the gap between 4 and 97.5.
					this.AppendDocumentCore(93.5); // 4 - 97.5

					this.Progress = 97.5;
					this.makeStyleNamesReadable(styleNameRestorer);
					if (this.IsCanceled) {
						return;
					}
				}
				finally {
					this.mEditor.EndUpdate();
				}

				// Lock AutoFit width tables to the physical width available
				List<Table> tables = new List<Table>(this.mEditor.Document.Tables);
				foreach (Table table in tables) {
					Section section = this.mEditor.Document.GetSection(table.Range.Start);
					this.lockTableWidths(table, section);
				}

				// Only Primary header and footer tables are width-locked here, each inside its own
				// Begin/EndUpdate pair.
				foreach (Section section in this.mEditor.Document.Sections) {
					if (section.HasHeader(HeaderFooterType.Primary)) {
						SubDocument header = section.BeginUpdateHeader();
						tables = new List<Table>(header.Tables);
						foreach (Table table in tables) {
							this.lockTableWidths(table, section);
						}
						section.EndUpdateHeader(header);
					}
					if (section.HasFooter(HeaderFooterType.Primary)) {
						SubDocument footer = section.BeginUpdateFooter();
						tables = new List<Table>(footer.Tables);
						foreach (Table table in tables) {
							this.lockTableWidths(table, section);
						}
						section.EndUpdateFooter(footer);
					}
				}

				// Update page count field results to eliminate the page zero bug

				using (InnerRichEditDocumentServer documentServer = new InnerRichEditDocumentServer(this.mEditor, this.mEditor.Model)) {
					// A document server over the same model supplies the layout service.
					// Registering it, together with the dispatcher-backed sync service, on the
					// editor model precedes the field updates below.
					documentServer.BeginInitialize();
					documentServer.EndInitialize();

					IDocumentLayoutService documentLayoutService = documentServer.GetService<IDocumentLayoutService>();
					this.mEditor.Model.AddService(typeof(IDocumentLayoutService), documentLayoutService);
					this.mEditor.Model.AddService(typeof(IThreadSyncService), new ThreadSyncService(this.mEditor.Dispatcher));

					foreach (Section section in this.mEditor.Document.Sections) {
						// Fields are refreshed for every header and footer type, not just Primary,
						// and their codes are hidden.
						foreach (HeaderFooterType type in Enum.GetValues(typeof(HeaderFooterType))) {
							if (section.HasHeader(type)) {
								SubDocument header = section.BeginUpdateHeader(type);
								foreach (Field field in header.Fields) {
									field.Update();
									field.ShowCodes = false;
								}
								section.EndUpdateHeader(header);
							}

							if (section.HasFooter(type)) {
								SubDocument footer = section.BeginUpdateFooter(type);
								foreach (Field field in footer.Fields) {
									field.Update();
									field.ShowCodes = false;
								}
								section.EndUpdateFooter(footer);
							}
						}
					}

					// Main-body fields get the same update and hidden codes.
					foreach (Field field in this.mEditor.Document.Fields) {
						field.Update();
						field.ShowCodes = false;
					}

					// The internal default character style is given the name Word uses for its
					// built-in default before saving. Only the first match is renamed.
					foreach (RichEditCharacterStyle style in this.mEditor.Document.CharacterStyles) {
						if (style.Name == StyleUtility.DefaultCharacterStyleName) {
							style.Name = "Default Paragraph Font";
							break;
						}
					}

					// The document is saved as OpenXML, and the saved bytes are then opened as a
					// zip so individual package parts can be patched. The second FindEntry
					// argument makes the name match case-insensitive.
					using (MemoryStream docStream = new MemoryStream()) {
						this.mEditor.SaveDocument(docStream, DevExpress.XtraRichEdit.DocumentFormat.OpenXml);
						docStream.Seek(0, SeekOrigin.Begin);
						using (ZipFile zip = new ZipFile(docStream)) {
							int index = zip.FindEntry("word/document.xml", true);
							if (index >= 0) {
								ZipEntry ze = zip[index];
								XmlDocument xdoc = new XmlDocument();
								xdoc.XmlResolver = null;
								using (Stream is_ = zip.GetInputStream(ze)) {
									xdoc.Load(is_);
								}

								XmlNamespaceManager xmlns = new XmlNamespaceManager(xdoc.NameTable);
								xmlns.AddNamespace("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
								xmlns.AddNamespace("v", "urn:schemas-microsoft-com:vml");
								// Ensure table cells have content
								foreach (XmlNode node in xdoc.SelectNodes("descendant::w:tc", xmlns)) {
									// An OOXML table cell must contain a paragraph, so a cell with
									// no direct w:p child gets an empty one appended.
									if (node.SelectSingleNode("child::w:p", xmlns) == null) {
										XmlNode paragraph = xdoc.CreateElement("w", "p", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
										node.AppendChild(paragraph);
									}
								}
								// Make sure tables have grids for proper row spanning
								foreach (XmlNode node in xdoc.SelectNodes("descendant::w:tbl", xmlns)) {
									// Tables that already have a w:tblGrid are left alone.
									// Otherwise the column count is the largest per-row sum of
									// gridSpan values. For example, a row of spans [2,1] and a row
									// of [1,1,1] both give 3 columns.
									if (node.SelectSingleNode("child::w:tblGrid", xmlns) == null) {
										long maxColumns = 0;
										List<RowWidthInfo> rowInfos = new List<RowWidthInfo>();
										foreach (XmlNode row in node.SelectNodes("child::w:tr", xmlns)) {
											long columnCount = 0;
											XmlNodeList cells = row.SelectNodes("child::w:tc", xmlns);
											long[] cellSpans = new long[cells.Count];
											long?[] cellWidths = new long?[cells.Count];
											int n = 0;
											foreach (XmlNode cell in cells) {
												long colSpan = 1;
												XmlNode colSpanNode = cell.SelectSingleNode("child::w:tcPr/w:gridSpan", xmlns);
												if (colSpanNode != null) {
													XmlAttribute colSpanAttr = colSpanNode.Attributes["val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main"];
													if (colSpanAttr != null) {
														colSpan = XmlConvert.ToInt64(colSpanAttr.Value);
													}
												}
												cellSpans[n] = colSpan;
												if (colSpan == 1) {
													// Only widths typed as dxa are read, parsed with the
													// invariant culture. Other width types, or values
													// that fail to parse, stay null.
													XmlNode widthNode = cell.SelectSingleNode("child::w:tcPr/w:tcW[@w:type='dxa']", xmlns);
													if (widthNode != null) {
														XmlAttribute widthAttribute = widthNode.Attributes["w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main"];
														if (widthAttribute != null) {
															string widthString = widthAttribute.Value;
															long result;
															if (long.TryParse(widthString, NumberStyles.Integer, CultureInfo.InvariantCulture, out result)) {
																cellWidths[n] = result;
															}
														}
													}
												}
												++n;
												columnCount += colSpan;
											}
											rowInfos.Add(new RowWidthInfo(cellSpans, cellWidths));
											if (columnCount > maxColumns) {
												maxColumns = columnCount;
											}
										}
										// A table with no cells in any row gets no grid.
										if (maxColumns > 0) {
											long?[] widths = this.getGridWidths(rowInfos, maxColumns);

											// Append a grid to the table
											XmlNode tblGrid = xdoc.CreateElement("w", "tblGrid", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
											// One w:gridCol is written per column. The w:w
											// attribute is written only when getGridWidths found a
											// width for that column.
											for (int n = 0; n < maxColumns; ++n) {
												XmlNode gridNode = xdoc.CreateElement("w", "gridCol", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
												if (widths[n].HasValue) {
													XmlAttribute widthAttribute = xdoc.CreateAttribute("w", "w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
													widthAttribute.Value = XmlConvert.ToString(widths[n].Value);
													gridNode.Attributes.Append(widthAttribute);
												}
												tblGrid.AppendChild(gridNode);
											}

											// The grid is placed after w:tblPr when present,
											// otherwise before the first row. With neither,
											// InsertAfter with a null reference node puts it first
											// among the table's children.
											XmlNode tblPr = node.SelectSingleNode("child::w:tblPr", xmlns);
											if (tblPr != null) {
												node.InsertAfter(tblGrid, tblPr);
											}
											else {
												XmlNode tr = node.SelectSingleNode("child::w:tr", xmlns);
												if (tr != null) {
													node.InsertBefore(tblGrid, tr);
												}
												else {
													node.InsertAfter(tblGrid, null);
												}
											}
										}
									}
								}

								// The part is replaced by deleting it and adding a same-named
								// entry inside one update. XmlDataSource serialises the edited XML
								// at commit time.
								zip.BeginUpdate();
								zip.Delete(ze);
								zip.Add(new XmlDataSource(xdoc), "word/document.xml");
								zip.CommitUpdate();
							}
							index = zip.FindEntry("word/numbering.xml", true);
							if (index >= 0) {
								ZipEntry ze = zip[index];
								XmlDocument xdoc = new XmlDocument();
								xdoc.XmlResolver = null;
								using (Stream is_ = zip.GetInputStream(ze)) {
									xdoc.Load(is_);
								}

								XmlNamespaceManager xmlns = new XmlNamespaceManager(xdoc.NameTable);
								xmlns.AddNamespace("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
								// Ensure w:val is at least 8 characters long (XPS Document Writer bug)
								foreach (XmlNode node in xdoc.SelectNodes("w:numbering/w:abstractNum/w:nsid", xmlns)) {
									XmlAttribute attr = node.Attributes["val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main"];
									// Short nsid values are left-padded with zeros to eight
									// characters. For example, 1A2B becomes 00001A2B; values of
									// eight or more characters are untouched.
									if (attr != null && attr.Value != null && attr.Value.Length < 8) {
										attr.Value = new string('0', 8 - attr.Value.Length) + attr.Value;
									}
								}
								zip.BeginUpdate();
								zip.Delete(ze);
								zip.Add(new XmlDataSource(xdoc), "word/numbering.xml");
								zip.CommitUpdate();
							}
						}
						// The stored bytes come from docStream after both parts have been
						// rewritten and committed.
						this.mPreFinalizedDocx = docStream.ToArray();
					}
				}
				if (this.IsCanceled) {
					return;
				}

				// Progress reaches 100 only when the whole run finished without cancellation.
				this.Progress = 100;
			}
			finally {
				// The editor is released on every path, including exceptions and cancellation. A
				// later run builds a new one in initialize.
				if (this.mEditor != null) {
					this.mEditor.Dispose();
					this.mEditor = null;
				}
			}
		}

		/// <summary>
		/// The first pass walks each row, advancing columnIndex by each cell's span. A single-span
		/// cell with a width sets that column's width, and later rows overwrite earlier ones. For
		/// example, rows [2000, null] and [1500, 3000] give [1500, 3000]. Column indexes stay below
		/// maxColumnCount because that value is the largest of these same span sums.
		/// </summary>
		private long?[] getGridWidths(IList<RowWidthInfo> rowWidthInfos, long maxColumnCount) {
			long?[] widths = new long?[maxColumnCount];
			for (int index = 0; index < rowWidthInfos.Count; ++index) {
				RowWidthInfo rowInfo = rowWidthInfos[index];
				long columnIndex = 0;
				for (int n = 0; n < rowInfo.CellSpans.Length; ++n) {
					if (rowInfo.CellWidths[n].HasValue && rowInfo.CellSpans[n] == 1) {
						widths[columnIndex] = rowInfo.CellWidths[n].Value;
					}
					columnIndex += rowInfo.CellSpans[n];
				}
			}
			bool hasNulls = false;
			for (int index = 0; index < widths.Length; ++index) {
				if (!widths[index].HasValue) {
					hasNulls = true;
					break;
				}
			}
			// The second pass runs only if some column is still null. It fills only null columns
			// under a multi-span cell that has a width, dividing evenly with integer division. For
			// example, 5000 across a span of 3 gives 1666 per column.
			if (hasNulls) {
				for (int index = 0; index < rowWidthInfos.Count; ++index) {
					RowWidthInfo rowInfo = rowWidthInfos[index];
					long columnIndex = 0;
					for (int n = 0; n < rowInfo.CellSpans.Length; ++n) {
						if (rowInfo.CellWidths[n].HasValue && rowInfo.CellSpans[n] > 1) {
							for (long j = columnIndex; j < (columnIndex + rowInfo.CellSpans[n]); ++j) {
								if (!widths[j].HasValue) {
									widths[j] = (rowInfo.CellWidths[n] / rowInfo.CellSpans[n]);
								}
							}
						}
						columnIndex += rowInfo.CellSpans[n];
					}
				}
			}
			return widths;
		}

		/// <summary>
		/// The available width is the page width (the page height when landscape) minus the left
		/// and right margins and the table indent. A percentage table becomes fixed at its share of
		/// that width, a fixed table keeps its width, and tables of any other width type are left
		/// unchanged.
		/// </summary>
		private void lockTableWidths(Table table, Section section) {
			float physicalWidth;
			if (section.Page.Landscape) {
				physicalWidth = section.Page.Height;
			}
			else {
				physicalWidth = section.Page.Width;
			}
			physicalWidth -= section.Margins.Left + section.Margins.Right;
			physicalWidth -= table.Indent;
			float? newTableWidth;
			if (table.PreferredWidthType == WidthType.FiftiethsOfPercent) {
				// Fiftieths of a percent: 5000 means 100 percent. For example, 2500 gives half of
				// the available width.
				float percent = table.PreferredWidth / 5000;
				newTableWidth = physicalWidth * percent;
			}
			else if (table.PreferredWidthType == WidthType.Fixed) {
				newTableWidth = table.PreferredWidth;
			}
			else {
				newTableWidth = null;
			}
			if (newTableWidth.HasValue) {
				// Per row, percentage cells become fixed and only their widths are subtracted from
				// the table width. The last Auto cell in the row receives the leftover if it is
				// positive. For example, a 6000-wide table with cells of 2500 percent and Auto
				// becomes 3000 and 3000.
				for (int row = 0; row < table.Rows.Count; ++row) {
					TableRow document = table.Rows[row];
					float remainingWidth = newTableWidth.GetValueOrDefault();
					int invalidCell = -1;
					for (int cell = 0; cell < document.Cells.Count; ++cell) {
						TableCell tableCell = document.Cells[cell];
						if (tableCell.PreferredWidthType == WidthType.FiftiethsOfPercent) {
							float percent = tableCell.PreferredWidth / 5000;
							tableCell.PreferredWidthType = WidthType.Fixed;
							tableCell.PreferredWidth = percent * newTableWidth.GetValueOrDefault();
							remainingWidth -= tableCell.PreferredWidth;
						}
						else if (tableCell.PreferredWidthType == WidthType.Auto) {
							invalidCell = cell;
						}
					}
					if (invalidCell >= 0 && remainingWidth > 0) {
						document.Cells[invalidCell].PreferredWidthType = WidthType.Fixed;
						document.Cells[invalidCell].PreferredWidth = remainingWidth;
					}
				}
				table.SetPreferredWidth(newTableWidth.GetValueOrDefault(), WidthType.Fixed);
			}
		}

		private void fixStyles(XmlDocument xmlDocument) {
			XmlNamespaceManager xnm = new XmlNamespaceManager(xmlDocument.NameTable);
		}

		/// <summary>
		/// Hook run on the Aspose.Words copy before fields are updated and the document is saved.
		/// The base does nothing.
		/// </summary>
		protected virtual void FinalizeDocument(Aspose.Words.Document document) {
		}

		/// <summary>
		/// Appends the document body. progressAmount is the share of Progress the implementation
		/// may add.
		/// </summary>
		protected abstract void AppendDocumentCore(double progressAmount);

		protected virtual void InitializeCore() {
		}

		/// <summary>
		/// Clears the previous output and keeps an editor that already exists, such as one created
		/// by an earlier call on the same instance. It then starts a fresh TOC list before running
		/// the subclass hook.
		/// </summary>
		private void initialize() {
			this.mPreFinalizedDocx = null;
			if (this.mEditor == null) {
				this.mEditor = new RichEditorPlus();
			}
			this.mTocPositions = new List<DocumentPosition>();
			InitializeCore();
		}

		private void prepareEditor() {
			this.CreateNewDocument(this.mEditor);
		}

		/// <summary>
		/// Starts a blank document with undo disabled. When a project is present, the document is
		/// rebuilt around the project's Normal and Hyperlink styles, page setup and tab size, and
		/// the whole range is given the Normal style.
		/// </summary>
		protected void CreateNewDocument(RichEditorPlus editor) {
			editor.CreateNewDocument();
			editor.Document.Unit = DevExpress.XtraRichEdit.DocumentUnit.Document;
			this.mEditor.Options.DocumentCapabilities.Undo = DevExpress.XtraRichEdit.DocumentCapability.Disabled;
			if (this.Project != null) {
				// Delete all other styles, leaving "Normal" and "Default Paragraph Font"
				for (int index = editor.Document.ParagraphStyles.Count - 1; index > 0; --index) {
					editor.Document.ParagraphStyles[index].Name = string.Empty;
					StyleUtility.DeleteStyle(editor, editor.Document.ParagraphStyles[index]);
				}
				for (int index = editor.Document.CharacterStyles.Count - 1; index > 0; --index) {
					editor.Document.CharacterStyles[index].Name = string.Empty;
					StyleUtility.DeleteStyle(editor, editor.Document.CharacterStyles[index]);
				}
				ParagraphStyle normalStyle = (ParagraphStyle) this.Project.GetStandardStyle(StandardStyleId.Normal);
				editor.Document.ParagraphStyles[0].Name = normalStyle.Name;
				// Index 0 character style receives the internal default name. StartCore renames it
				// again just before saving.
				editor.Document.CharacterStyles[0].Name = StyleUtility.DefaultCharacterStyleName;
				StyleUtility.EnsureStyle(editor, normalStyle);
				StyleUtility.EnsureStyle(editor, (CharacterStyle) this.Project.GetStandardStyle(StandardStyleId.Hyperlink));
				StyleUtility.UpdateStyles(editor, this.Project, false);
				DocumentUtility.ApplyPageSetup(editor, this.PageSetup, this.Project.DefaultTabSize, false);
				RichEditParagraphStyle style = StyleUtility.FindControlStyle(editor, normalStyle);
				DocumentGenerator.FormatText(editor.Document, editor.Document.Range, null, (props) => {
					props.Style = style;
				});
			}
		}

		/// <summary>
		/// Each non-skipped project style is added to the editor, with an equal progress slice per
		/// style. With no styles the slice is infinite but is never added. On cancellation the
		/// restorer is still returned so the caller holds it.
		/// </summary>
		private IDisposable addProjectStyles(double progressAmount) {
			var restorer = this.mEditor.InternalizeStyleNames(this.Project);
			double progress = progressAmount / this.mProject.DocumentStyles.Count;
			foreach (DocumentStyle style in this.mProject.DocumentStyles) {
				// Normal and Hyperlink were already ensured in CreateNewDocument.
				if ((style.IsStandardStyle) && ((style.StandardId == StandardStyleId.Normal) || (style.StandardId == StandardStyleId.Hyperlink))) {
					// Ignore, already there
				}
				else {
					StyleUtility.EnsureStyle(this.mEditor, style);
					if (this.IsCanceled) {
						return restorer;
					}
				}
				this.Progress += progress;
			}
			return restorer;
		}

		private void addDocumentStyles(double progressAmount) {
			this.AddDocumentStylesCore(progressAmount);
		}

		protected virtual void AddDocumentStylesCore(double progressAmount) {
		}

		/// <summary>
		/// Creates a linked paragraph and character style pair sharing styleName, parented to the
		/// editor counterparts of parentStyle. Formatting starts from cloned defaults, is shaped by
		/// the callbacks, and is then reduced to what differs from parentStyle, so only overrides
		/// are stored. parentStyle must not be null, because GetDifferences reads its formatting.
		/// </summary>
		protected void AddDocumentParagraphStyle(string styleName, ParagraphStyle parentStyle, string followingStyleName, Func<CharacterStyleInfo, CharacterStyleInfo> formatCharStyle, Func<ParagraphStyleInfo, ParagraphStyleInfo> formatParaStyle) {
			RichEditParagraphStyle paraStyle = this.mEditor.Document.ParagraphStyles.CreateNew();
			RichEditCharacterStyle charStyle = this.mEditor.Document.CharacterStyles.CreateNew();
			paraStyle.LinkedStyle = charStyle;
			RichEditParagraphStyle parentControlStyle = StyleUtility.FindControlStyle(this.mEditor, parentStyle);
			if (parentControlStyle != null) {
				charStyle.Parent = parentControlStyle.LinkedStyle;
				paraStyle.Parent = parentControlStyle;
			}
			charStyle.Name = styleName;
			paraStyle.Name = styleName;

			// Apply custom character formatting first so that the paragraph mark has the right color, etc.
			CharacterStyleInfo charFormatting = CharacterStyleInfo.Default.Clone();
			ParagraphStyleInfo paraFormatting = ParagraphStyleInfo.Default.Clone();
			if (formatCharStyle != null) {
				charFormatting = formatCharStyle(charFormatting);
			}
			if (formatParaStyle != null) {
				paraFormatting = formatParaStyle(paraFormatting);
			}

			// Eliminate settings that the parent style already has
			charFormatting = charFormatting.GetDifferences(parentStyle.CharacterFormatting);
			paraFormatting = paraFormatting.GetDifferences(parentStyle.ParagraphFormatting);

			// Apply formatting to the styles
			StyleUtility.ApplyCharacterFormattingToStyle(charStyle, charFormatting);
			StyleUtility.ApplyParagraphFormattingToStyle(paraStyle, paraFormatting);

			// The following style is looked up among styles already in the collection. An unknown
			// name leaves NextStyle unset.
			if (!string.IsNullOrEmpty(followingStyleName)) {
				RichEditParagraphStyle followingStyle = this.mEditor.Document.ParagraphStyles[followingStyleName];
				if (followingStyle != null) {
					if (followingStyle != paraStyle) {
						paraStyle.NextStyle = followingStyle;
					}
					else {
						paraStyle.NextStyle = paraStyle;
					}
				}
			}
			// Both styles are added to the collections only after being fully configured.
			this.mEditor.Document.ParagraphStyles.Add(paraStyle);
			this.mEditor.Document.CharacterStyles.Add(charStyle);
		}

		/// <summary>
		/// A paragraph parent contributes its linked character style. Any other parent is cast to
		/// CharacterStyle, so a different style type throws InvalidCastException. Unlike the
		/// paragraph variant, formatting is applied without removing settings the parent already
		/// has.
		/// </summary>
		protected void AddDocumentCharacterStyle(string styleName, DocumentStyle parentStyle, Func<CharacterStyleInfo> format) {
			RichEditCharacterStyle charStyle = this.mEditor.Document.CharacterStyles.CreateNew();
			charStyle.Name = styleName;

			// Set the character style parent
			ParagraphStyle paragraphStyle = parentStyle as ParagraphStyle;
			if (paragraphStyle != null) {
				RichEditParagraphStyle tempParaStyle;
				RichEditCharacterStyle tempCharStyle;
				StyleUtility.FindControlStyle(this.mEditor, paragraphStyle, out tempParaStyle, out tempCharStyle);
				charStyle.Parent = tempCharStyle;
			}
			else {
				charStyle.Parent = StyleUtility.FindControlStyle(this.mEditor, (CharacterStyle) parentStyle);
			}

			CharacterStyleInfo charFormatting;
			if (format != null) {
				charFormatting = format();
			}
			else {
				charFormatting = new CharacterStyleInfo();
			}

			StyleUtility.ApplyCharacterFormattingToStyle(charStyle, charFormatting);

			this.mEditor.Document.CharacterStyles.Add(charStyle);
		}

		/// <summary>
		/// The restorer is disposed first so the collected names are the readable ones. The set is
		/// case-insensitive, so ReplaceStyleName avoids names differing only by case. The subclass
		/// hook runs last.
		/// </summary>
		private void makeStyleNamesReadable(IDisposable nameRestorer) {
			nameRestorer.Dispose();

			this.mUsedStyleNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			foreach (RichEditParagraphStyle style in this.mEditor.Document.ParagraphStyles) {
				this.mUsedStyleNames.Add(style.Name);
			}
			foreach (RichEditCharacterStyle style in this.mEditor.Document.CharacterStyles) {
				this.mUsedStyleNames.Add(style.Name);
			}

			this.MakeStyleNamesReadableCore();
		}

		protected virtual void MakeStyleNamesReadableCore() {
		}

		/// <summary>
		/// Tries newNameDefault first, then the fallback format with index 2, 3 and so on. For
		/// example, if Added and Added 2 are taken with format "Added {0}", the result is Added 3.
		/// The name is reserved even if no style called oldName exists. Only the first paragraph
		/// style and first character style with that name are renamed.
		/// </summary>
		protected void ReplaceStyleName(string oldName, string newNameDefault, string newNameFallbackFormat) {
			string newName = newNameDefault;
			int index = 1;
			while (this.mUsedStyleNames.Contains(newName)) {
				++index;
				newName = string.Format(CultureInfo.CurrentCulture, newNameFallbackFormat, index);
			}
			this.mUsedStyleNames.Add(newName);
			foreach (RichEditParagraphStyle style in this.mEditor.Document.ParagraphStyles) {
				if (style.Name == oldName) {
					style.Name = newName;
					break;
				}
			}
			foreach (RichEditCharacterStyle style in this.mEditor.Document.CharacterStyles) {
				if (style.Name == oldName) {
					style.Name = newName;
					break;
				}
			}
		}

		/// <summary>
		/// Builds the title page in a fixed order: project name, a borderless one-cell table with a
		/// bottom rule holding the title, an optional subtitle, the generation date, then
		/// organization and author lines when set. Each piece has its own placeholders expanded
		/// without TOC support. The content is then split into its own section, whose margins are
		/// recomputed.
		/// </summary>
		private void appendTitlePage() {
			DocumentRange projectName = this.AppendLine(ProjectUtility.GetUserVisibleProjectName(this.mProject, this.mStorage) + NewLine);
			Table titleTable = this.mEditor.Document.Tables.Add(this.mEditor.Document.Range.End, 1, 1, AutoFitBehaviorType.AutoFitToWindow);
			DocumentRange titleRange = null;
			titleTable.ForEachCell(delegate(TableCell cell, int row, int col) {
				if (row == 0 && col == 0) {
					this.mEditor.Document.InsertText(cell.Range.Start, this.DocumentTitle);
					cell.Borders.Top.LineStyle = TableBorderLineStyle.None;
					cell.Borders.Top.LineThickness = 0;
					cell.Borders.Left.LineStyle = TableBorderLineStyle.None;
					cell.Borders.Left.LineThickness = 0;
					cell.Borders.Right.LineStyle = TableBorderLineStyle.None;
					cell.Borders.Right.LineThickness = 0;
					cell.Borders.Bottom.LineStyle = TableBorderLineStyle.Single;
					cell.Borders.Bottom.LineThickness = 1;
					cell.LeftPadding = 0;
					cell.RightPadding = 0;
					cell.TopPadding = 0;
					cell.BottomPadding = 0;
					this.FormatText(cell.Range, delegate(CharacterProperties chars) {
						chars.FontSize = 14;
						chars.ForeColor = Color.Gray;
					});
					titleRange = cell.Range;
				}
			});
			DocumentRange subtitle;
			if (!string.IsNullOrEmpty(this.DocumentSubtitle)) {
				subtitle = this.AppendLine(this.DocumentSubtitle);
			}
			else {
				subtitle = null;
			}
			DocumentRange generationDate = this.AppendText(string.Format(CultureInfo.CurrentCulture, Resources.Spec_DateFormat, DateTimeOffset.Now));

			// Ensures a single blank spacer line precedes whichever of organization or author
			// appears first. With both set, the sequence is spacer, break, organization, break,
			// author.
			bool newLineAppended = false;

			DocumentRange organization;
			if (!string.IsNullOrEmpty(this.mProject.CompanyName)) {
				if (!newLineAppended) {
					this.AppendLine();
					newLineAppended = true;
				}
				this.AppendLine();
				organization = this.AppendText(string.Format(CultureInfo.CurrentCulture, Resources.Spec_CompanyNameFormat, this.mProject.CompanyName));
			}
			else {
				organization = null;
			}

			DocumentRange author;
			if (!string.IsNullOrEmpty(this.mProject.AuthorName)) {
				if (!newLineAppended) {
					this.AppendLine();
					newLineAppended = true;
				}
				this.AppendLine();
				author = this.AppendText(string.Format(CultureInfo.CurrentCulture, Resources.Spec_AuthorNameFormat, this.mProject.AuthorName));
			}
			else {
				author = null;
			}

			RichEditParagraphStyle titleStyle = null;
			foreach (RichEditParagraphStyle style in this.mEditor.Document.ParagraphStyles) {
				if (style.Name == TitleStyleName) {
					titleStyle = style;
					break;
				}
			}
			
			this.FormatText(projectName, delegate(CharacterProperties chars) {
				chars.FontSize = 20;
				chars.Bold = true;
			}, delegate(ParagraphProperties paras) {
				paras.Style = titleStyle;
			});
			
			this.PerformReplacements(this.mEditor.Document, false, projectName);
			
			if (titleRange != null) {
				this.PerformReplacements(this.mEditor.Document, false, titleRange);
			}
			
			if (subtitle != null) {
				this.PerformReplacements(this.mEditor.Document, false, subtitle);
			}
			
			this.PerformReplacements(this.mEditor.Document, false, generationDate);
			
			if (organization != null) {
				this.PerformReplacements(this.mEditor.Document, false, organization);
			}
			
			if (author != null) {
				this.PerformReplacements(this.mEditor.Document, false, author);
			}

			// After AppendSection, everything appended so far belongs to section 0, which is
			// measured and re-margined below.
			this.mEditor.Document.AppendSection();
			float width;
			float height;
			// Width and height are swapped for landscape, as in lockTableWidths.
			if (this.mEditor.Document.Sections[0].Page.Landscape) {
				width = this.mEditor.Document.Sections[0].Page.Height;
				height = this.mEditor.Document.Sections[0].Page.Width;
			}
			else {
				width = this.mEditor.Document.Sections[0].Page.Width;
				height = this.mEditor.Document.Sections[0].Page.Height;
			}
			// The title height is the sum of each paragraph's spacing before and after plus the
			// vertical extent of its layout boxes. A paragraph with no boxes leaves minTop above
			// maxBottom and adds nothing for its box extent.
			float titleSize = 0;
			foreach (Paragraph para in this.mEditor.Document.GetParagraphs(this.mEditor.Document.Range)) {
				titleSize += para.SpacingBefore + para.SpacingAfter;
				NativeParagraph nativePara = para as NativeParagraph;
				if (nativePara != null) {
					float minTop = float.MaxValue;
					float maxBottom = float.MinValue;
					for (int index = nativePara.InnerParagraph.BoxCollection.Count - 1; index >= 0; --index) {
						Box box = nativePara.InnerParagraph.BoxCollection[index];
						minTop = Math.Min(minTop, box.Bounds.Top);
						maxBottom = Math.Max(maxBottom, box.Bounds.Bottom);
					}
					if (minTop < maxBottom) {
						titleSize += maxBottom - minTop;
					}
				}
			}
			float marginTop = this.mEditor.Document.Sections[0].Margins.Top;
			float marginBottom = this.mEditor.Document.Sections[0].Margins.Bottom;
			// Left and right margins take 6/17 and 3/17 of the width, leaving 8/17 for text. For
			// example, a width of 2550 gives 900 and 450.
			float marginLeft = width * 6 / 17;
			float marginRight = width * 3 / 17;
			// When the title fits, the top margin becomes half of the unused height minus 150, but
			// never less than its starting value. For example, a height of 3300 and a title of 600
			// give 1200.
			if (titleSize < (height - 150)) {
				marginTop = Math.Max((height - titleSize) / 2 - 150, marginTop);
			}
			this.mEditor.Document.Sections[0].Margins.Top = marginTop;
			this.mEditor.Document.Sections[0].Margins.Bottom = marginBottom;
			this.mEditor.Document.Sections[0].Margins.Left = marginLeft;
			this.mEditor.Document.Sections[0].Margins.Right = marginRight;
		}

		/// <summary>
		/// The header is a one-cell table with a bottom rule showing the project name on the left.
		/// The footer is a two-cell table with a top rule showing the company on the left and
		/// pageNumberFormat on the right, each cell at 50 percent. Placeholders in both are
		/// expanded afterwards, so page tokens inside pageNumberFormat become fields.
		/// </summary>
		protected void CreateHeadersAndFooters(Section section, string pageNumberFormat) {
			SubDocument header = section.BeginUpdateHeader();
			header.Paragraphs[0].Style = this.GetStandardParagraphStyle(StandardStyleId.Normal);
			Table headerTable = header.Tables.Add(header.Range.End, 1, 1, AutoFitBehaviorType.AutoFitToWindow);
			headerTable.ForEachCell(delegate(TableCell cell, int row, int column) {
				cell.Borders.Top.LineStyle = TableBorderLineStyle.None;
				cell.Borders.Top.LineThickness = 0;
				cell.Borders.Left.LineStyle = TableBorderLineStyle.None;
				cell.Borders.Left.LineThickness = 0;
				cell.Borders.Right.LineStyle = TableBorderLineStyle.None;
				cell.Borders.Right.LineThickness = 0;
				cell.Borders.Bottom.LineStyle = TableBorderLineStyle.Single;
				cell.Borders.Bottom.LineThickness = 1;
				cell.LeftPadding = 0;
				cell.RightPadding = 0;
				cell.TopPadding = 0;
				cell.BottomPadding = 0;
				cell.WordWrap = false;
				if (row == 0 && column == 0) {
					header.InsertText(cell.Range.Start, ProjectUtility.GetUserVisibleProjectName(this.mProject, this.mStorage));
					ParagraphProperties paraStyle = header.BeginUpdateParagraphs(cell.Range);
					paraStyle.Alignment = ParagraphAlignment.Left;
					paraStyle.Style = this.GetStandardParagraphStyle(StandardStyleId.Normal);
					header.EndUpdateParagraphs(paraStyle);
				}
			});
			if (!LicenseUtility.IsLicensed) {
				// This position is just before the header's final paragraph mark, after the table.
				DocumentPosition end = header.CreatePosition(header.Range.End.ToInt() - 1);
				int start = end.ToInt();
				header.InsertText(end, Resources.Document_UnlicensedBanner);
				// The range spans exactly the inserted banner text: from its start up to the new
				// end minus the final mark.
				DocumentRange qualityRange = header.CreateRange(start, header.Range.End.ToInt() - 1 - start);
				CharacterProperties chars = header.BeginUpdateCharacters(qualityRange);
				chars.Bold = true;
				chars.FontSize = 12;
				chars.ForeColor = Color.Red;
				header.EndUpdateCharacters(chars);
				ParagraphProperties paraStyle = header.BeginUpdateParagraphs(qualityRange);
				paraStyle.Alignment = ParagraphAlignment.Center;
				paraStyle.Style = this.GetStandardParagraphStyle(StandardStyleId.Normal);
				header.EndUpdateParagraphs(paraStyle);
			}
			else {
				// When licensed, the trailing empty paragraph left after the header table is
				// deleted instead.
				header.Delete(header.CreateRange(header.Range.End.ToInt() - 1, 1));
			}
			this.PerformReplacements(header, false);
			section.EndUpdateHeader(header);

			SubDocument footer = section.BeginUpdateFooter();
			footer.Paragraphs[0].Style = this.GetStandardParagraphStyle(StandardStyleId.Normal);
			if (!LicenseUtility.IsLicensed) {
				DocumentPosition start = footer.Range.Start;
				int docStart = start.ToInt();
				footer.InsertText(start, Resources.Document_UnlicensedBanner);
				DocumentRange qualityRange = footer.CreateRange(docStart, footer.Range.End.ToInt() - 1 - docStart);
				CharacterProperties chars = footer.BeginUpdateCharacters(qualityRange);
				chars.Bold = true;
				chars.FontSize = 12;
				chars.ForeColor = Color.Red;
				footer.EndUpdateCharacters(chars);
				ParagraphProperties paraStyle = footer.BeginUpdateParagraphs(qualityRange);
				paraStyle.Alignment = ParagraphAlignment.Center;
				footer.EndUpdateParagraphs(paraStyle);
				// A paragraph break after the banner keeps the footer table out of the banner's
				// paragraph.
				footer.InsertText(qualityRange.End, NewLine);
			}
			Table footerTable = footer.Tables.Add(footer.Range.End, 1, 2, AutoFitBehaviorType.AutoFitToWindow);
			footerTable.ForEachCell(delegate(TableCell cell, int row, int column) {
				cell.Borders.Top.LineStyle = TableBorderLineStyle.Single;
				cell.Borders.Top.LineThickness = 1;
				cell.Borders.Bottom.LineStyle = TableBorderLineStyle.None;
				cell.Borders.Bottom.LineThickness = 0;
				cell.Borders.Left.LineStyle = TableBorderLineStyle.None;
				cell.Borders.Left.LineThickness = 0;
				cell.Borders.Right.LineStyle = TableBorderLineStyle.None;
				cell.Borders.Right.LineThickness = 0;
				cell.LeftPadding = 0;
				cell.RightPadding = 0;
				cell.TopPadding = 0;
				cell.BottomPadding = 0;
				cell.WordWrap = false;
				if (row == 0) {
					if (column == 0) {
						cell.PreferredWidthType = WidthType.FiftiethsOfPercent;
						// 2500 fiftieths of a percent is 50 percent. lockTableWidths later
						// converts this to a fixed width.
						cell.PreferredWidth = 2500;
						footer.InsertText(cell.Range.Start, string.Format(CultureInfo.CurrentCulture, Resources.Spec_CompanyNameFormat, this.mProject.CompanyName ?? string.Empty));
						ParagraphProperties paraStyle = footer.BeginUpdateParagraphs(cell.Range);
						paraStyle.Style = this.GetStandardParagraphStyle(StandardStyleId.Normal);
						paraStyle.Reset();
						paraStyle.Alignment = ParagraphAlignment.Left;
						footer.EndUpdateParagraphs(paraStyle);
					}
					else if (column == 1) {
						cell.PreferredWidthType = WidthType.FiftiethsOfPercent;
						cell.PreferredWidth = 2500;
						footer.InsertText(cell.Range.Start, pageNumberFormat);
						ParagraphProperties paraStyle = footer.BeginUpdateParagraphs(cell.Range);
						paraStyle.Style = this.GetStandardParagraphStyle(StandardStyleId.Normal);
						paraStyle.Reset();
						paraStyle.Alignment = ParagraphAlignment.Right;
						footer.EndUpdateParagraphs(paraStyle);
					}
					CharacterProperties charStyle = footer.BeginUpdateCharacters(cell.Range);
					// The default character style is applied over the whole cell.
					charStyle.Style = this.Editor.Document.CharacterStyles[StyleUtility.DefaultCharacterStyleName];
					charStyle.Reset();
					footer.EndUpdateCharacters(charStyle);
				}
			});
			this.PerformReplacements(footer, false);
			section.EndUpdateFooter(footer);
		}

		/// <summary>
		/// With no range given, the whole SubDocument is scanned. The returned list describes every
		/// TOC placeholder encountered.
		/// </summary>
		protected List<TocReplacementInfo> PerformReplacements(SubDocument document, bool allowToc) {
			return this.PerformReplacements(document, allowToc, null);
		}

		protected List<TocReplacementInfo> PerformReplacements(SubDocument document, bool allowToc, DocumentRange range) {
			return this.performReplacement(document, allowToc, range);
		}

		/// <summary>
		/// Repeatedly finds the next "{" in the range and the first "}" after it. The loop ends
		/// when either search fails. After a replacement, scanning resumes at the same start, so
		/// inserted text is rescanned. Otherwise it resumes one character past the brace, which
		/// means unknown or malformed braces are skipped and left as typed.
		/// </summary>
		private List<TocReplacementInfo> performReplacement(SubDocument document, bool allowToc, DocumentRange range) {
			if (range == null) {
				range = document.Range;
			}
			List<TocReplacementInfo> tocList = new List<TocReplacementInfo>();
			DocumentPosition searchStartPosition = null;
			HashSet<ReplacementInfo> seenReplacements = new HashSet<ReplacementInfo>();
			DocumentPosition lastMatchEnd = null;
			while (true) {
				bool replaced = false;
				DocumentRange searchRange;
				if (searchStartPosition == null) {
					searchRange = range;
				}
				else {
					searchRange = document.CreateRange(searchStartPosition, range.End.ToInt() - searchStartPosition.ToInt());
				}
				ISearchResult replaceOpen = document.StartSearch("{", SearchOptions.None, SearchDirection.Forward, searchRange);
				if (!replaceOpen.FindNext()) {
					return tocList;
				}
				DocumentRange openRange = replaceOpen.CurrentResult;
				ISearchResult replaceClose = document.StartSearch("}", SearchOptions.None, SearchDirection.Forward, document.CreateRange(openRange.Start, range.End.ToInt() - openRange.Start.ToInt()));
				if (!replaceClose.FindNext()) {
					return tocList;
				}
				DocumentRange closeRange = replaceClose.CurrentResult;
				// Empty "{}" and braces at the very end of the document are not treated as
				// placeholders.
				if (openRange.End < document.Range.End && closeRange.Start > openRange.End) {
					// seenReplacements stops the same token from being expanded again when its own
					// output is rescanned. It is cleared once a match begins at or after the
					// previous match's end, and whenever a candidate is skipped.
					if (lastMatchEnd == null || openRange.Start >= lastMatchEnd) {
						seenReplacements.Clear();
					}
					// A conditional block has the form {(X)...}. With S, content is kept only
					// outside comparison documents; with C, only inside them. For any other letter
					// the whole block is removed. Here delete means strip the markers and keep the
					// content. For example, {(S)Spec} becomes Spec in a spec document and
					// disappears in a comparison.
					if (document.GetText(document.CreateRange(openRange.Start.ToInt() + 1, 1)) == "(") {
						if (openRange.End.ToInt() < document.Range.End.ToInt() - 4 && document.GetText(document.CreateRange(openRange.Start.ToInt() + 3, 1)) == ")") {
							string which = document.GetText(document.CreateRange(openRange.Start.ToInt() + 2, 1));
							bool delete;
							if (string.Compare(which, "S", StringComparison.OrdinalIgnoreCase) == 0) {
								delete = !this.IsComparisonDocument;
							}
							else if (string.Compare(which, "C", StringComparison.OrdinalIgnoreCase) == 0) {
								delete = this.IsComparisonDocument;
							}
							else {
								delete = false;
							}
						    int contentEnd = -1;
						    int contentStart = openRange.Start.ToInt() + 4;
						    List<DocumentPosition> unsupportedPositions = new List<DocumentPosition>();
						    // The content after "(X)" is rescanned each time a later "}" is found,
						    // until the closing brace that balances nested unescaped braces
						    // appears. A backslash escapes the next character, and two backslashes
						    // cancel. Positions of escaping backslashes are collected for removal.
						    do {
						        closeRange = replaceClose.CurrentResult;
						        string content = document.GetText(document.CreateRange(contentStart, closeRange.End.ToInt() - contentStart));
						        unsupportedPositions.Clear();
						        bool isUnsupportedCharacter = false;
						        int nestedOpenCount = 0;
						        for (int n = 0; n < content.Length; ++n) {
						            if (content[n] == '\\') {
						                isUnsupportedCharacter = !isUnsupportedCharacter;
						            }
						            else {
						                if (content[n] == '{') {
						                    if (!isUnsupportedCharacter) {
						                        ++nestedOpenCount;
						                    }
						                }
						                else if (content[n] == '}') {
						                    if (!isUnsupportedCharacter) {
						                        if (nestedOpenCount > 0) {
						                            --nestedOpenCount;
						                        }
						                        else {
						                            contentEnd = n;
						                            break;
						                        }
						                    }
						                }
						                isUnsupportedCharacter = false;
						            }
						            if (isUnsupportedCharacter) {
						                unsupportedPositions.Add(document.CreatePosition(contentStart + n));
						            }
						        }
						    }
						    while (contentEnd == -1 && replaceClose.FindNext());
						    if (contentEnd != -1) {
						        if (delete) {
						            // The closing brace is removed before the four-character
						            // prefix, so the prefix offset is still valid. Escape
						            // backslashes are then removed from last to first, so a pair
						            // \\ leaves one backslash.
						            document.Delete(closeRange);
						            document.Delete(document.CreateRange(contentStart - 4, 4));
						            for (int n = unsupportedPositions.Count - 1; n >= 0; --n) {
						                document.Delete(document.CreateRange(unsupportedPositions[n], 1));
						            }
						        }
						        else {
						            document.Delete(document.CreateRange(contentStart - 4, closeRange.End.ToInt() - (contentStart - 4)));
						        }
						        replaced = true;
						    }
					    }
					}
					else if (!replaceOpen.FindNext() || replaceOpen.CurrentResult.Start > closeRange.Start) {
						// This is a simple token only if no other "{" opens before this "}". Its
						// inner text, stripped of spaces, tabs and line breaks, is looked up in
						// ReplacementTable.
						string text = document.GetText(document.CreateRange(openRange.Start.ToInt() + 1, closeRange.Start.ToInt() - openRange.End.ToInt()));
						text = text.Replace(" ", "").Replace("\t", "").Replace("\r", "").Replace("\n", "");
						ReplacementInfo info;
						if (ReplacementTable.TryGetValue(text, out info)) {
							if (!seenReplacements.Contains(info)) {
								seenReplacements.Add(info);
								if (string.Compare(TocReplacementComparison, text, StringComparison.OrdinalIgnoreCase) != 0) {
									info.CreationFunction(this, document, openRange.Start, closeRange.End.ToInt() - openRange.Start.ToInt());
									replaced = true;
								}
								else {
									// A TOC token is always reported in the returned list. It is
									// replaced, and its position recorded in TocPositions, only
									// when allowToc is set. Otherwise the text stays and
									// OriginalLength is 0.
									TocReplacementInfo tocInfo = new TocReplacementInfo();
									tocInfo.Start = openRange.Start.ToInt();
									if (allowToc) {
										tocInfo.OriginalLength = closeRange.End.ToInt() - openRange.Start.ToInt();
										int skipToStart = openRange.Start.ToInt() + 1;
										info.CreationFunction(this, document, openRange.Start, tocInfo.OriginalLength);
										this.mTocPositions.Add(document.CreatePosition(skipToStart));
										replaced = true;
									}
									else {
										tocInfo.OriginalLength = 0;
									}
									tocList.Add(tocInfo);
								}
							}
						}
					}
				}
				if (replaced) {
					searchStartPosition = openRange.Start;
					lastMatchEnd = closeRange.End;
				}
				else {
					seenReplacements.Clear();
					lastMatchEnd = null;
					searchStartPosition = document.CreatePosition(openRange.Start.ToInt() + 1);
				}
			}
		}

		/// <summary>
		/// The base has no changes, so every index throws.
		/// </summary>
		public virtual string GetChangeBookmarkName(int index) {
			throw new IndexOutOfRangeException();
		}

		/// <summary>
		/// Throws for negative indexes or ones greater than ChangeCount before delegating to the
		/// subclass.
		/// </summary>
		public void SelectChange(DocumentEditor editor, int changeIndex) {
			if (changeIndex < 0 || changeIndex > this.ChangeCount) {
				throw new ArgumentOutOfRangeException("changeIndex", changeIndex, string.Format(CultureInfo.CurrentCulture, Resources.ArgumentOutOfRangeException_ValueOutOfRange, 0, this.ChangeCount));
			}
			this.SelectChangeCore(editor, changeIndex);
		}

		protected virtual void SelectChangeCore(DocumentEditor editor, int changeIndex) {
		}

		/// <summary>
		/// Returns -1, meaning no change precedes the position in the base.
		/// </summary>
		public virtual int FindChangeIndexBefore(DocumentPosition documentPosition) {
			return -1;
		}

		protected DocumentPosition GetEndPosition() {
			return GetEndPosition(this.mEditor.Document);
		}

		protected DocumentPosition GetEndPosition(SubDocument document) {
			return document.Range.End;
		}

		/// <summary>
		/// The returned object must be disposed to give the hyperlink style its internal name back.
		/// </summary>
		protected IDisposable EnableHyperlinks() {
			return this.EnableHyperlinks(this.Editor);
		}

		protected IDisposable EnableHyperlinks(RichEditorPlus editor) {
			return new HyperlinkEnabler(this.Project, editor);
		}

		#region AppendXml

		/// <summary>
		/// All Append helpers insert at the end of the main document. AppendText also adds NewLine,
		/// so it ends a paragraph exactly like AppendLine.
		/// </summary>
		protected DocumentRange AppendLine() {
			return this.AppendLine(string.Empty);
		}

		protected DocumentRange AppendLine(string text) {
			return this.AppendFormattedLine(text, null);
		}

		protected DocumentRange AppendFormattedLine(string text, Action<CharacterProperties> charFormatting) {
			return this.AppendFormattedLine(text, charFormatting, null);
		}

		protected DocumentRange AppendFormattedLine(string text, Action<CharacterProperties> charFormatting, Action<ParagraphProperties> paraFormatting) {
			return this.InsertFormattedText(this.mEditor.Document.Range.End, text + NewLine, charFormatting, paraFormatting);
		}

		protected DocumentRange AppendText(string text) {
			return this.AppendFormattedText(text, null);
		}

		protected DocumentRange AppendFormattedText(string text, Action<CharacterProperties> charFormatting) {
			return this.AppendFormattedText(text, charFormatting, null);
		}

		protected DocumentRange AppendFormattedText(string text, Action<CharacterProperties> charFormatting, Action<ParagraphProperties> paraFormatting) {
			return this.InsertFormattedText(this.Editor.Document.Range.End, text + NewLine, charFormatting, paraFormatting);
		}

		#endregion

		#region InsertXml

		protected DocumentRange InsertLine(DocumentPosition position) {
			return this.InsertLine(position, string.Empty);
		}

		protected DocumentRange InsertLine(DocumentPosition position, string text) {
			return this.InsertFormattedLine(position, text, null);
		}

		protected DocumentRange InsertFormattedLine(DocumentPosition position, string text, Action<CharacterProperties> charFormatting) {
			return this.InsertFormattedLine(position, text, charFormatting, null);
		}

		protected DocumentRange InsertFormattedLine(DocumentPosition position, string text, Action<CharacterProperties> charFormatting, Action<ParagraphProperties> paraFormatting) {
			return this.InsertFormattedText(position, text + NewLine, charFormatting, paraFormatting);
		}

		protected DocumentRange InsertText(DocumentPosition position, string text) {
			return this.InsertFormattedText(position, text, null);
		}

		protected DocumentRange InsertFormattedText(DocumentPosition position, string text, Action<CharacterProperties> charFormatting) {
			return this.InsertFormattedText(position, text, charFormatting, null);
		}

		protected DocumentRange InsertFormattedText(DocumentPosition position, string text, Action<CharacterProperties> charFormatting, Action<ParagraphProperties> paraFormatting) {
			return InsertFormattedText(this.mEditor.Document, position, text, charFormatting, paraFormatting);
		}

		protected void FormatText(DocumentRange range, Action<CharacterProperties> charFormatting) {
			this.FormatText(range, charFormatting, null);
		}

		protected void FormatText(DocumentRange range, Action<CharacterProperties> charFormatting, Action<ParagraphProperties> paraFormatting) {
			FormatText(this.mEditor.Document, range, charFormatting, paraFormatting);
		}

		#endregion

		#region InsertXml (Statics)

		protected static DocumentRange InsertFormattedLine(SubDocument document, DocumentPosition position, string text, Action<CharacterProperties> charFormatting, Action<ParagraphProperties> paraFormatting) {
			return InsertFormattedText(document, position, text + NewLine, charFormatting, paraFormatting);
		}

		/// <summary>
		/// Formatting is applied to the whole inserted range, including the paragraph mark, so the
		/// mark carries the same formatting. Only one character is trimmed from the returned range
		/// for the two-character NewLine, because the inserted CRLF becomes a single paragraph
		/// mark.
		/// </summary>
		protected static DocumentRange InsertFormattedText(SubDocument document, DocumentPosition position, string text, Action<CharacterProperties> charFormatting, Action<ParagraphProperties> paraFormatting) {
			DocumentRange range = document.InsertText(position, text);
			FormatText(document, range, charFormatting, paraFormatting);
			if (text.EndsWith(NewLine, StringComparison.Ordinal)) {
				range = document.CreateRange(range.Start, range.Length - 1);
			}
			return range;
		}

		/// <summary>
		/// Paragraph properties are applied before character properties, each inside its own
		/// Begin/EndUpdate pair. A null callback skips that step.
		/// </summary>
		protected static void FormatText(SubDocument document, DocumentRange range, Action<CharacterProperties> charFormatting, Action<ParagraphProperties> paraFormatting) {
			if (paraFormatting != null) {
				ParagraphProperties paraProperties = document.BeginUpdateParagraphs(range);
				paraFormatting(paraProperties);
				document.EndUpdateParagraphs(paraProperties);
			}
			if (charFormatting != null) {
				CharacterProperties charProperties = document.BeginUpdateCharacters(range);
				charFormatting(charProperties);
				document.EndUpdateCharacters(charProperties);
			}
		}

		#endregion

		/// <summary>
		/// Maps a project standard style to its editor counterpart. The cast throws if that
		/// standard style is not a paragraph style.
		/// </summary>
		protected RichEditParagraphStyle GetStandardParagraphStyle(StandardStyleId id) {
			return StyleUtility.FindControlStyle(this.mEditor, (ParagraphStyle) this.Project.GetStandardStyle(id));
		}

		protected RichEditCharacterStyle GetStandardCharacterStyle(StandardStyleId id) {
			return StyleUtility.FindControlStyle(this.mEditor, (CharacterStyle) this.Project.GetStandardStyle(id));
		}
		#endregion

		#region OperationWithProgress Members

		/// <summary>
		/// StartCore runs off the calling thread, set up by InitializeWorkerThread.
		/// </summary>
		protected override bool UseWorkerThread {
			get { return true; }
		}

		/// <summary>
		/// WPF objects such as the RichEdit control and its Dispatcher require a single-threaded
		/// apartment, so the worker thread is set to STA before it starts.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		protected override void InitializeWorkerThread(System.Threading.Thread thread) {
			thread.SetApartmentState(ApartmentState.STA);
		}

		#endregion
	}
}
