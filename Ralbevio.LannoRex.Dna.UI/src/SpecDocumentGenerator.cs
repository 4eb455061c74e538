/*
 * Builds one rich-text document in the generator's editor, either from a whole specification or
 * from a single section and its baseline. In specification mode each section is loaded into a
 * private working editor, compared with its baseline section, numbered and restyled, and saved
 * back to bytes; the bytes are then appended to the main editor, where bookmarks, change markup
 * and requirement lists are added. Related-section links are reserved during appending and filled
 * in afterwards, and the table of contents is filled in last at the positions recorded for each
 * section. In single-document mode one section is normalized, diffed and appended with its change
 * markup. Paragraph-level change borders are gathered while appending and drawn on the exported
 * Aspose.Words document by FinalizeDocument.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Export;
using Ralbevio.LannoRex.Dna.Serialization;
using Ralbevio.LannoRex.Dna.UI.DifferenceAnalysis;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Keeps all run state in fields. InitializeCore resets the counters and lists and creates the
	/// specifications. AppendDocumentCore fills the main editor and the change lists.
	/// FinalizeDocument reads mFinalChangedParagraphs. The constructor that was used decides the
	/// mode: a non-null mSpecSource means the whole specification is rendered; otherwise the
	/// single-document pair is rendered.
	/// </summary>
	[SuppressMessage( "Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling" )]
	class SpecDocumentGenerator : DocumentGenerator
	{
		static readonly Color DeletedAnnotationColor = MarkupHelper.DeletedTextColor;
		/// <summary>
		/// Internal names for the custom styles added by AddDocumentStylesCore;
		/// MakeStyleNamesReadableCore later swaps them for the readable names from the resources.
		/// </summary>
		const string SmallHeadingStyleName = "SMALLHEADING�";
		const string DeletedAnnotationStyleName = "DELETEDANNOTATION�";
		const string DeletedTocItemStyleName = "DELETEDTOCITEM�";

		#region Fields, Constructors

		/// <summary>
		/// Scratch editors that exist only while appendSpec or appendRevision runs, and are
		/// disposed in their finally blocks. prepareDocument briefly puts mWorkingEditor2 into
		/// mWorkingEditor to load the baseline, so every helper that works on mWorkingEditor serves
		/// both versions.
		/// </summary>
		RichEditorPlus mWorkingEditor;
		RichEditorPlus mWorkingEditor2;
		/// <summary>
		/// Lazily filled caches of the five standard heading styles, with index 0 holding Heading1;
		/// see ensureHeadingStyleNames and ensureHeadingStyles.
		/// </summary>
		string[] mHeadingEditorStyleNames;
		DocumentStyle[] mHeadingStyles;

		/// <summary>
		/// In single-document mode both sources stay null; the baseline source is non-null only for
		/// specification comparisons.
		/// </summary>
		ISpecificationSource mSpecSource;
		ISpecificationSource mBaselineSpecSource;

		/// <summary>
		/// Created from the sources in InitializeCore; mBaselineSpec being non-null is what most
		/// comparison branches test.
		/// </summary>
		ISpecification mSpec;
		ISpecification mBaselineSpec;
		SpecOptions mOptions;
		DirectProjectSettings mOptions2;
		SpecComparisonOptions mComparisonOptions;
		/// <summary>
		/// Sections in render order, built by prepareDocuments: first the kept sections of the
		/// current specification in order, then the baseline sections that no longer exist, marked
		/// Deleted.
		/// </summary>
		IList<DocumentInfo> mDocuments;
		/// <summary>
		/// Filled in render order by appendDocument and processDocumentHeadings, then written out
		/// by createTableOfContents.
		/// </summary>
		List<TableOfContentsEntry> mTableOfContents;
		/// <summary>
		/// Counter behind getNextBookmarkName; it is reset to 1 for each run, so bookmark names are
		/// unique within one generated document.
		/// </summary>
		int mNextId;
		/// <summary>
		/// Change ranges in the main editor, in the order they were marked; its indexes are the
		/// change indexes used by ChangeCount, GetChangeBookmarkName, SelectChangeCore and
		/// FindChangeIndexBefore.
		/// </summary>
		List<MarkupDocumentChangeInfo> mChanges;
		/// <summary>
		/// The section that gets headers and footers; in title-page mode this is the second
		/// section, so the title page has none.
		/// </summary>
		DevExpress.XtraRichEdit.API.Native.Section mFirstSection;
		IDocumentSource mSingleDocument;
		IDocumentSource mSingleDocumentBaseline;
		bool mIncludeHeadersWithSingleDocumentComparison;
		/// <summary>
		/// Related-section blocks whose links are inserted only after every section is appended,
		/// because a link needs the bookmark of a section that may come later.
		/// </summary>
		List<PreparedRelatedSectionsInfo> mPreparedRelatedSections;
		/// <summary>
		/// Keyed by the start position of each paragraph touched by markup. The value keeps the
		/// change type, or null once both insertions and deletions have hit that paragraph.
		/// AppendDocumentCore turns the keys into paragraph indexes after all appending and
		/// trimming, then clears the dictionary.
		/// </summary>
		Dictionary<DocumentPosition, ChangedParagraphInfo> mParagraphsWithChanges;
		List<ChangedParagraphInfo> mFinalChangedParagraphs;
		/// <summary>
		/// Related-section formats as parsed by findSectionAndPageIndexes, with the offsets where
		/// the section name and the page reference go; -1 means that part is absent. The page index
		/// is shared: the linked format is parsed last, so its page index is kept, and the unlinked
		/// path always uses -1 instead.
		/// </summary>
		string mRelatedSectionLinkedFormat, mRelatedSectionUnlinkedFormat;
		int mRelatedSectionLinkedIndex, mRelatedSectionUnlinkedIndex, mRelatedSectionPageIndex;

		/// <summary>
		/// Specification mode without a comparison: null comparison options and a null baseline are
		/// passed on, so IsComparisonDocument is false.
		/// </summary>
		public SpecDocumentGenerator( ProjectStorage storage, SpecOptions options, DirectProjectSettings options2, ISpecificationSource specificationSource )
			: this( storage, options, options2, null, specificationSource, null )
		{
		}

		public SpecDocumentGenerator( ProjectStorage storage, SpecOptions options, DirectProjectSettings options2, SpecComparisonOptions comparisonOptions, ISpecificationSource specificationSource, ISpecificationSource baselineSpecificationSource )
			: base( specificationSource.Project, storage )
		{
			if ( options == null )
				throw new ArgumentNullException( "options" );
			if ( options2 == null )
				throw new ArgumentNullException( "options2" );
			if ( specificationSource == null )
				throw new ArgumentNullException( "specificationSource" );
			// Comparison options are needed only with a baseline. Every later read of
			// mComparisonOptions sits behind a baseline check, a null check or a Deleted state,
			// and only a baseline produces that state.
			if ( baselineSpecificationSource != null )
			{
				if ( comparisonOptions == null )
					throw new ArgumentNullException( "comparisonOptions" );
			}

			mSpecSource = specificationSource;
			mBaselineSpecSource = baselineSpecificationSource;
			mOptions = options;
			mOptions2 = options2;
			mComparisonOptions = comparisonOptions;

			// The related-section formats come from the settings, so they are parsed once here
			// rather than for every link.
			this.initializeRelatedSectionInfo();
		}

		void initializeRelatedSectionInfo()
		{
			// Both calls write mRelatedSectionPageIndex; the second call's value is the one kept,
			// and appendRelatedSections only reads it for linked entries.
			mRelatedSectionUnlinkedFormat = findSectionAndPageIndexes( mOptions2.RelatedSectionWithoutPageFormat, out mRelatedSectionUnlinkedIndex, out mRelatedSectionPageIndex );
			mRelatedSectionLinkedFormat = findSectionAndPageIndexes( mOptions2.RelatedSectionWithPageFormat, out mRelatedSectionLinkedIndex, out mRelatedSectionPageIndex );
		}

		/// <summary>
		/// Single-section mode. Either document may be null. mSpecSource stays null, which routes
		/// AppendDocumentCore to appendRevision. includeTitle adds headers, footers and a Heading1
		/// title line.
		/// </summary>
		public SpecDocumentGenerator( ProjectStorage storage, SpecOptions options, DirectProjectSettings options2, Project project, IDocumentSource singleDocument, IDocumentSource baseline, SpecComparisonOptions comparisonOptions, bool includeTitle )
			: base( project, storage )
		{
			if ( options == null )
				throw new ArgumentNullException( "options" );
			if ( options2 == null )
				throw new ArgumentNullException( "options2" );
			if ( baseline != null )
			{
				if ( comparisonOptions == null )
					throw new ArgumentNullException( "comparisonOptions" );
			}

			mSingleDocument = singleDocument;
			mSingleDocumentBaseline = baseline;
			mOptions = options;
			mOptions2 = options2;
			mComparisonOptions = comparisonOptions;
			mIncludeHeadersWithSingleDocumentComparison = includeTitle;
		}

		#endregion // Fields, Constructors

		#region Document Properties

		/// <summary>
		/// Generated specifications never get the base class title page; in title-page mode the
		/// first section plays that role.
		/// </summary>
		protected override Boolean IncludeTitlePage
		{
			get { return false; }
		}

		/// <summary>
		/// Empty in single-document mode, where mSpec stays null.
		/// </summary>
		protected override String DocumentTitle
		{
			get
			{
				if ( mSpec != null )
					return mSpec.Name;
				return String.Empty;
			}
		}

		protected override String SourceDocumentName
		{
			get
			{
				return getDocumentName( mSpecSource, mSpec );
			}
		}

		/// <summary>
		/// Only snapshot sources report a snapshot name; a live project source gives an empty
		/// string.
		/// </summary>
		protected override String SourceSnapshotName
		{
			get
			{
				if ( mSpecSource is Snapshot )
					return getDocumentName( mSpecSource, mSpec );
				return String.Empty;
			}
		}

		/// <summary>
		/// A live project is named by the configured project source name. Any other source is named
		/// by its specification name, or by its local creation time in the current culture's
		/// general short format ("g", a short date followed by a short time) when the name is
		/// empty.
		/// </summary>
		String getDocumentName( ISpecificationSource specSource, ISpecification spec )
		{
			if ( specSource is Project )
				return mOptions2.ProjectSourceName;

			if ( String.IsNullOrEmpty( spec.Name ) )
				return spec.CreationDate.ToLocalTime().ToString( "g", CultureInfo.CurrentCulture );

			return spec.Name;
		}

		/// <summary>
		/// Null when there is no baseline specification, which includes single-document mode.
		/// </summary>
		protected override String ComparisonDocumentName
		{
			get
			{
				if ( mBaselineSpec != null )
					return getDocumentName( mBaselineSpecSource, mBaselineSpec );
				return null;
			}
		}

		protected override Boolean IsComparisonDocument
		{
			get { return mBaselineSpecSource != null; }
		}

		/// <summary>
		/// Reads mSpec without a null check, so it serves specification mode only. Live
		/// specifications use the live-spec wording; snapshots use their creation time and optional
		/// name inside the snapshot format.
		/// </summary>
		protected override String DocumentSubtitle
		{
			get
			{
				string specSubtitle;
				if ( mSpec.IsLiveSpecification )
				{
					if ( !String.IsNullOrEmpty( mSpec.Name ) )
						specSubtitle = String.Format( CultureInfo.CurrentCulture, Resources.Spec_LiveSpecSubtitleWithNameFormat, mSpec.Name );
					else
						specSubtitle = String.Format( CultureInfo.CurrentCulture, Resources.Spec_LiveSpecSubtitleWithoutName );
				}
				else
				{
					string snapshotDetails;
					if ( !String.IsNullOrEmpty( mSpec.Name ) )
						snapshotDetails = String.Format( CultureInfo.CurrentCulture, Resources.Spec_BaselineSnapshotNameAndDateWithNameFormat, mSpec.CreationDate.ToLocalTime(), mSpec.Name );
					else
						snapshotDetails = String.Format( CultureInfo.CurrentCulture, Resources.Spec_BaselineSnapshotNameAndDateWithoutNameFormat, mSpec.CreationDate.ToLocalTime(), mSpec.Name );
					specSubtitle = String.Format( CultureInfo.CurrentCulture, Resources.Spec_BaselineSnapshotFormat, snapshotDetails );
				}

				// In differences-only comparisons the subtitle built above is wrapped again in the
				// changes-only format.
				if ( mBaselineSpec != null && mComparisonOptions.ShowDifferencesOnly )
					specSubtitle = String.Format( CultureInfo.CurrentCulture, Resources.Spec_VersionChangesOnlyFormat, specSubtitle );

				return specSubtitle;
			}
		}

		/// <summary>
		/// Returns null without a baseline, an empty string when the baseline is the live
		/// specification, and the formatted snapshot details when the baseline is a snapshot.
		/// </summary>
		protected override String SupplementalTitle
		{
			get
			{
				if ( mBaselineSpec != null )
				{
					var builder = new StringBuilder();
					if ( !mBaselineSpec.IsLiveSpecification )
					{
						string snapshotDetails;
						if ( !String.IsNullOrEmpty( mBaselineSpec.Name ) )
							snapshotDetails = String.Format( CultureInfo.CurrentCulture, Resources.Spec_BaselineSnapshotNameAndDateWithNameFormat, mBaselineSpec.CreationDate.ToLocalTime(), mBaselineSpec.Name );
						else
							snapshotDetails = String.Format( CultureInfo.CurrentCulture, Resources.Spec_BaselineSnapshotNameAndDateWithoutNameFormat, mBaselineSpec.CreationDate.ToLocalTime(), mBaselineSpec.Name );
						builder.AppendFormat( CultureInfo.CurrentCulture, Resources.Spec_BaselineSnapshotFormat, snapshotDetails );
					}
					return builder.ToString();
				}
				return null;
			}
		}

		/// <summary>
		/// Zero before any run and in modes that never create mChanges.
		/// </summary>
		public override int ChangeCount
		{
			get { return mChanges != null ? mChanges.Count : 0; }
		}

		/// <summary>
		/// Rebuilds a generator with the same options for another storage, using the constructor
		/// that matches the current mode; none of the per-run fields are copied.
		/// </summary>
		protected override DocumentGenerator CreateClone( ProjectStorage newStorage )
		{
			if ( mSpecSource != null )
				return new SpecDocumentGenerator( newStorage, mOptions, mOptions2, mComparisonOptions, mSpecSource, mBaselineSpecSource );
			else
				return new SpecDocumentGenerator( newStorage, mOptions, mOptions2, this.Project, mSingleDocument, mSingleDocumentBaseline, mComparisonOptions, mIncludeHeadersWithSingleDocumentComparison );
		}

		#endregion // Document Properties

		#region Document Appending

		/// <summary>
		/// Appends the content for the current mode and then tidies the result. It trims trailing
		/// whitespace, bookmarks each recorded change, and folds the per-position change records
		/// into one entry per paragraph index for FinalizeDocument.
		/// </summary>
		protected override void AppendDocumentCore( double progressAmount )
		{
			if ( mSpecSource != null )
				appendSpec( progressAmount );
			else if ( mSingleDocument != null || mSingleDocumentBaseline != null )
				appendRevision();

			// Remove trailing whitespace after the last image
			int lastImageEnd;
			DocumentImageCollection images = Editor.Document.GetImages( Editor.Document.Range );
			if ( images != null && images.Count > 0 )
				lastImageEnd = images[ images.Count - 1 ].Range.End.ToInt();
			else
				lastImageEnd = 0;
			PlainTextDocumentExporterOptions textOptions = RichEditorPlus.GetIndexableTextOptions();
			// Scans backwards from the last character but never to or before the end of the last
			// image, so nothing up to the last image is deleted. For example, with End at 50 and
			// the last non-whitespace character at 44, the range starting at 45 with length 6 is
			// deleted.
			int position = Editor.Document.Range.End.ToInt() - 1;
			for ( ; position > lastImageEnd; position-- )
			{
				string text = Editor.Document.GetText( Editor.Document.CreateRange( position, 1 ), textOptions );
				if ( text != null && text.Length == 1 && !Char.IsWhiteSpace( text[ 0 ] ) )
					break;
			}
			if ( position + 1 < Editor.Document.Range.End.ToInt() - 1 )
				Editor.Document.Delete( Editor.Document.CreateRange( position + 1, Editor.Document.Range.End.ToInt() - position ) );

			// Change bookmarks are created only now, after all text is in place and trimmed; their
			// names are what GetChangeBookmarkName returns.
			if ( mChanges != null )
			{
				foreach ( MarkupDocumentChangeInfo change in mChanges )
					change.BookmarkName = Editor.Document.CreateBookmark( change.Start, change.Length, getNextBookmarkName() ).Name;
			}

			// Combine changes by paragraph
			var changedParagraphs = new Dictionary<int, ChangeType?>();
			foreach ( var pair in mParagraphsWithChanges )
			{
				Paragraph paragraph = Editor.Document.GetParagraph( pair.Key );
				int index = paragraph.Index;
				ChangeType? existingChangeType;
				if ( changedParagraphs.TryGetValue( index, out existingChangeType ) )
				{
					if ( pair.Value.ChangeType != existingChangeType )
						changedParagraphs[ index ] = null;
				}
				else
					changedParagraphs.Add( index, pair.Value.ChangeType );
				pair.Value.Index = paragraph.Index;
			}
			mParagraphsWithChanges.Clear();
			mFinalChangedParagraphs = new List<ChangedParagraphInfo>();
			foreach ( var pair in changedParagraphs )
				mFinalChangedParagraphs.Add( new ChangedParagraphInfo { Index = pair.Key, ChangeType = pair.Value } );
		}

		/// <summary>
		/// Specification mode: prepares every section off-screen, appends them, adds headers and
		/// footers, and fills the table of contents. The two working editors are created here and
		/// always disposed in finally, even on cancel.
		/// </summary>
		[SuppressMessage( "Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity" )]
		void appendSpec( double progressAmount )
		{
			this.StatusMessage = Resources.Spec_ProgressStatus;
			double startingProgress = this.Progress;
			try
			{
				// Both editors use document units and have undo disabled, because they only serve
				// as load/edit/save buffers.
				if ( mWorkingEditor == null )
				{
					mWorkingEditor = new RichEditorPlus();
					mWorkingEditor.Document.Unit = DocumentUnit.Document;
					mWorkingEditor.Options.DocumentCapabilities.Undo = DocumentCapability.Disabled;
				}
				if ( mWorkingEditor2 == null )
				{
					mWorkingEditor2 = new RichEditorPlus();
					mWorkingEditor2.Document.Unit = DocumentUnit.Document;
					mWorkingEditor2.Options.DocumentCapabilities.Undo = DocumentCapability.Disabled;
				}

				// For a progressAmount of 100: preparation gets 28, appending 58, headers 0.5 and
				// the table of contents the remaining 13.5.
				double preparationAndAppendAmount = progressAmount * 0.86;
				double preparationAmount = progressAmount * 0.28;
				double appendAmount = preparationAndAppendAmount - preparationAmount;
				double headerAmount = progressAmount * 0.005;
				double tocAmount = progressAmount - preparationAndAppendAmount - headerAmount;

				this.prepareDocuments( preparationAmount );
				this.Progress = startingProgress + preparationAmount;
				// When no section survives preparation, for example a differences-only comparison
				// in which nothing changed, the main editor stays empty.
				if ( mDocuments.Count > 0 )
				{
					if ( this.IsCanceled )
						return;
					this.Progress = startingProgress + headerAmount + preparationAmount;

					this.appendDocuments( appendAmount );
					if ( this.IsCanceled )
						return;
					this.Progress = startingProgress + headerAmount + preparationAmount + appendAmount;
					if ( this.IsCanceled )
						return;

					// mFirstSection stays null in title-page mode with a single section, and then
					// no headers or footers are created.
					if ( mFirstSection != null )
					{
						CreateHeadersAndFooters( mFirstSection, mOptions2.FooterPageNumberFormat );
						if ( this.IsCanceled )
							return;
					}

					// The table of contents comes last because it needs every section's bookmark
					// and StartPosition, which appendDocuments sets.
					this.createTableOfContents( tocAmount );
					if ( this.IsCanceled )
						return;
				}
			}
			finally
			{
				if ( mWorkingEditor != null )
				{
					mWorkingEditor.Dispose();
					mWorkingEditor = null;
				}
				if ( mWorkingEditor2 != null )
				{
					mWorkingEditor2.Dispose();
					mWorkingEditor2 = null;
				}
			}
		}

		/// <summary>
		/// Single-document mode: normalizes the baseline into bytes, loads the current section into
		/// the working editor, diffs the two, and appends the current section to the main editor
		/// with change markup. The working editor is disposed in finally.
		/// </summary>
		void appendRevision()
		{
			try
			{
				if ( mWorkingEditor == null )
				{
					mWorkingEditor = new RichEditorPlus();
					mWorkingEditor.Options.DocumentCapabilities.Undo = DocumentCapability.Disabled;
				}

				if ( mSingleDocument != null && !mSingleDocument.IsContentLoaded )
					mSingleDocument.LoadContent( this.Storage );
				if ( mSingleDocumentBaseline != null && !mSingleDocumentBaseline.IsContentLoaded )
					mSingleDocumentBaseline.LoadContent( this.Storage );

				// Content for baseline
				byte[] baselineContent = null;
				// The baseline is loaded with project styles, its style names are internalized,
				// its list numbers are locked, and its trailing page break is removed before it is
				// saved. This gives the bytes the current version is compared against.
				if ( mSingleDocumentBaseline != null )
				{
					byte[] storedBaselineContent = mSingleDocumentBaseline.GetContent();
					if ( storedBaselineContent != null && storedBaselineContent.Length > 0 )
					{
						using ( MemoryStream input = new MemoryStream( storedBaselineContent ) )
						{
							mWorkingEditor.LoadDocument( input, DevExpress.XtraRichEdit.DocumentFormat.OpenXml );
							StyleUtility.UpdateStyles( mWorkingEditor, this.Project, true );
						}
						IDisposable internalization = mWorkingEditor.InternalizeStyleNames( this.Project );
						try
						{
							lockListNumbers( mWorkingEditor );
							trimEndingPageBreak( mWorkingEditor, null );
							DocumentUtility.EnhanceDiagramDpi( mWorkingEditor );
							using ( MemoryStream output = new MemoryStream() )
							{
								mWorkingEditor.SaveDocument( output, DevExpress.XtraRichEdit.DocumentFormat.OpenXml );
								baselineContent = output.ToArray();
							}
						}
						finally
						{
							if ( internalization != null )
								internalization.Dispose();
						}
					}
				}

				// Content for current document
				byte[] documentContent;
				if ( mSingleDocument != null )
					documentContent = mSingleDocument.GetContent();
				else
					documentContent = null;
				// The working editor is reset before loading, so an empty or missing current
				// section leaves it as a blank document.
				this.CreateNewDocument( mWorkingEditor );
				if ( documentContent != null && documentContent.Length > 0 )
				{
					using ( MemoryStream input = new MemoryStream( documentContent ) )
					{
						mWorkingEditor.LoadDocument( input, DevExpress.XtraRichEdit.DocumentFormat.OpenXml );
						StyleUtility.UpdateStyles( mWorkingEditor, this.Project, true );
					}
					DocumentUtility.EnhanceDiagramDpi( mWorkingEditor );
				}
				mWorkingEditor.InternalizeStyleNames( this.Project );

				// Analyze changes
				ChangeInfo[] changes;
				List<ImageChangeInfo> imageChanges;
				// Without usable baseline bytes there are no changes, so the section is appended
				// without markup.
				if ( baselineContent != null )
					changes = DifferenceAnalyzer.Analyze( baselineContent, documentContent, mWorkingEditor, false, this.Project, out imageChanges );
				else
				{
					changes = new ChangeInfo[ 0 ];
					imageChanges = null;
				}

				// The page setup, list locking and ending newline are applied after the diff, and
				// the result is saved again; these bytes are what the main editor receives.
				DocumentUtility.ApplyPageSetup( mWorkingEditor, this.PageSetup, this.Project.DefaultTabSize );
				lockListNumbers( mWorkingEditor );
				this.ensureEndingNewLineInWorkingEditor();
				using ( MemoryStream output = new MemoryStream() )
				{
					mWorkingEditor.SaveDocument( output, DevExpress.XtraRichEdit.DocumentFormat.OpenXml );
					documentContent = output.ToArray();
				}

				// hasChanges counts text changes only, so image-only changes do not mark the title
				// as changed.
				bool hasChanges = changes != null && changes.Length > 0;
				if ( mIncludeHeadersWithSingleDocumentComparison )
				{
					// Headers and footers go on the first section of the main editor before any
					// text is appended.
					CreateHeadersAndFooters( Editor.Document.Sections[ 0 ], mOptions2.FooterPageNumberFormat );

					DocumentRange titleRange;
					if ( mSingleDocument != null )
						titleRange = this.AppendFormattedLine( mSingleDocument.Title, null, props =>
							{
								props.Style = GetStandardParagraphStyle( StandardStyleId.Heading1 );
							} );
					else if ( mSingleDocumentBaseline != null )
						titleRange = this.AppendFormattedLine( mSingleDocumentBaseline.Title, null, props =>
							{
								props.Style = GetStandardParagraphStyle( StandardStyleId.Heading1 );
							} );
					else
						titleRange = null;

					if ( titleRange != null )
					{
						if ( hasChanges )
							markupTitle( DocumentState.Changed, titleRange );
						Paragraph titleParagraph = Editor.Document.GetParagraph( titleRange.End );
						titleParagraph.Style = this.GetStandardParagraphStyle( StandardStyleId.Normal );
					}
				}

				DocumentRange storedRange;
				using ( MemoryStream stream = new MemoryStream( documentContent ) )
				{
					storedRange = Editor.Document.AppendDocumentContent( stream, DevExpress.XtraRichEdit.DocumentFormat.OpenXml );
				}

				// The change offsets from the analyzer are applied from storedRange.Start, the
				// point where the content landed in the main editor.
				mChanges = new List<MarkupDocumentChangeInfo>();
				if ( changes.Length > 0 || ( imageChanges != null && imageChanges.Count > 0 ) )
					mChanges.AddRange( MarkupHelper.MarkupChangedDocument( this.Editor.Document, storedRange.Start, changes, imageChanges, mComparisonOptions.IncludeDeletedText, null, markTextAsChanged ) );
			}
			finally
			{
				if ( mWorkingEditor != null )
				{
					mWorkingEditor.Dispose();
					mWorkingEditor = null;
				}
			}
		}

		#endregion // Document Appending

		#region Initialization

		/// <summary>
		/// Resets per-run state before each generation: bookmark numbering restarts at 1, and fresh
		/// specifications are created from the sources. In single-document mode both specifications
		/// stay null.
		/// </summary>
		protected override void InitializeCore()
		{
			mNextId = 1;

			mTableOfContents = new List<TableOfContentsEntry>();
			mPreparedRelatedSections = new List<PreparedRelatedSectionsInfo>();
			mParagraphsWithChanges = new Dictionary<DocumentPosition, ChangedParagraphInfo>();

			if ( mSpecSource != null )
			{
				mSpec = mSpecSource.CreateSpecification();
				mBaselineSpec = ( mBaselineSpecSource != null ) ? mBaselineSpecSource.CreateSpecification() : null;
			}
			else
				mSpec = null;

			mFirstSection = null;
		}

		#endregion

		#region Finalization

		/// <summary>
		/// Without a comparison, finalization is skipped for Doc and Docx. With a comparison (a
		/// baseline specification or a single-document baseline), only Doc is skipped, so
		/// FinalizeDocument's change borders also reach Docx output. All of this applies only when
		/// the base class asks for finalization at all.
		/// </summary>
		protected override Boolean NeedsFinalizationCore( Aspose.Words.SaveFormat format )
		{
			Boolean allowHtml;
			if ( mSpecSource != null )
				allowHtml = mBaselineSpecSource == null;
			else
				allowHtml = mSingleDocumentBaseline == null;
			if ( base.NeedsFinalizationCore( format ) )
			{
				if ( allowHtml )
					return format != Aspose.Words.SaveFormat.Doc && format != Aspose.Words.SaveFormat.Docx;
				return format != Aspose.Words.SaveFormat.Doc;
			}
			return false;
		}

		/// <summary>
		/// Sorts the changed-paragraph indexes ascending, then walks every section body with shared
		/// counters. Paragraph indexes therefore keep counting across sections, matching indexes
		/// taken over the whole editor document.
		/// </summary>
		protected override void FinalizeDocument( Aspose.Words.Document document )
		{
			if ( mFinalChangedParagraphs != null )
			{
				int nextIndexIndex = 0;
				int finalIndex = 0;

				mFinalChangedParagraphs.Sort( ( ChangedParagraphInfo x, ChangedParagraphInfo y ) => x.Index.CompareTo( y.Index ) );

				foreach ( Aspose.Words.Section section in document.Sections )
				{
					if ( nextIndexIndex < mFinalChangedParagraphs.Count )
						markupParagraphsInCompositeNode( section.Body, mFinalChangedParagraphs, mOptions, ref nextIndexIndex, ref finalIndex );
				}
			}
		}

		/// <summary>
		/// Depth-first walk that numbers paragraphs in document order through finalIndex. When
		/// finalIndex equals the next wanted index, it draws a wavy left border on that paragraph.
		/// The walk stops as soon as every wanted index is used.
		/// </summary>
		static void markupParagraphsInCompositeNode( Aspose.Words.CompositeNode parentNode, List<ChangedParagraphInfo> finalChangedParagraphs, SpecOptions options, ref int nextIndexIndex, ref int finalIndex )
		{
			for ( Aspose.Words.Node node = parentNode.FirstChild; nextIndexIndex < finalChangedParagraphs.Count && node != null; node = node.NextSibling )
			{
				Aspose.Words.Paragraph par = node as Aspose.Words.Paragraph;
				if ( par != null )
				{
					if ( finalIndex == finalChangedParagraphs[ nextIndexIndex ].Index )
					{
						Aspose.Words.Border annotationBorder = par.ParagraphFormat.Borders.Left;
						// The offset and width options are in twips and Aspose borders take
						// points; for example, 20 twips become 1 point.
						annotationBorder.DistanceFromText = DocumentUtility.TwipsToPoints( options.ChangeMarkupBorderOffset );
						annotationBorder.LineWidth = DocumentUtility.TwipsToPoints( options.ChangeMarkupBorderWidth );
						annotationBorder.LineStyle = Aspose.Words.LineStyle.Wave;
						if ( !finalChangedParagraphs[ nextIndexIndex ].ChangeType.HasValue )
							annotationBorder.Color = MarkupHelper.ChangedAnnotationColor;
						else if ( finalChangedParagraphs[ nextIndexIndex ].ChangeType.Value == ChangeType.Insertion )
							annotationBorder.Color = MarkupHelper.AddedAnnotationColor;
						else if ( finalChangedParagraphs[ nextIndexIndex ].ChangeType.Value == ChangeType.Deletion )
							annotationBorder.Color = MarkupHelper.DeletedTextColor;

						nextIndexIndex++;
					}
					finalIndex++;
				}
				else
				{
					Aspose.Words.CompositeNode composite = node as Aspose.Words.CompositeNode;
					if ( composite != null )
						markupParagraphsInCompositeNode( composite, finalChangedParagraphs, options, ref nextIndexIndex, ref finalIndex );
				}
			}
		}

		#endregion

		#region Style Methods

		/// <summary>
		/// Character styles for deleted text and markup are added only in comparisons and in
		/// single-document mode; plain specifications get just the paragraph style, which then
		/// takes all of the progress.
		/// </summary>
		protected override void AddDocumentStylesCore( double progressAmount )
		{
			if ( mBaselineSpec == null && mSingleDocument == null && mSingleDocumentBaseline == null )
				addCustomParagraphStyles( progressAmount );
			else
			{
				addCustomParagraphStyles( progressAmount * 0.6 );
				addCustomCharacterStyles( progressAmount * 0.4 );
			}
		}

		/// <summary>
		/// Adds the small heading paragraph style used for the requirement and related-section
		/// headings. The parallel arrays let more styles be added with one entry each, and progress
		/// is split evenly among them.
		/// </summary>
		void addCustomParagraphStyles( double progressAmount )
		{
			// Small heading based on Normal
			ParagraphStyle normalStyle = (ParagraphStyle) this.Project.GetStandardStyle( StandardStyleId.Normal );
			string normalStyleName = GetStandardParagraphStyle( StandardStyleId.Normal ).Name;
			string[] styleNames = new[] { SmallHeadingStyleName };
			ParagraphStyle[] baseStyles = new[] { normalStyle };
			string[] baseStyleNames = new[] { normalStyleName };
			Func<CharacterStyleInfo, CharacterStyleInfo>[] charStyleCreators = new Func<CharacterStyleInfo, CharacterStyleInfo>[]
				{
					( CharacterStyleInfo charStyle ) =>
					{
						charStyle = normalStyle.CharacterFormatting.Clone();
						charStyle.FontFamily = this.Project.GetStandardStyle( StandardStyleId.Heading1 ).CreateCombinedCharacterFormatting().FontFamily;
						charStyle.IsBold = true;
						return charStyle;
					},
				};
			Func<ParagraphStyleInfo, ParagraphStyleInfo>[] paraStyleCreators = new Func<ParagraphStyleInfo, ParagraphStyleInfo>[]
				{
					( ParagraphStyleInfo paraStyle ) =>
						{
							return normalStyle.ParagraphFormatting;
						},
				};
			double progressIncrement = progressAmount / styleNames.Length;
			for ( int i = 0; i < styleNames.Length; i++ )
			{
				this.AddDocumentParagraphStyle( styleNames[ i ], baseStyles[ i ], baseStyleNames[ i ], charStyleCreators[ i ], paraStyleCreators[ i ] );
				if ( this.IsCanceled )
					return;
				this.Progress += progressIncrement;
			}
		}

		/// <summary>
		/// Adds the markup character styles and two derived styles: a bold italic annotation in the
		/// deleted color based on Normal, and an italic deleted TOC entry that stores only its
		/// differences from the TocEntry character formatting.
		/// </summary>
		void addCustomCharacterStyles( double progressAmount )
		{
			var normalStyle = this.Project.GetStandardStyle( StandardStyleId.Normal );
			string[] styleNames = new[] { DeletedAnnotationStyleName, DeletedTocItemStyleName };
			DocumentStyle[] baseStyles = new[] { normalStyle, this.Project.GetStandardStyle( StandardStyleId.TocEntry ) };
			Func<CharacterStyleInfo>[] descendantDifferenceCreators = new Func<CharacterStyleInfo>[]
				{
					() =>
					{
						return new CharacterStyleInfo { TextColor = DocumentUtility.ToColorInfo( DeletedAnnotationColor ), IsBold = true, IsItalic = true };	// Make up a new one
					},
					() =>
					{
						return new CharacterStyleInfo { TextColor = DocumentUtility.ToColorInfo( MarkupHelper.DeletedTextColor ), IsItalic = true }.GetDifferences( this.Project.GetStandardStyle( StandardStyleId.TocEntry ).CharacterFormatting );
					},
				};
			MarkupHelper.AddMarkupCharacterStyles( this.Editor, this.Project );
			double progressIncrement = progressAmount / styleNames.Length;
			for ( int i = 0; i < styleNames.Length; i++ )
			{
				this.AddDocumentCharacterStyle( styleNames[ i ], baseStyles[ i ], descendantDifferenceCreators[ i ] );
				if ( this.IsCanceled )
					return;
				this.Progress += progressIncrement;
			}
		}

		#endregion

		#region Style Name Methods

		/// <summary>
		/// The small heading is always renamed. The deleted and markup styles are renamed only when
		/// a baseline specification is set.
		/// </summary>
		protected override void MakeStyleNamesReadableCore()
		{
			ReplaceStyleName( SmallHeadingStyleName, Resources.Spec_SmallHeadingStyleName_Default, Resources.Spec_SmallHeadingStyleName_FallbackFormat );
			if ( mBaselineSpecSource != null )
			{
				ReplaceStyleName( DeletedAnnotationStyleName, Resources.Spec_DeletedAnnotationStyleName_Default, Resources.Spec_DeletedAnnotationStyleName_FallbackFormat );
				ReplaceStyleName( DeletedTocItemStyleName, Resources.Spec_DeletedTocItemStyleName_Default, Resources.Spec_DeletedTocItemStyleName_FallbackFormat );
				MarkupHelper.MakeMarkupStyleNamesReadable( this.Editor, this.UsedStyleNames );
			}
		}

		#endregion // Style Name Methods

		#region Document Methods

		/// <summary>
		/// True only for the specification's first section, and only when the settings treat it as
		/// a title page.
		/// </summary>
		bool documentIsTitlePage( ISpecificationDocument document )
		{
			return mSpec != null && mOptions2.TreatFirstSectionAsTitlePage && mSpec.Documents.IndexOf( document ) == 0;
		}

		#region Document Preparation

		/// <summary>
		/// Prepares every current section and then every baseline section, sharing one numbering
		/// stack so structured numbers continue across sections. With a baseline, 5% of the
		/// progress (30% when deleted text is shown) is kept for the baseline pass; for example,
		/// progressAmount 28 with deleted text gives 19.6 for current sections and 8.4 for the
		/// baseline.
		/// </summary>
		void prepareDocuments( double progressAmount )
		{
			double currentProgress = this.Progress;

			double classifyPercentage;
			double otherSpecPercentage;
			if ( mBaselineSpec != null )
			{
				if ( mComparisonOptions.IncludeDeletedText )
					otherSpecPercentage = 0.3;
				else
					otherSpecPercentage = 0.05;
			}
			else
				otherSpecPercentage = 0;
			classifyPercentage = 1 - otherSpecPercentage;

			double progressIncrement = progressAmount * classifyPercentage / mSpec.Documents.Count;

			mDocuments = new List<DocumentInfo>();
			// All calls in this class pass false for forBaseline, so only numberStack changes and
			// baselineNumberStack just passes through.
			Stack<int> numberStack = new Stack<int>();
			Stack<int> baselineNumberStack = new Stack<int>();

			bool documentChangesOnly = mComparisonOptions != null && mComparisonOptions.ShowDifferencesOnly;
			for ( int i = 0; i < mSpec.Documents.Count; i++ )
			{
				ISpecificationDocument document = mSpec.Documents[ i ];

				DocumentInfo info = prepareDocument( document, false, progressIncrement, numberStack, baselineNumberStack, documentIsTitlePage( document ) );
				if ( this.IsCanceled )
					return;
				// Without a baseline every section is kept. With one, a differences-only run keeps
				// the title page and sections whose state is not Normal.
				if ( info != null && ( mBaselineSpec == null || this.documentIsTitlePage( document ) || !documentChangesOnly || info.State != DocumentState.Normal ) )
					mDocuments.Add( info );

				this.Progress = currentProgress + ( progressIncrement * ( i + 1 ) );
			}

			if ( mBaselineSpec != null )
			{
				currentProgress += progressAmount * classifyPercentage;
				progressIncrement = progressAmount * otherSpecPercentage / mBaselineSpec.Documents.Count;

				for ( int i = 0; i < mBaselineSpec.Documents.Count; i++ )
				{
					ISpecificationDocument document = mBaselineSpec.Documents[ i ];

					// Each baseline section is prepared as removed, but only those whose IdPair is
					// missing from the current specification are appended, after all current
					// sections.
					DocumentInfo info = prepareDocument( document, true, progressIncrement, numberStack, baselineNumberStack, false );
					if ( this.IsCanceled )
						return;
					if ( info != null && findDocumentInSpec( document, mSpec ) == null )
						mDocuments.Add( info );

					this.Progress = currentProgress + ( progressIncrement * ( i + 1 ) );
				}
			}
		}

		[SuppressMessage( "Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity" )]
		[SuppressMessage( "Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling" )]
		[SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes" )]
		DocumentInfo prepareDocument( ISpecificationDocument document, bool isRemoved, double progressAmount, Stack<int> numberStack, Stack<int> baselineNumberStack, bool isTitlePage )
		{
			DocumentInfo info = new DocumentInfo();

			info.SpecificationDocument = document;
			info.Title = getTocEntryNameFromHeaderText( document.Title );

			// The state stays Normal (the enum default) when the section exists in both versions;
			// it becomes Added when it is missing from the baseline and Deleted for baseline-only
			// sections.
			ISpecificationDocument baselineDocument = null;
			if ( isRemoved )
				info.State = DocumentState.Deleted;
			else if ( mBaselineSpec != null )
			{
				baselineDocument = findDocumentInSpec( document, mBaselineSpec );
				if ( baselineDocument == null )
					info.State = DocumentState.Added;
			}

			// Deleted sections are not rendered unless deleted text is shown, so their Content
			// stays null; appendDocument returns before reading it.
			if ( info.State == DocumentState.Deleted && !mComparisonOptions.IncludeDeletedText )
				return info;

			double startingProgress = this.Progress;

			if ( !document.IsContentLoaded )
				document.LoadContent( this.Storage );
			byte[] documentContent = document.GetContent();
			this.CreateNewDocument( mWorkingEditor );
			if ( documentContent != null && documentContent.Length > 0 )
			{
				using ( MemoryStream output = new MemoryStream( documentContent ) )
				{
					mWorkingEditor.LoadDocument( output, DevExpress.XtraRichEdit.DocumentFormat.OpenXml );
					StyleUtility.UpdateStyles( mWorkingEditor, this.Project, true );
				}
				// The replacements report where tables of contents were requested; a non-empty
				// result makes HasToc true and exempts the section from diffing and numbering.
				info.TocReplacements = this.PerformReplacements( mWorkingEditor.Document, true );
				lockListNumbers( mWorkingEditor );
				DocumentUtility.EnhanceDiagramDpi( mWorkingEditor );
			}
			else
				documentContent = null;

			this.Progress += progressAmount * 0.18;

			// The baseline is processed in the second editor, so the current section loaded above
			// stays intact in the first; finally restores the field even if an exception occurs.
			var formerWorkingEditor = mWorkingEditor;
			byte[] baselineContent;
			try
			{
				// Content for baseline
				mWorkingEditor = mWorkingEditor2;
				// Title pages are never diffed, so their baseline is not loaded.
				if ( baselineDocument != null && !isTitlePage )
				{
					if ( !baselineDocument.IsContentLoaded )
						baselineDocument.LoadContent( this.Storage );
					baselineContent = baselineDocument.GetContent();
					if ( baselineContent != null && baselineContent.Length > 0 )
					{
						this.CreateNewDocument( mWorkingEditor );
						using ( MemoryStream output = new MemoryStream( baselineContent ) )
						{
							mWorkingEditor.LoadDocument( output, DevExpress.XtraRichEdit.DocumentFormat.OpenXml );
							StyleUtility.UpdateStyles( mWorkingEditor, this.Project, true );
						}
						lockListNumbers( mWorkingEditor );
						trimEndingPageBreak( mWorkingEditor, null );
						this.PerformReplacements( mWorkingEditor.Document, true );
						DocumentUtility.EnhanceDiagramDpi( mWorkingEditor );
						using ( MemoryStream output = new MemoryStream() )
						{
							mWorkingEditor.SaveDocument( output, DevExpress.XtraRichEdit.DocumentFormat.OpenXml );
							baselineContent = output.ToArray();
						}
					}
					else
						baselineContent = null;
				}
				else
					baselineContent = null;

				this.Progress += progressAmount * 0.28;
			}
			finally
			{
				mWorkingEditor = formerWorkingEditor;
			}

			// Analyze changes, building base of document
			if ( info.HasToc || isTitlePage )
				info.State = DocumentState.Normal; // Temporarily say no document changes, so the "changed" title annotation isn't marked up

			IList<ChangeInfo> changes = null;
			List<ImageChangeInfo> imageChanges = null;
			if ( baselineDocument != null && !info.HasToc && !isTitlePage )
				changes = DifferenceAnalyzer.Analyze( baselineContent, documentContent, mWorkingEditor, false, this.Project, out imageChanges );

			this.Progress += progressAmount * 0.28;

			if ( ( changes != null && changes.Count > 0 ) || ( imageChanges != null && imageChanges.Count > 0 ) )
			{
				info.State = DocumentState.Changed;
				info.Changes = changes;
				info.ChangedImages = imageChanges;
			}

			// A numbered title combines the title and the next number at the section's indentation
			// level through the resource format; TOC sections, title pages and deleted sections do
			// not use up a number.
			if ( mOptions2.InsertStructuredNumbering && !info.HasToc && !isTitlePage && info.State != DocumentState.Deleted )
				info.Title = string.Format( CultureInfo.CurrentCulture, Resources.Spec_StructuredNumberTitleFormat, info.Title, getNextStructuredNumber( document.IndentationLevel, false, numberStack, baselineNumberStack ) );

			// Create TOC entry
			if ( !isTitlePage && !info.HasToc && document.IndentationLevel <= mOptions.MaxTocIndentationLevel )
			{
				if ( info.State != DocumentState.Deleted || mComparisonOptions.IncludeDeletedText )
				{
					TableOfContentsEntry entry = new TableOfContentsEntry();
					entry.Name = getTocEntryNameFromHeaderText( info.Title );
					if ( info.State != DocumentState.Deleted )
						entry.IndentationLevel = document.IndentationLevel;
					entry.State = info.State;
					info.TocEntry = entry;
				}
			}

			// Style names are internalized while headings are restyled and the content is saved,
			// and the internalization is disposed afterwards even on failure.
			IDisposable internalization = mWorkingEditor.InternalizeStyleNames( this.Project );
			try
			{
				if ( info.State != DocumentState.Deleted || mComparisonOptions.IncludeDeletedText )
					this.prepareDocumentHeadings( info, document.IndentationLevel, progressAmount * 0.06, numberStack, baselineNumberStack, !info.HasToc && !isTitlePage );
				DocumentUtility.ApplyPageSetup( mWorkingEditor, this.PageSetup, this.Project.DefaultTabSize );

				this.Progress += progressAmount * 0.06;
				this.Progress += progressAmount * 0.03;
				// A trailing page break plus whitespace is cut here and kept in EndWhitespace;
				// appendDocuments appends that whitespace again after the section.
				trimEndingPageBreak( mWorkingEditor, info );

				this.ensureEndingNewLineInWorkingEditor();

				this.Progress += progressAmount * 0.01;

				using ( MemoryStream output = new MemoryStream() )
				{
					mWorkingEditor.SaveDocument( output, DevExpress.XtraRichEdit.DocumentFormat.OpenXml );
					documentContent = output.ToArray();
				}

				this.Progress = startingProgress + progressAmount;
			}
			finally
			{
				if ( internalization != null )
					internalization.Dispose();
			}

			// Save XML content
			info.Content = documentContent;
			return info;
		}

		/// <summary>
		/// Keeps one counter per level on a stack whose top is the deepest level. For example, with
		/// the stack holding 1 (top), level 1 pushes 0 and increments it, giving "1.1"; a later
		/// level-0 call pops back to one entry and increments it, giving "2". The stack is
		/// enumerated top-first, and each value is inserted at the front.
		/// </summary>
		static string getNextStructuredNumber( int level, bool forBaseline, Stack<int> numberStack, Stack<int> baselineNumberStack )
		{
			Stack<int> ns;
			if ( forBaseline )
				ns = baselineNumberStack;
			else
				ns = numberStack;
			level++;
			while ( ns.Count > level )
				ns.Pop();
			while ( ns.Count < level )
				ns.Push( 0 );
			ns.Push( ns.Pop() + 1 );
			StringBuilder builder = new StringBuilder();
			foreach ( int num in ns )
			{
				if ( builder.Length > 0 )
					builder.Insert( 0, String.Format( CultureInfo.CurrentCulture, "{0}.", num ) );
				else
					builder.Insert( 0, String.Format( CultureInfo.CurrentCulture, "{0}", num ) );
			}
			return builder.ToString();
		}

		[SuppressMessage( "Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity" )]
		void prepareDocumentHeadings( DocumentInfo info, int startIndentationLevel, double progressAmount, Stack<int> numberStack, Stack<int> baselineNumberStack, bool includeInNumbering )
		{
			double currentProgress = this.Progress;
			List<HeadingBlockInfo> headings = new List<HeadingBlockInfo>();
			int? headingLevel;
			foreach ( var paragraph in mWorkingEditor.Document.Paragraphs )
			{
				headingLevel = getHeadingLevel( paragraph.Style );
				if ( headingLevel != null )
					headings.Add( new HeadingBlockInfo { Paragraph = paragraph, HeadingLevel = headingLevel.Value } );
			}
			TextRange[] ranges = new TextRange[ headings.Count ];
			TextRangeManager manager;
			TextRange[] changedRanges;
			// Numbers are computed only for numbered, non-deleted sections. With changes, each
			// change and each future number insertion is registered with the manager so the change
			// offsets can be read back after the text is inserted.
			if ( mOptions2.InsertStructuredNumbering && includeInNumbering && info.State != DocumentState.Deleted )
			{
				if ( info.Changes != null )
				{
					// Track Changes
					manager = new TextRangeManager();
					changedRanges = new TextRange[ info.Changes.Count ];
					for ( int i = 0; i < info.Changes.Count; i++ )
						changedRanges[ i ] = manager.AddTrackedRange( info.Changes[ i ].StartIndex, info.Changes[ i ].Length, info.Changes[ i ].ChangeType == ChangeType.Insertion ? TextRangeType.Inserted : TextRangeType.Deleted );
				}
				else
				{
					manager = null;
					changedRanges = null;
				}

				// Insert Numbering
				for ( int i = 0; i < ranges.Length; i++ )
				{
					HeadingBlockInfo heading = headings[ i ];
					// The level is the section level plus the heading level minus one; for
					// example, a Heading2 inside a section at indentation 1 is numbered at level
					// 2.
					heading.NumberText = getNextStructuredNumber( startIndentationLevel + heading.HeadingLevel - 1, false, numberStack, baselineNumberStack ) + " ";
					if ( info.Changes != null )
						ranges[ i ] = manager.AddTrackedRange( heading.Paragraph.Range.Start.ToInt(), heading.NumberText.Length, TextRangeType.Removed );
				}

				if ( info.Changes != null )
					manager.FinishSet();
			}
			else
			{
				manager = null;
				changedRanges = null;
			}

			// Insert TOC entries
			for ( int i = 0; i < ranges.Length; i++ )
			{
				HeadingBlockInfo heading = headings[ i ];
				string headingText = getTocEntryNameFromHeaderText( mWorkingEditor.Document.GetText( heading.Paragraph.Range ) );
				// Headings deeper than MaxTocIndentationLevel get neither a TOC entry nor
				// restyling, though they may still be numbered below.
				if ( info != null && startIndentationLevel + heading.HeadingLevel <= mOptions.MaxTocIndentationLevel )
				{
					if ( headingText.Length > 0 )
					{
						TableOfContentsEntry entry = new TableOfContentsEntry();
						if ( !String.IsNullOrEmpty( heading.NumberText ) )
							entry.Name = heading.NumberText + headingText;
						else
							entry.Name = headingText;
						entry.IndentationLevel = startIndentationLevel + heading.HeadingLevel - 1;
						// Start is an offset inside the working editor; it is used only to find
						// the paragraph again once the content sits at StartPosition in the main
						// editor.
						entry.Start = heading.Paragraph.Range.Start.ToInt();

						info.HeadingTocEntries.Add( entry );
					}

					int indentationLevel = startIndentationLevel + heading.HeadingLevel;
					// The heading is restyled one level deeper than the section's own title style;
					// for example, a Heading1 in a section at indentation 1 gets Heading2.
					DocumentStyle pStyle = getHeadingStyle( indentationLevel );
					if ( pStyle != null )
					{
						StyleUtility.EnsureStyle( mWorkingEditor, pStyle );
						DevExpress.XtraRichEdit.API.Native.ParagraphStyle paraStyle;
						DevExpress.XtraRichEdit.API.Native.CharacterStyle charStyle;
						StyleUtility.FindControlStyle( mWorkingEditor, (ParagraphStyle) pStyle, out paraStyle, out charStyle );
						// The character style found with the paragraph style is replaced by the
						// default character style, so the heading text is reset to the paragraph
						// style's look.
						charStyle = mWorkingEditor.Document.CharacterStyles[ StyleUtility.DefaultCharacterStyleName ];
						if ( paraStyle != null && charStyle != null )
							FormatText( mWorkingEditor.Document, heading.Paragraph.Range, ( props ) => { props.Style = charStyle; }, ( props ) => { props.Style = paraStyle; } );
					}
				}

				if ( mOptions2.InsertStructuredNumbering )
				{
					if ( includeInNumbering && !String.IsNullOrEmpty( headingText ) && info.State != DocumentState.Deleted )
					{
						heading.Range = mWorkingEditor.Document.InsertText( heading.Paragraph.Range.Start, heading.NumberText );
						if ( ranges[ i ] != null )
							manager.ExpandRange( ranges[ i ] );
					}
				}

				this.Progress = currentProgress + progressAmount * ( i + 1 ) / ranges.Length;
			}

			if ( mOptions2.InsertStructuredNumbering )
			{
				if ( includeInNumbering && info.Changes != null && info.State != DocumentState.Deleted )
				{
					// Rebuild changed ranges
					for ( int i = 0; i < info.Changes.Count; i++ )
					{
						if ( info.Changes[ i ].ChangeType == ChangeType.Insertion )
						{
							int startPos = changedRanges[ i ].StartIndex;
							int length = changedRanges[ i ].Length;
							for ( int j = 0; j < ranges.Length; j++ )
							{
								if ( startPos == ranges[ j ].StartIndex + ranges[ j ].Length )
								{
									length += startPos - ranges[ j ].StartIndex;
									startPos = ranges[ j ].StartIndex;
									break;
								}
							}
							info.Changes[ i ].Reset( startPos, length );
						}
						else
							info.Changes[ i ].Reset( changedRanges[ i ].StartIndex, info.Changes[ i ].Length );
					}
				}
			}
		}

		/// <summary>
		/// Removes the last form feed and everything after it, but only when nothing except
		/// whitespace follows it. The name trim is set when visible text follows, and that case is
		/// left untouched. The removed whitespace is kept in info when one is given.
		/// </summary>
		static void trimEndingPageBreak( RichEditorPlus editor, DocumentInfo info )
		{
			if ( editor.Document.Range.Length > 1 )
			{
				DocumentRange[] ranges = editor.Document.FindAll( "\f", SearchOptions.None );
				if ( ranges.Length > 0 )
				{
					DocumentRange lastRange = ranges[ ranges.Length - 1 ];
					string lastText = editor.Document.GetText( editor.Document.CreateRange( lastRange.End, editor.Document.Range.End.ToInt() - lastRange.End.ToInt() ) );
					bool trim = false;
					for ( int i = lastText.Length - 1; i >= 0; i-- )
					{
						if ( !Char.IsWhiteSpace( lastText[ i ] ) )
						{
							trim = true;
							break;
						}
					}
					if ( !trim )
					{
						if ( info != null )
							info.EndWhitespace = lastText;
						editor.Document.Delete( editor.Document.CreateRange( lastRange.Start, editor.Document.Range.End.ToInt() - lastRange.Start.ToInt() ) );
					}
				}
			}
		}

		/// <summary>
		/// Pins each list paragraph's current number by moving it to a new list instance that
		/// restarts at that number. Its number then no longer depends on the paragraphs before it
		/// once the content is moved to another document. Paragraphs already overriding their start
		/// with the same number are left alone.
		/// </summary>
		static void lockListNumbers( RichEditorPlus editor )
		{
			foreach ( var paragraph in editor.Document.Paragraphs )
			{
				var nativePar = paragraph as DevExpress.XtraRichEdit.API.Native.Implementation.NativeParagraph;
				if ( nativePar != null && paragraph.ListIndex >= 0 )
				{
					var list = editor.Document.NumberingLists[ paragraph.ListIndex ];
					var nativeList = list.AbstractNumberingList as DevExpress.XtraRichEdit.API.Native.Implementation.NativeAbstractNumberingList;
					if ( nativeList != null )
					{
						ListNumberCalculator calculator = new ListNumberCalculator( editor.Model, nativeList.InnerAbstractNumberingList );
						int number = calculator.GetParagraphListIndex( nativePar.InnerParagraph );

						if ( !list.Levels[ paragraph.ListLevel ].OverrideStart || number != list.Levels[ paragraph.ListLevel ].Start )
						{
							list = editor.Document.NumberingLists.CreateNew( list.AbstractNumberingListIndex );
							list.Levels[ paragraph.ListLevel ].SetOverrideStart( true );
							list.Levels[ paragraph.ListLevel ].NewStart = number;
							paragraph.ListIndex = list.Index;
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds a paragraph break when the last paragraph holds more than its paragraph mark, so
		/// the next section appended starts on its own paragraph.
		/// </summary>
		void ensureEndingNewLineInWorkingEditor()
		{
			if ( mWorkingEditor.Document.Paragraphs.Count > 0 )
			{
				var paragraph = mWorkingEditor.Document.Paragraphs[ mWorkingEditor.Document.Paragraphs.Count - 1 ];
				if ( paragraph.Range.Length > 1 )
					mWorkingEditor.Document.AppendText( NewLine );
			}
		}

		/// <summary>
		/// Matches sections across specifications by IdPair with a linear scan; returns null when
		/// the section is absent.
		/// </summary>
		static ISpecificationDocument findDocumentInSpec( ISpecificationDocument document, ISpecification spec )
		{
			IdPair id = document.IdPair;
			foreach ( var specDoc in spec.Documents )
			{
				if ( specDoc.IdPair == id )
					return specDoc;
			}
			return null;
		}

		#endregion // Document Preparation

		#region Document Rendering

		/// <summary>
		/// Appends all prepared sections in order, deciding page breaks and the section with
		/// headers and footers, and adds requirement lists and related-section blocks after each
		/// section or after each combined group. Related-section links are filled in at the end.
		/// For example, 10 sections over 58 progress give 5.8 each, with 0.058 each for the two
		/// list kinds when enabled.
		/// </summary>
		[SuppressMessage( "Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity" )]
		void appendDocuments( double progressAmount )
		{
			double currentProgress = this.Progress;
			double progressIncrement = progressAmount / mDocuments.Count;

			double definedRequirementsPercentage;
			if ( mOptions2.IncludeDefinedRequirementLists )
				definedRequirementsPercentage = progressIncrement * 0.01;
			else
				definedRequirementsPercentage = 0;
			double relatedSectionsPercentage;
			if ( mOptions2.IncludeRelatedSectionLinks )
				relatedSectionsPercentage = progressIncrement * 0.01;
			else
				relatedSectionsPercentage = 0;
			double otherPercentage = progressIncrement - definedRequirementsPercentage - relatedSectionsPercentage;

			mChanges = new List<MarkupDocumentChangeInfo>();

			ISpecificationDocument previousDocument = null;
			int subsectionStart = -1;
			List<ISpecificationDocument> gatheredDocuments = new List<ISpecificationDocument>();
			for ( int i = 0; i < mDocuments.Count; i++ )
			{
				DocumentInfo document = mDocuments[ i ];

				// A group started by a CombineChildItemRelations section gathers the following
				// deeper sections. The first later section at the same or a shallower level closes
				// the group, and its combined lists are appended before that section.
				if ( document.State != DocumentState.Deleted && subsectionStart != -1 )
				{
					if ( document.SpecificationDocument.IndentationLevel <= mDocuments[ subsectionStart ].SpecificationDocument.IndentationLevel )
					{
						subsectionStart = -1;
						this.appendGatheredRelationships( gatheredDocuments );
						gatheredDocuments.Clear();
					}
					else
						gatheredDocuments.Add( document.SpecificationDocument );
				}

				// A page break needs a previous section and either the section's own request or a
				// top-level section when section page breaks are enabled; deleted top-level
				// sections count only when deleted text is shown.
				bool usePageBreak = previousDocument != null
					&& ( document.SpecificationDocument.StartOnNewPage
						|| ( mOptions2.IncludeSectionPageBreaks && document.SpecificationDocument.IndentationLevel == 0 && ( document.State != DocumentState.Deleted || mComparisonOptions.IncludeDeletedText ) ) );
				// Without a title page, section 0 of the editor carries headers and footers. In
				// title-page mode the second section starts a new document section instead, which
				// replaces its page break.
				if ( i == 0 && !mOptions2.TreatFirstSectionAsTitlePage )
					mFirstSection = Editor.Document.Sections[ 0 ];
				else if ( i == 1 && mOptions2.TreatFirstSectionAsTitlePage )
				{
					Editor.Document.AppendSection();
					mFirstSection = Editor.Document.Sections[ 1 ];
					DocumentUtility.ApplyPageSetupToSection( Editor, mFirstSection, PageSetup );
					usePageBreak = false;
				}

				// The title page is appended without a heading title, bookmark or TOC entry.
				this.appendDocument( document, previousDocument == null, usePageBreak, otherPercentage, !documentIsTitlePage( document.SpecificationDocument ) );
				if ( this.IsCanceled )
					return;

				if ( document.State != DocumentState.Deleted )
				{
					if ( i > 0 || !mOptions2.TreatFirstSectionAsTitlePage )
					{
						if ( subsectionStart == -1 )
						{
							// Grouping happens only without a baseline, so the combined path never
							// meets a null baseline document in appendDefinedRequirements.
							if ( mBaselineSpec == null && document.SpecificationDocument.CombineChildItemRelations )
							{
								subsectionStart = i;
								gatheredDocuments.Add( document.SpecificationDocument );
							}
							else
							{

								if ( mOptions2.IncludeDefinedRequirementLists )
								{
									this.appendDefinedRequirements( document.SpecificationDocument, document.SpecificationDocument.RelatedRequirements );
									this.Progress += definedRequirementsPercentage;
								}

								if ( mOptions2.IncludeRelatedSectionLinks )
								{
									this.prepareRelatedSections( document.SpecificationDocument.RelatedDocuments );
									this.Progress += relatedSectionsPercentage;
								}
							}
						}
					}
				}

				if ( document.EndWhitespace != null )
					this.AppendText( document.EndWhitespace );

				// The title page is never recorded as previous, so the section after it is treated
				// as first and gets no break or blank line before it.
				if ( i > 0 || !mOptions2.TreatFirstSectionAsTitlePage )
					previousDocument = document.SpecificationDocument;

				if ( this.IsCanceled )
					return;

				this.Progress = currentProgress + ( progressIncrement * ( i + 1 ) );
			}

			// A group still open after the last section is flushed here; then every reserved
			// related-section block is filled, now that all bookmarks exist.
			if ( subsectionStart != -1 )
				this.appendGatheredRelationships( gatheredDocuments );
			this.appendRelatedSections();
		}

		[SuppressMessage( "Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling" )]
		[SuppressMessage( "Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity" )]
		void appendDocument( DocumentInfo document, bool isFirstDocument, bool usePageBreak, double progressAmount, bool includeTitle )
		{
			double originalProgress = this.Progress;

			if ( !isFirstDocument )
			{
				if ( usePageBreak )
					this.AppendText( "\f" );
				else
					this.AppendLine();
			}

			if ( includeTitle )
			{
				// The title uses the heading style one deeper than the indentation level, so a
				// top-level section gets Heading1, with no space before it.
				DocumentRange headingRange = this.AppendFormattedLine( document.Title, null, props =>
					{
						props.Reset();
						props.Style = getHeadingEditorStyle( Editor, document.SpecificationDocument.IndentationLevel + 1 );
						props.SpacingBefore = 0;
					} );

				Bookmark bookmark = Editor.Document.CreateBookmark( headingRange, getNextBookmarkName() );
				document.Bookmark = bookmark;

				if ( document.TocEntry != null && !document.HasToc )
				{
					document.TocEntry.Bookmark = bookmark;
					mTableOfContents.Add( document.TocEntry );
				}

				if ( document.State != DocumentState.Normal )
					markupTitle( document.State, headingRange );

				// A fresh paragraph reset to Normal follows the title, so the appended content
				// does not continue in the heading style.
				this.AppendLine();
				Paragraph docParagraph = Editor.Document.Paragraphs[ Editor.Document.Paragraphs.Count - 1 ];
				docParagraph.Reset();
				docParagraph.Style = this.GetStandardParagraphStyle( StandardStyleId.Normal );
			}

			this.Progress += progressAmount * 0.01;
			if ( this.IsCanceled )
				return;

			if ( document.State == DocumentState.Deleted && !mComparisonOptions.IncludeDeletedText )
				return;

			byte[] documentContent = document.Content;
			// The offset where the content begins; createTableOfContents adds each TOC offset to
			// it.
			document.StartPosition = Editor.Document.Range.End.ToInt();
			DocumentRange storedRange;
			using ( MemoryStream stream = new MemoryStream( documentContent ) )
			{
				storedRange = Editor.Document.AppendDocumentContent( stream, DevExpress.XtraRichEdit.DocumentFormat.OpenXml );
			}

			if ( this.IsCanceled )
				return;

			this.Progress += progressAmount * 0.97;

			if ( document.State != DocumentState.Deleted )
			{
				if ( includeTitle && !document.HasToc )
				{
					this.processDocumentHeadings( document, storedRange.Start, progressAmount * 0.02 );
					this.Progress = originalProgress + progressAmount;
				}
			}

			if ( this.IsCanceled )
				return;

			// Changed sections get per-range markup. Deleted sections are recolored whole and
			// every paragraph is flagged as a deletion. Added sections only get their paragraphs
			// flagged as insertions.
			if ( document.State == DocumentState.Changed )
				mChanges.AddRange( MarkupHelper.MarkupChangedDocument( this.Editor.Document, storedRange.Start, document.Changes, document.ChangedImages, mComparisonOptions.IncludeDeletedText, null, markTextAsChanged ) );
			else if ( document.State == DocumentState.Deleted )
			{
				MarkupHelper.MarkupDeletedText( this.Editor.Document, storedRange );
				this.markTextAsChanged( this.Editor.Document, storedRange, ChangeType.Deletion );
			}
			else if ( document.State == DocumentState.Added )
				this.markTextAsChanged( this.Editor.Document, storedRange, ChangeType.Insertion );
		}

		/// <summary>
		/// Builds one requirement list and one related-section block for a whole group. Duplicate
		/// requirements and related sections are removed through hash sets, requirements are sorted
		/// by Id, links to sections inside the group are dropped, and the rest are sorted by IdPair
		/// value.
		/// </summary>
		void appendGatheredRelationships( IList<ISpecificationDocument> gatheredDocuments )
		{
			// Defined Requirements
			if ( mOptions2.IncludeDefinedRequirementLists )
			{
				HashSet<ISpecificationRequirement> requirementSet = new HashSet<ISpecificationRequirement>();
				foreach ( ISpecificationDocument doc in gatheredDocuments )
				{
					foreach ( ISpecificationRequirement req in doc.RelatedRequirements )
						requirementSet.Add( req );
				}

				List<ISpecificationRequirement> requirements = new List<ISpecificationRequirement>( requirementSet );
				requirements.Sort( ( ISpecificationRequirement x, ISpecificationRequirement y ) => x.Id.CompareTo( y.Id ) );

				this.appendDefinedRequirements( null, requirements );
			}

			// Related Sections
			if ( mOptions2.IncludeRelatedSectionLinks )
			{
				HashSet<ISpecificationDocument> relatedSections = new HashSet<ISpecificationDocument>();
				foreach ( ISpecificationDocument doc in gatheredDocuments )
				{
					foreach ( ISpecificationDocument related in doc.RelatedDocuments )
					{
						if ( !gatheredDocuments.Contains( related ) )
							relatedSections.Add( related );
					}
				}

				List<ISpecificationDocument> relatedDocs = new List<ISpecificationDocument>( relatedSections );
				relatedDocs.Sort( ( ISpecificationDocument x, ISpecificationDocument y ) => x.IdPair.Value.CompareTo( y.IdPair.Value ) );

				prepareRelatedSections( relatedDocs );
			}
		}

		[SuppressMessage( "Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "TXTextControl.Selection.set_Text(System.String)" )]
		void markupTitle( DocumentState state, DocumentRange range )
		{
			if ( state == DocumentState.Added )
			{
				MarkupHelper.InsertAddedAnnotation( this.Editor, mOptions2, range.End );
				mChanges.Add( new MarkupDocumentChangeInfo( range.Start, range.Length ) );
			}
			else if ( state == DocumentState.Changed )
				MarkupHelper.InsertChangedAnnotation( this.Editor, mOptions2, range.End );
			else if ( state == DocumentState.Deleted )
			{
				formatDeletedTitle( Editor.Document, range );
				mChanges.Add( new MarkupDocumentChangeInfo( range.Start, range.Length ) );

				String annotation = mOptions2.DeletedSectionAnnotation;
				if ( !String.IsNullOrEmpty( annotation ) )
				{
					if ( !Char.IsWhiteSpace( annotation[ 0 ] ) )
						annotation = " " + annotation;

					DevExpress.XtraRichEdit.API.Native.CharacterStyle style = Editor.Document.CharacterStyles[ DeletedAnnotationStyleName ];
					InsertFormattedText( range.End, annotation, props =>
						{
							props.Style = style;
						} );
				}
			}
		}

		/// <summary>
		/// Appends one line per requirement, with its id part bold, under a small heading that is
		/// added before the first line. With a baseline and changed requirements enabled,
		/// baseline-only requirements are appended as well, and added and deleted lines are marked.
		/// Without requirements and without a baseline nothing is written.
		/// </summary>
		void appendDefinedRequirements( ISpecificationDocument document, IList<ISpecificationRequirement> requirements )
		{
			if ( requirements.Count == 0 && mBaselineSpec == null )
				return;

			bool headingAppended = false;

			DocumentRange[] ranges = new DocumentRange[ requirements.Count ];
			for ( int i = 0; i < requirements.Count; i++ )
			{
				if ( !headingAppended )
				{
					this.insertSmallHeading( Editor.Document.Range.End, mOptions2.DefinedRequirementsHeader, this.GetStandardParagraphStyle( StandardStyleId.Normal ) );
					headingAppended = true;
				}

				int idLength;
				ranges[ i ] = this.AppendText( getRequirementText( requirements[ i ], out idLength ) );
				CharacterProperties props = Editor.Document.BeginUpdateCharacters( Editor.Document.CreateRange( ranges[ i ].Start, idLength ) );
				props.Bold = true;
				Editor.Document.EndUpdateCharacters( props );
			}

			if ( mBaselineSpec != null && mComparisonOptions.IncludeChangedRequirements )
			{
				// Find item in baseline
				ISpecificationDocument baselineDocument = findDocumentInSpec( document, mBaselineSpec );
				if ( baselineDocument != null )
				{
					var baseRequirements = new Dictionary<long, ISpecificationRequirement>( baselineDocument.RelatedRequirements.Count );
					foreach ( var baseRequirement in baselineDocument.RelatedRequirements )
						baseRequirements.Add( baseRequirement.Id, baseRequirement );

					// isntRemoved[i] is true when requirement i is not in the baseline. For
					// example, current ids 5 and 7 against baseline ids 5 and 9 give false and
					// true; 9 is left in baseRequirements, appended at index 2, and marked
					// Deleted.
					bool[] isntRemoved = new bool[ requirements.Count ];
					for ( int i = 0; i < requirements.Count; i++ )
					{
						if ( !baseRequirements.Remove( requirements[ i ].Id ) )
							isntRemoved[ i ] = true;
					}

					Array.Resize( ref ranges, ranges.Length + baseRequirements.Count );
					int idLength;
					int j = isntRemoved.Length;
					foreach ( var deletedRequirement in baseRequirements.Values )
					{
						if ( !headingAppended )
						{
							this.insertSmallHeading( Editor.Document.Range.End, mOptions2.DefinedRequirementsHeader, this.GetStandardParagraphStyle( StandardStyleId.Normal ) );
							headingAppended = true;
						}

						ranges[ j ] = this.AppendText( getRequirementText( deletedRequirement, out idLength ) );
						CharacterProperties props = Editor.Document.BeginUpdateCharacters( Editor.Document.CreateRange( ranges[ j ].Start, idLength ) );
						props.Bold = true;
						Editor.Document.EndUpdateCharacters( props );

						j++;
					}

					for ( int i = 0; i < ranges.Length; i++ )
					{
						if ( i < isntRemoved.Length )
						{
							if ( isntRemoved[ i ] )
								this.markupRequirement( DocumentState.Added, ranges[ i ] );
						}
						else
							this.markupRequirement( DocumentState.Deleted, ranges[ i ] );
					}
				}
			}
		}

		/// <summary>
		/// idLength is the length of the formatted id, which the callers bold from the start of the
		/// appended text.
		/// </summary>
		static String getRequirementText( ISpecificationRequirement requirement, out int idLength )
		{
			String id = String.Format( CultureInfo.CurrentCulture, Resources.Spec_RequirementIdFormat, requirement.Id );
			idLength = id.Length;
			return String.Format( CultureInfo.CurrentCulture, Resources.Spec_RequirementFormat, id, requirement.Name );
		}

		[SuppressMessage( "Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "TXTextControl.Selection.set_Text(System.String)" )]
		void markupRequirement( DocumentState state, DocumentRange requirementRange )
		{
			if ( state == DocumentState.Added )
			{
				MarkupHelper.InsertAddedAnnotation( this.Editor, mOptions2, requirementRange.End );
				markTextAsChanged( this.Editor.Document, requirementRange, ChangeType.Insertion );
			}
			else if ( state == DocumentState.Deleted )
			{
				string styleName = DeletedAnnotationStyleName;
				String annotation = mOptions2.DeletedRequirementAnnotation;
				MarkupHelper.MarkupDeletedText( this.Editor.Document, requirementRange );
				markTextAsChanged( this.Editor.Document, requirementRange, ChangeType.Deletion );
				if ( !String.IsNullOrEmpty( annotation ) )
				{
					if ( !Char.IsWhiteSpace( annotation[ 0 ] ) )
						annotation = " " + annotation;

					InsertFormattedText( requirementRange.End, annotation, props =>
						{
							props.Style = this.Editor.Document.CharacterStyles[ styleName ];
						} );
				}
			}
		}

		/// <summary>
		/// Reserves a spot for a related-section block; the text is written later by
		/// appendRelatedSections. A related section that is not among the rendered sections gets a
		/// null DocumentInfo and is written without a link. A list with only title pages, or an
		/// empty list, reserves nothing.
		/// </summary>
		void prepareRelatedSections( IList<ISpecificationDocument> relatedSpecificationDocuments )
		{
			DocumentInfo[] relatedDocuments = new DocumentInfo[ relatedSpecificationDocuments.Count ];
			String[] titles = new String[ relatedSpecificationDocuments.Count ];
			for ( int i = 0; i < relatedDocuments.Length; i++ )
			{
				relatedDocuments[ i ] = mDocuments.FirstOrDefault( ( DocumentInfo foundDocument ) => foundDocument.SpecificationDocument == relatedSpecificationDocuments[ i ] );
				titles[ i ] = relatedSpecificationDocuments[ i ].Title;
			}

			bool anyNonTitlePage = false;
			for ( int i = 0; i < relatedDocuments.Length; i++ )
			{
				if ( relatedDocuments[ i ] == null || !documentIsTitlePage( relatedDocuments[ i ].SpecificationDocument ) )
				{
					anyNonTitlePage = true;
					break;
				}
			}

			if ( anyNonTitlePage )
			{
				// The stored position is one before the start of the appended line, so later
				// insertions land at the end of the preceding paragraph.
				DocumentPosition position = this.AppendLine().Start;

				mPreparedRelatedSections.Add( new PreparedRelatedSectionsInfo { Position = Editor.Document.CreatePosition( position.ToInt() - 1 ), RelatedDocuments = relatedDocuments, Titles = titles } );
			}
		}

		/// <summary>
		/// Writes each reserved block: a small heading once, then one line per related section
		/// built from the parsed format. The text is the section name, the page reference as a
		/// PAGEREF field, and the format text around them. Linked lines become hyperlinks to the
		/// section's bookmark and take the Hyperlink character style.
		/// </summary>
		void appendRelatedSections()
		{
			if ( mPreparedRelatedSections.Count == 0 )
				return;
			DevExpress.XtraRichEdit.API.Native.ParagraphStyle normalStyle = this.GetStandardParagraphStyle( StandardStyleId.Normal );
			DevExpress.XtraRichEdit.API.Native.CharacterStyle linkStyle = StyleUtility.FindControlStyle( this.Editor, (CharacterStyle) this.Project.GetStandardStyle( StandardStyleId.Hyperlink ) );
			using ( EnableHyperlinks() )
			{
				foreach ( var info in mPreparedRelatedSections )
				{
					DocumentPosition position = info.Position;
					bool sectionInserted = false;
					for ( int i = 0; i < info.RelatedDocuments.Count; i++ )
					{
						if ( info.RelatedDocuments[ i ] == null || !documentIsTitlePage( info.RelatedDocuments[ i ].SpecificationDocument ) )
						{
							if ( !sectionInserted )
							{
								position = this.insertSmallHeading( position, mOptions2.RelatedSectionsHeader, this.GetStandardParagraphStyle( StandardStyleId.Normal ) ).End;
								position = Editor.Document.CreatePosition( position.ToInt() + 1 );
								sectionInserted = true;
							}

							if ( i > 0 )
								position = Editor.Document.CreatePosition( this.InsertLine( position ).End.ToInt() + 1 );

							String format;
							int linkedIndex, pageIndex;
							if ( info.RelatedDocuments[ i ] != null )
							{
								format = this.mRelatedSectionLinkedFormat;
								linkedIndex = this.mRelatedSectionLinkedIndex;
								pageIndex = this.mRelatedSectionPageIndex;
							}
							else
							{
								format = this.mRelatedSectionUnlinkedFormat;
								linkedIndex = this.mRelatedSectionUnlinkedIndex;
								pageIndex = -1;
							}
							// start is the offset of the first specifier, or the whole format
							// length when there is none, so the text before it can be inserted
							// first.
							int startingPosition = position.ToInt();

							int start;
							if ( pageIndex >= 0 )
							{
								if ( linkedIndex >= 0 )
									start = Math.Min( linkedIndex, pageIndex );
								else
									start = pageIndex;
							}
							else if ( linkedIndex >= 0 )
								start = linkedIndex;
							else
								start = format.Length;

							DocumentRange firstRange;
							if ( start > 0 )
								firstRange = this.InsertText( position, format.Substring( 0, start ) );
							else
								firstRange = null;
							if ( firstRange != null )
								position = firstRange.End;

							String sectionName = getTocEntryNameFromHeaderText( info.Titles[ i ] );
							String bookmarkName = ( info.RelatedDocuments[ i ] != null ) ? info.RelatedDocuments[ i ].Bookmark.Name : null;

							Func<DocumentPosition, DocumentRange> insertSectionName = ( DocumentPosition currentPosition ) =>
							{
								return this.InsertText( currentPosition, sectionName );
							};
							Func<DocumentPosition, DocumentRange> insertPageReference = ( DocumentPosition currentPosition ) =>
							{
								Field field = Editor.Document.Fields.Add( currentPosition, String.Format( CultureInfo.InvariantCulture, "PAGEREF \"{0}\"", bookmarkName ) );
								field.ShowCodes = true;
								return field.Range;
							};

							// Grows a running range from the first inserted piece to the end of
							// the newest one. If nothing was inserted before, the range starts at
							// originalStart, as long as the new piece is not empty. The final
							// range is what gets linked and styled.
							Func<DocumentRange, DocumentRange, int, DocumentRange> updateRange = ( originalRange, addRange, originalStart ) =>
							{
								if ( addRange != null )
								{
									if ( originalRange != null )
										originalRange = Editor.Document.CreateRange( originalRange.Start, addRange.End.ToInt() - originalRange.Start.ToInt() );
									else if ( addRange.Length > 0 )
										originalRange = Editor.Document.CreateRange( originalStart, addRange.End.ToInt() - originalStart );
									else
										originalRange = null;
								}
								return originalRange;
							};

							DocumentRange insertedFormatting = firstRange;
							DocumentRange nextRange;
							int endIndex;
							// For example, if the format were "See " + section specifier + ", page
							// " + page specifier + ".", parsing gives "See , page #." with
							// sectionIndex 4 and pageIndex 11. The line is then built from "See ",
							// the section name, ", page ", the PAGEREF field, and "."; endIndex++
							// steps over the "#" at 11, so the "#" is never inserted.
							if ( linkedIndex >= 0 )
							{
								if ( pageIndex >= 0 )
								{
									if ( linkedIndex < pageIndex )
									{
										nextRange = insertSectionName( position );
										insertedFormatting = updateRange( insertedFormatting, nextRange, startingPosition );
										if ( insertedFormatting != null )
											position = insertedFormatting.End;

										endIndex = Math.Max( linkedIndex, pageIndex );
										if ( endIndex - start > 0 )
											nextRange = this.InsertText( position, format.Substring( start, endIndex - start ) );
										else
											nextRange = null;
										insertedFormatting = updateRange( insertedFormatting, nextRange, startingPosition );
										if ( insertedFormatting != null )
											position = insertedFormatting.End;

										nextRange = insertPageReference( position );
										endIndex++;
									}
									else
									{
										// The page reference comes first here, so start++ steps
										// over the "#" at pageIndex before the text between the
										// two parts is copied.
										nextRange = insertPageReference( position );
										start++;
										insertedFormatting = updateRange( insertedFormatting, nextRange, startingPosition );
										if ( insertedFormatting != null )
											position = insertedFormatting.End;

										endIndex = Math.Max( linkedIndex, pageIndex );
										if ( endIndex - start > 0 )
											nextRange = this.InsertText( position, format.Substring( start, endIndex - start ) );
										else
											nextRange = null;
										insertedFormatting = updateRange( insertedFormatting, nextRange, startingPosition );
										if ( insertedFormatting != null )
											position = insertedFormatting.End;

										nextRange = insertSectionName( position );
									}
									insertedFormatting = updateRange( insertedFormatting, nextRange, startingPosition );
									if ( insertedFormatting != null )
										position = insertedFormatting.End;

									if ( format.Length - endIndex > 0 )
										nextRange = this.InsertText( position, format.Substring( endIndex, format.Length - endIndex ) );
									else
										nextRange = null;
									insertedFormatting = updateRange( insertedFormatting, nextRange, startingPosition );
									if ( insertedFormatting != null )
										position = insertedFormatting.End;
								}
								else
								{
									nextRange = insertSectionName( position );
									insertedFormatting = updateRange( insertedFormatting, nextRange, startingPosition );
									if ( insertedFormatting != null )
										position = insertedFormatting.End;

									if ( format.Length - start > 0 )
										nextRange = this.InsertText( position, format.Substring( start, format.Length - start ) );
									else
										nextRange = null;
									insertedFormatting = updateRange( insertedFormatting, nextRange, startingPosition );
									if ( insertedFormatting != null )
										position = insertedFormatting.End;
								}
							}
							else if ( pageIndex >= 0 )
							{
								nextRange = insertPageReference( position );
								start++;
								insertedFormatting = updateRange( insertedFormatting, nextRange, startingPosition );
								if ( insertedFormatting != null )
									position = insertedFormatting.End;

								if ( format.Length - start > 0 )
									nextRange = this.InsertText( position, format.Substring( start, format.Length - start ) );
								else
									nextRange = null;
								insertedFormatting = updateRange( insertedFormatting, nextRange, startingPosition );
								if ( insertedFormatting != null )
									position = insertedFormatting.End;
							}

							// The formatting is applied twice: once to the plain range and once to
							// the hyperlink's own range after CreateHyperlink, so the whole link
							// carries the Hyperlink style on Normal paragraphs.
							if ( info.RelatedDocuments[ i ] != null )
							{
								this.FormatText( insertedFormatting, props =>
								{
									props.Reset();
									props.Style = linkStyle;
								},
								props =>
									{
										props.Reset();
										props.Style = normalStyle;
									} );

								Hyperlink link = this.Editor.Document.CreateHyperlink( insertedFormatting );
								link.Anchor = info.RelatedDocuments[ i ].Bookmark.Name;

								insertedFormatting = link.Range;
								this.FormatText( insertedFormatting, props =>
								{
									props.Reset();
									props.Style = linkStyle;
								},
								props =>
								{
									props.Reset();
									props.Style = normalStyle;
								} );
							}
							else
							{
								this.FormatText( insertedFormatting, props =>
								{
									props.Reset();
								},
								props =>
								{
									props.Reset();
									props.Style = normalStyle;
								} );
							}
						}
					}
				}
			}
		}

		// Returns sectionIndex and pageIndex as positions in the unannotated format string
		// Returns a newline-formatted format string stripped of the replacement specifiers
		static string findSectionAndPageIndexes( string format, out int sectionIndex, out int pageIndex )
		{
			// Whitespace inside the braces is ignored and matching is case-insensitive. Only the
			// first occurrence of each specifier records an index, but every occurrence is
			// removed. Braces that match neither specifier stay in the text.
			StringBuilder builder = new StringBuilder( format.Replace( NewLine, "\n" ) );
			pageIndex = sectionIndex = -1;
			int start = -1;
			int newStart;
			bool foundPage = false, foundSection = false;
			while ( ( newStart = findInStringBuilder( builder, '{', start + 1 ) ) != -1 )
			{
				if ( newStart < builder.Length - 1 )
				{
					int end = findInStringBuilder( builder, '}', newStart );
					if ( end > newStart )
					{
						int length = end - newStart + 1;
						String specifier = builder.ToString( newStart + 1, length - 2 );
						if ( specifier.IndexOf( '{' ) == -1 )
						{
							specifier = specifier.Replace( " ", "" ).Replace( "\t", "" ).Replace( "\r", "" ).Replace( "\n", "" );
							if ( String.Compare( specifier, Resources.Replacement_RelatedSection_Section, StringComparison.OrdinalIgnoreCase ) == 0 )
							{
								builder.Remove( newStart, length );
								if ( !foundSection )
								{
									sectionIndex = newStart;
									foundSection = true;
								}
							}
							else if ( String.Compare( specifier, Resources.Replacement_RelatedSection_Page, StringComparison.OrdinalIgnoreCase ) == 0 )
							{
								builder.Remove( newStart, length );
								if ( !foundPage )
								{
									builder.Insert( newStart, "#" ); // To keep PAGEREF from calculating to the whole paragraph
									pageIndex = newStart;
									foundPage = true;
								}
							}
						}
					}
				}

				start = newStart;
			}
			return builder.ToString();
		}

		/// <summary>
		/// Linear search from startIndex; returns -1 when the character is not found or startIndex
		/// is past the end.
		/// </summary>
		static int findInStringBuilder( StringBuilder builder, Char c, int startIndex )
		{
			for ( int i = startIndex; i < builder.Length; i++ )
			{
				if ( builder[ i ] == c )
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Turns the heading entries collected in the working editor into main-editor bookmarks and
		/// adds them to the table of contents in order. Each bookmark spans the heading paragraph
		/// without its paragraph mark.
		/// </summary>
		void processDocumentHeadings( DocumentInfo document, DocumentPosition documentStart, double progressAmount )
		{
			double currentProgress = this.Progress;
			for ( int i = 0; i < document.HeadingTocEntries.Count; i++ )
			{
				TableOfContentsEntry entry = document.HeadingTocEntries[ i ];

				Paragraph headingPar = Editor.Document.GetParagraph( Editor.Document.CreatePosition( documentStart.ToInt() + entry.Start ) );

				entry.Bookmark = Editor.Document.CreateBookmark( Editor.Document.CreateRange( headingPar.Range.Start, headingPar.Range.Length - 1 ), getNextBookmarkName() );
				mTableOfContents.Add( entry );

				this.Progress = currentProgress + progressAmount * ( (double) i / document.HeadingTocEntries.Count );
			}
		}

		/// <summary>
		/// Keeps the first line of visible text, turns tabs into spaces and trims both ends; empty
		/// or all-whitespace text gives the untitled resource. For example, "  \tIntro\tText
		/// \r\nMore" becomes "Intro Text".
		/// </summary>
		static String getTocEntryNameFromHeaderText( String rawText )
		{
			StringBuilder builder = new StringBuilder( rawText.Length );
			bool hasName = false;
			int trimPosition = 0;
			for ( int i = 0; i < rawText.Length; i++ )
			{
				if ( !Char.IsWhiteSpace( rawText[ i ] ) )
				{
					hasName = true;
					builder.Append( rawText[ i ] );
					trimPosition = builder.Length;
				}
				else if ( hasName )
				{
					if ( rawText[ i ] == '\r' || rawText[ i ] == '\n' )
						break;
					else if ( rawText[ i ] == '\t' )
						builder.Append( ' ' );
					else
						builder.Append( rawText[ i ] );
				}
			}
			if ( hasName )
			{
				if ( trimPosition < builder.Length )
					builder.Remove( trimPosition, builder.Length - trimPosition );
				return builder.ToString();
			}
			return Resources.Spec_UntitledDocumentTitle;
		}

		/// <summary>
		/// Returns 1 to 5 when the paragraph style is one of the project's five heading styles, and
		/// null otherwise, including for a null style.
		/// </summary>
		int? getHeadingLevel( DevExpress.XtraRichEdit.API.Native.ParagraphStyle style )
		{
			if ( style != null )
			{
				ensureHeadingStyleNames();
				for ( int i = 0; i < mHeadingEditorStyleNames.Length; i++ )
				{
					if ( style.Name == mHeadingEditorStyleNames[ i ] )
						return ( i + 1 );
				}
			}
			return null;
		}

		/// <summary>
		/// Levels above 5 are clamped to Heading5. Level 0 or below, or a heading style missing
		/// from the editor, falls back to the project's Normal style.
		/// </summary>
		DevExpress.XtraRichEdit.API.Native.ParagraphStyle getHeadingEditorStyle( RichEditorPlus editor, int headingLevel )
		{
			ensureHeadingStyleNames();
			DevExpress.XtraRichEdit.API.Native.ParagraphStyle style = null;
			if ( headingLevel >= 1 )
				style = editor.Document.ParagraphStyles[ mHeadingEditorStyleNames[ Math.Min( mHeadingEditorStyleNames.Length, headingLevel ) - 1 ] ];
			if ( style == null )
				style = editor.Document.ParagraphStyles[ StyleUtility.GetInternalStyleName( this.Project.GetStandardStyle( StandardStyleId.Normal ) ) ];
			return style;
		}

		void ensureHeadingStyleNames()
		{
			if ( mHeadingEditorStyleNames == null )
			{
				mHeadingEditorStyleNames = new[]
				{
					StyleUtility.GetInternalStyleName( this.Project.GetStandardStyle( StandardStyleId.Heading1 ) ),
					StyleUtility.GetInternalStyleName( this.Project.GetStandardStyle( StandardStyleId.Heading2 ) ),
					StyleUtility.GetInternalStyleName( this.Project.GetStandardStyle( StandardStyleId.Heading3 ) ),
					StyleUtility.GetInternalStyleName( this.Project.GetStandardStyle( StandardStyleId.Heading4 ) ),
					StyleUtility.GetInternalStyleName( this.Project.GetStandardStyle( StandardStyleId.Heading5 ) ),
				};
			}
		}

		/// <summary>
		/// Same clamping as getHeadingEditorStyle, but level 0 or below returns null, and
		/// prepareDocumentHeadings then leaves that heading's style as it is.
		/// </summary>
		DocumentStyle getHeadingStyle( int headingLevel )
		{
			ensureHeadingStyles();
			if ( headingLevel >= 1 )
				return mHeadingStyles[ Math.Min( mHeadingStyles.Length, headingLevel ) - 1 ];
			return null;
		}

		void ensureHeadingStyles()
		{
			if ( mHeadingStyles == null )
			{
				mHeadingStyles = new[]
				{
					this.Project.GetStandardStyle( StandardStyleId.Heading1 ),
					this.Project.GetStandardStyle( StandardStyleId.Heading2 ),
					this.Project.GetStandardStyle( StandardStyleId.Heading3 ),
					this.Project.GetStandardStyle( StandardStyleId.Heading4 ),
					this.Project.GetStandardStyle( StandardStyleId.Heading5 ),
				};
			}
		}

		/// <summary>
		/// Inserts a blank line, then the heading text in the small heading style, and sets the
		/// paragraph after the heading to followingStyle. Replacements are run over the heading
		/// range, so the header text from the settings may contain replacement specifiers.
		/// </summary>
		DocumentRange insertSmallHeading( DocumentPosition position, String headingText, DevExpress.XtraRichEdit.API.Native.ParagraphStyle followingStyle )
		{
			InsertLine( position );
			position = Editor.Document.CreatePosition( position.ToInt() + 1 );
			DocumentRange documentRange = this.InsertFormattedLine( position, headingText, props =>
			{
				props.Reset();
			}, props =>
			{
				props.Reset();
				props.Style = Editor.Document.ParagraphStyles[ SmallHeadingStyleName ];
			} );
			Paragraph paragraph = Editor.Document.GetParagraph( Editor.Document.CreatePosition( documentRange.End.ToInt() + 1 ) );
			paragraph.Style = followingStyle;
			this.PerformReplacements( Editor.Document, false, documentRange );
			return documentRange;
		}

		/// <summary> Adds the table of contents.
		/// </summary>
		/// <param name="progressAmount"> The progress amount.
		/// </param>
		void createTableOfContents( double progressAmount )
		{
			double currentProgress = this.Progress;

			// Find all TOC tables
			var tocPositions = new List<int>();
			foreach ( DocumentInfo document in mDocuments )
			{
				if ( document.TocReplacements != null )
				{
					foreach ( TocReplacementInfo replacement in document.TocReplacements )
						tocPositions.Add( document.StartPosition + replacement.Start );
				}
			}
			// Positions are handled from last to first, so text inserted at a later position never
			// shifts an earlier one that is still waiting.
			tocPositions.Sort( ( int x, int y ) => -x.CompareTo( y ) );
			if ( tocPositions.Count == 0 || mTableOfContents.Count == 0 )
				return;

			// Generate true TOC
			double tocPercentage = progressAmount / tocPositions.Count;
			double tocProgressIncrement = tocPercentage / mTableOfContents.Count;

			// The right tab stop sits at the printable width of the first section. The page height
			// is used when the page is landscape, and both margins are subtracted; for example, a
			// width of 2550 with margins of 300 each gives 1950.
			float tabPosition;
			if ( Editor.Document.Sections[ 0 ].Page.Landscape )
				tabPosition = Editor.Document.Sections[ 0 ].Page.Height;
			else
				tabPosition = Editor.Document.Sections[ 0 ].Page.Width;
			tabPosition -= Editor.Document.Sections[ 0 ].Margins.Right;
			tabPosition -= Editor.Document.Sections[ 0 ].Margins.Left;

			var deletedAnnotationStyle = Editor.Document.CharacterStyles[ DeletedAnnotationStyleName ];
			var entryStyle = GetStandardParagraphStyle( StandardStyleId.TocEntry );
			var numberStyle = GetStandardCharacterStyle( StandardStyleId.TocNumber );
			var basicStyle = Editor.Document.CharacterStyles[ StyleUtility.DefaultCharacterStyleName ];
			using ( this.EnableHyperlinks() )
			{
				for ( int i = 0; i < tocPositions.Count; i++ )
				{
					int startOfPossibleTocPosition = tocPositions[ i ];
					int tocPosition = startOfPossibleTocPosition;
					// newEntry makes every entry after the first start on a new line. firstDeleted
					// makes the deleted-items heading appear once, before the first deleted entry;
					// those entries come last because deleted sections are appended after all
					// others.
					bool firstDeleted = false, newEntry = false;
					for ( int j = 0; j < mTableOfContents.Count; j++ )
					{
						TableOfContentsEntry entry = mTableOfContents[ j ];
						DocumentPosition position;
						if ( newEntry )
						{
							this.InsertLine( Editor.Document.CreatePosition( tocPosition ) );
							position = Editor.Document.CreatePosition( tocPosition + 1 );
						}
						else
							position = Editor.Document.CreatePosition( tocPosition );

						if ( entry.State == DocumentState.Deleted && !firstDeleted )
						{
							if ( newEntry )
								position = Editor.Document.CreatePosition( this.InsertLine( position ).End.ToInt() + 1 );

							DocumentRange heading = this.InsertText( position, mOptions2.SpecDeletedItemsTocHeading );
							this.PerformReplacements( Editor.Document, false, heading );

							position = Editor.Document.CreatePosition( this.InsertLine( heading.End ).End.ToInt() + 1 );

							DocumentRange insertedFormatting = heading;
							this.FormatText( insertedFormatting, props =>
							{
								props.Reset();
								props.Style = deletedAnnotationStyle;
							},
							props =>
							{
								props.Reset();
								props.Style = entryStyle;
							} );
							firstDeleted = true;
						}

						// Add entry text
						DocumentRange range = this.InsertText( position, entry.Name );
						Action<DocumentRange> textFormatter = getTocAnnotationFormatter( entry );

						// Annotate TOC item
						DocumentRange annotationRange;
						if ( entry.State != DocumentState.Normal )
						{
							annotationRange = this.annotateTocItem( entry, range );
							if ( annotationRange != null )
								range = Editor.Document.CreateRange( range.Start, annotationRange.End.ToInt() - range.Start.ToInt() );
						}
						else
							annotationRange = null;

						// Add page reference TOC link
						DocumentRange rangeToFormatEntry;
						DocumentRange tabRange;
						DocumentRange pageRange;
						// Deleted entries are linked but get no tab or page number. Entries
						// without a bookmark are written as plain text.
						if ( entry.Bookmark != null )
						{
							if ( entry.State != DocumentState.Deleted )
							{
								this.FormatText( range, null, ( props ) =>
								{
									TabInfoCollection tabs = props.BeginUpdateTabs( false );
									tabs.Clear();
									tabs.Add( new TabInfo { Alignment = TabAlignmentType.Right, Leader = TabLeaderType.Dots, Position = tabPosition } );
									props.EndUpdateTabs( tabs );
								} );

								tabRange = this.InsertText( range.End, "\t" );
								DocumentRange spaceRange = this.InsertText( tabRange.End, " " );
								Field pageField = Editor.Document.Fields.Add( spaceRange.End, String.Format( CultureInfo.InvariantCulture, "PAGEREF \"{0}\"", entry.Bookmark.Name ) );
								pageField.ShowCodes = true;
								rangeToFormatEntry = Editor.Document.CreateRange( range.Start, pageField.Range.End.ToInt() - range.Start.ToInt() );
								pageRange = pageField.Range;
							}
							else
							{
								rangeToFormatEntry = range;
								pageRange = null;
								tabRange = null;
							}
							Hyperlink hyperlink = Editor.Document.CreateHyperlink( rangeToFormatEntry );
							hyperlink.Anchor = entry.Bookmark.Name;
						}
						else
						{
							rangeToFormatEntry = range;
							pageRange = null;
							tabRange = null;
						}

						this.FormatText( rangeToFormatEntry, props =>
						{
							props.Reset();
							props.Style = basicStyle;
						}, props =>
						{
							props.Reset();
							props.Style = entryStyle;
							// The indent grows with the entry's level; for example, an indentation
							// amount of 360 twips at level 2 gives a 720-twip indent converted to
							// document units.
							props.LeftIndent = DocumentUtility.TwipsToDocumentUnits( mOptions.TocIndentationAmount * entry.IndentationLevel );
						} );

						if ( annotationRange != null && textFormatter != null )
							textFormatter( annotationRange );
						if ( pageRange != null )
						{
							this.FormatText( pageRange, props =>
							{
								props.Style = numberStyle;
							} );
						}
						// The tab character's own character formatting is reset after the entry
						// styling.
						if ( tabRange != null )
						{
							this.FormatText( Editor.Document.CreateRange( tabRange.Start, 1 ), props =>
							{
								props.Reset();
							} );
						}

						// The next entry is written right after this one's last inserted
						// character.
						tocPosition = rangeToFormatEntry.End.ToInt();
						newEntry = true;

						this.Progress = currentProgress + ( tocPercentage * i ) + ( tocProgressIncrement * ( j + 1 ) );
					}
					this.Progress = currentProgress + ( tocPercentage * ( i + 1 ) );
				}
			}
		}

		[SuppressMessage( "Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "TXTextControl.Selection.set_Text(System.String)" )]
		DocumentRange annotateTocItem( TableOfContentsEntry entry, DocumentRange range )
		{
			String annotation = null;
			if ( entry.State == DocumentState.Added )
				annotation = mOptions2.NewAnnotation;
			else if ( entry.State == DocumentState.Changed )
				annotation = mOptions2.ChangedAnnotation;
			else if ( entry.State == DocumentState.Deleted )
				return range;
			if ( !String.IsNullOrEmpty( annotation ) )
			{
				if ( !Char.IsWhiteSpace( annotation[ 0 ] ) )
					annotation = " " + annotation;
				return InsertText( range.End, annotation );
			}
			else
				return null;
		}

		/// <summary>
		/// Returns the formatter matching the entry's state, or null for Normal entries;
		/// createTableOfContents applies it to the range that annotateTocItem returned.
		/// </summary>
		Action<DocumentRange> getTocAnnotationFormatter( TableOfContentsEntry entry )
		{
			if ( entry.State == DocumentState.Added )
				return ( DocumentRange range ) =>
				{
					MarkupHelper.FormatAddedAnnotation( this.Editor, range );
				};
			else if ( entry.State == DocumentState.Changed )
				return ( DocumentRange range ) =>
				{
					MarkupHelper.FormatChangedAnnotation( this.Editor, range );
				};
			else if ( entry.State == DocumentState.Deleted )
				return ( DocumentRange range ) =>
					{
						this.FormatText( range, props =>
							{
								props.Style = this.Editor.Document.CharacterStyles[ DeletedTocItemStyleName ];
							} );
					};
			else
				return null;
		}

		#endregion // Document Rendering

		#region Change Annotation Methods

		/// <summary>
		/// Names are valid only after AppendDocumentCore has bookmarked the changes; before that
		/// the entries have no name yet.
		/// </summary>
		public override string GetChangeBookmarkName( int index )
		{
			if ( mChanges != null )
				return mChanges[ index ].BookmarkName;
			return base.GetChangeBookmarkName( index );
		}

		/// <summary>
		/// Selects the change in the viewer's editor and scrolls so the top of its first character
		/// is visible.
		/// </summary>
		protected override void SelectChangeCore( DocumentEditor editor, int changeIndex )
		{
			editor.Editor.Select( mChanges[ changeIndex ].Start, mChanges[ changeIndex ].Length );
			Rectangle changeRect = editor.Editor.GetLayoutPhysicalBoundsFromPosition( mChanges[ changeIndex ].Start );
			editor.ScrollTo( changeRect.Y );
		}

		/// <summary>
		/// Scans from the end for the last change in list order whose start is at or before the
		/// position; returns -1 when there is none.
		/// </summary>
		public override int FindChangeIndexBefore( DocumentPosition documentPosition )
		{
			for ( int i = mChanges.Count - 1; i >= 0; i-- )
			{
				if ( mChanges[ i ].Start <= documentPosition )
					return i;
			}
			return -1;
		}

		#endregion // Change Annotation Methods

		#endregion // Document Methods

		#region Utility Methods

		/// <summary>
		/// Produces "Bookmark_1", "Bookmark_2" and so on; XmlConvert formats the number independent
		/// of culture.
		/// </summary>
		private string getNextBookmarkName()
		{
			return "Bookmark_" + XmlConvert.ToString( mNextId++ );
		}

		static void formatDeletedTitle( SubDocument document, DocumentRange range )
		{
			CharacterProperties props = document.BeginUpdateCharacters( range );
			props.ForeColor = MarkupHelper.DeletedTextColor;
			document.EndUpdateCharacters( props );
		}

		/// <summary>
		/// Records the change type for every paragraph that the range touches, keyed by paragraph
		/// start. A paragraph first flagged as an insertion and later as a deletion becomes null,
		/// which FinalizeDocument draws in the changed color.
		/// </summary>
		void markTextAsChanged( SubDocument document, DocumentRange range, ChangeType changeType )
		{
			foreach ( var paragraph in document.GetParagraphs( range ) )
			{
				DocumentPosition pos = paragraph.Range.Start;

				ChangedParagraphInfo info;
				if ( !mParagraphsWithChanges.TryGetValue( pos, out info ) )
				{
					info = new ChangedParagraphInfo { ChangeType = changeType };
					mParagraphsWithChanges.Add( pos, info );
				}
				else
				{
					if ( info.ChangeType.HasValue && info.ChangeType.Value != changeType )
						info.ChangeType = null;
				}
			}
		}

		#endregion // Utility Methods

		#region Helper Classes

		/// <summary>
		/// Everything known about one rendered section: its source, state, prepared content bytes,
		/// numbered title, diff results, TOC entries, and the bookmark and start offset set while
		/// it is appended.
		/// </summary>
		class DocumentInfo
		{
			public ISpecificationDocument SpecificationDocument;
			public Bookmark Bookmark;
			public DocumentState State;
			public byte[] Content;
			public String Title;
			public IList<ChangeInfo> Changes;
			public IList<ImageChangeInfo> ChangedImages;
			public String EndWhitespace;
			public TableOfContentsEntry TocEntry;
			public List<TableOfContentsEntry> HeadingTocEntries;
			public int StartPosition;
			public List<TocReplacementInfo> TocReplacements;

			public DocumentInfo()
			{
				this.HeadingTocEntries = new List<TableOfContentsEntry>();
			}

			/// <summary>
			/// True when replacements found at least one table of contents request in the section;
			/// such sections are neither diffed nor numbered, and their headings get no TOC
			/// entries.
			/// </summary>
			public bool HasToc
			{
				get { return TocReplacements != null && TocReplacements.Count > 0; }
			}
		}

		/// <summary>
		/// One line of the generated table of contents; Start is an offset inside the working
		/// editor, used only for entries that come from headings.
		/// </summary>
		private class TableOfContentsEntry
		{
			public String Name;
			public int IndentationLevel;
			public Bookmark Bookmark;
			public DocumentState State;
			public int Start;
		}

		/// <summary>
		/// A heading paragraph found in the working editor, with its 1-based heading level and the
		/// number text with a trailing space that is inserted before it.
		/// </summary>
		private class HeadingBlockInfo
		{
			public Paragraph Paragraph;
			public int HeadingLevel;
			public String NumberText;
			public DocumentRange Range;
		}

		/// <summary>
		/// A reserved related-section block: its insertion position and parallel lists of resolved
		/// sections (null when the section is not rendered) and raw titles.
		/// </summary>
		private class PreparedRelatedSectionsInfo
		{
			public DocumentPosition Position;
			public IList<DocumentInfo> RelatedDocuments;
			public IList<String> Titles;
		}

		/// <summary>
		/// ChangeType is null when both insertions and deletions touch the paragraph.
		/// </summary>
		class ChangedParagraphInfo
		{
			public int Index;
			public ChangeType? ChangeType;
		}

		enum DocumentState
		{
			Normal,
			Added,
			Changed,
			Deleted,
		}

		#endregion // Helper Classes
	}
}
