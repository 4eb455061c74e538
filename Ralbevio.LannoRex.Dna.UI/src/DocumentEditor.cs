/*
 * Hosts a rich-text editor control in a WPF content pane and moves project documents in and out of
 * it as OpenXml byte arrays. Loading always passes through loadDocument, which stops the mouse
 * modes, stores the outgoing document's position, rebuilds styles and page format from the project
 * unless told to preserve them, restores a saved position, and clears undo and the dirty flag. The
 * read-only, ruler and hide-ruler properties coerce one another: without a project the pane is
 * read-only, and read-only or HideRuler forces the ruler off. Static fields hold state shared by
 * every pane, such as cursors, format-painter formatting, project state, quick-table borders and
 * the spell-check ignore list. The settings overrides copy ruler, view, zoom and ignore-list
 * values to and from application settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using Ralbevio.LannoRex.Dna.UI.Properties;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.Commands;
using DevExpress.XtraRichEdit.Export.Rtf;
using DevExpress.XtraRichEdit.API.Native;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Interaction logic for DocumentEditor.xaml
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	sealed partial class DocumentEditor : ContentPane, IDisposable, IWeakEventListener
	{
		#region Private const fields
		
		private const int DefaultTableBorderWidth = 10;
		private const int WordCheckLetters = 20;

		#endregion
		
		#region Private static fields

		/// <summary>
		/// Created on first use by the HighlightCursor getter and then shared by every editor
		/// instance.
		/// </summary>
		private static Cursor mHighlightCursor;
		private static Cursor mFormatPainterCursor;
		/// <summary>
		/// Shared by all panes; loadDocument only restores a position from it when it matches the
		/// current project.
		/// </summary>
		private static ProjectState mProjectState;
		/// <summary>
		/// The format-painter fields are static, so the captured formatting is shared by every
		/// editor instance rather than kept per pane.
		/// </summary>
		private static CharacterStyleInfo mFormatPaintCharStyle;
		private static ParagraphStyleInfo mFormatPaintParaStyle;
		private static ParagraphStyle mFormatPaintParaProjectStyle;
		private static CharacterStyle mFormatPaintCharProjectStyle;
		private static ListType? mFormatPaintListType;
		private static int? mFormatPaintListLevel;
		private static ListStyleInfo mFormatPaintListStyle;
		/// <summary>
		/// Shared between instances: SaveGlobalSettings stores a checker's ignore list here, and
		/// LoadGlobalSettings hands it to a new checker whose own list is empty.
		/// </summary>
		private static ArrayList mSpellCheckIgnoreAllList;

		#endregion

		#region Fields

		/// <summary>
		/// True only while loadDocument runs; the finally block always clears it, even when loading
		/// throws.
		/// </summary>
		private bool mIsLoadingDocument = false;
		/// <summary>
		/// Holds the flag passed to the latest load, so it remains readable after loadDocument
		/// returns.
		/// </summary>
		private bool mPreservePageFormatAndStyles = false;
		private bool mIsHighlighting = false;
		private bool mIsFormatPainting = false;
		private ZoomMode mZoomMode = ZoomMode.Custom;
		private StyleMonitor mStyleMonitor;
		private Dictionary<RichEditCommandId, RichEditCommand> mEditorCommandTable;
		private int? mLastTableId;
		private Project mLastProject;
		private DocumentSpellChecker mAutomaticSpellChecker;
		private ActiproSoftware.Windows.Controls.Ribbon.Controls.ContextMenu mContextMenu;
		private ActiproSoftware.Windows.Controls.Ribbon.Controls.Menu mContextMenuInnerMenu;
		private ContextMenuItemsSource mContextMenuItems;
		private List<KeyboardCommand> mCustomCommands;
		private int? mLastPageIndex = null;
		private int? mLastPageCount = null;
		private ScrollBar mLastHScrollBar = null;

		private int mIsDialogShowing = 0;
		private bool mIsDisposed = false;

		private TableStyleInfo mCachedTableInfo;
		private float? mCachedZoom;
		/// <summary>
		/// Item count from the last time the context menu opened, used to detect that the list has
		/// shrunk since then.
		/// </summary>
		private int mLastShownContextMenuItemCount;

		#endregion
		
		#region Constructors
		
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		public DocumentEditor()
			: base()
		{
			// Everything below configures the control that InitializeComponent creates, so this
			// call must come first.
			InitializeComponent();

			this.editor.ActiveViewType = RichEditViewType.PrintLayout;

			// The built-in save, open, print and new commands are hidden because documents only
			// come in and go out through LoadDocument and SaveDocument. The built-in popup menu is
			// disabled because the custom context menu assigned below replaces it.
			this.editor.Options.DocumentCapabilities.HeadersFooters = DocumentCapability.Hidden;

			this.editor.Options.Behavior.Save = DocumentCapability.Hidden;
			this.editor.Options.Behavior.SaveAs = DocumentCapability.Hidden;
			this.editor.Options.Behavior.Printing = DocumentCapability.Hidden;
			this.editor.Options.Behavior.Open = DocumentCapability.Hidden;
			this.editor.Options.Behavior.CreateNew = DocumentCapability.Hidden;
			this.editor.Options.Behavior.ShowPopupMenu = DocumentCapability.Disabled;
			mEditorCommandTable = new Dictionary<RichEditCommandId, RichEditCommand>();

			addEventHandlers();

			// Seeds the read-only Zoom property from the current view, because no ZoomChanged
			// event has fired yet; with no active view it keeps its default.
			if (this.editor.ActiveView != null)
				SetValue(ZoomPropertyKey, (double)this.editor.ActiveView.ZoomFactor);
			
			// The outer context menu holds a single inner menu, and the inner menu draws its items
			// from mContextMenuItems.
			mContextMenu = new ActiproSoftware.Windows.Controls.Ribbon.Controls.ContextMenu();
			mContextMenuInnerMenu = new ActiproSoftware.Windows.Controls.Ribbon.Controls.Menu();
			mContextMenuItems = new ContextMenuItemsSource(initializeContextMenuItems(false));
			mContextMenuInnerMenu.ItemsSource = mContextMenuItems;
			mContextMenu.Items.Add(mContextMenuInnerMenu);
			mContextMenu.Opened += new RoutedEventHandler(mContextMenu_Opened);
			this.editor.ContextMenu = mContextMenu;
			
			intializeCustomCommands();
		}
		private void mContextMenu_Opened(object sender, RoutedEventArgs e)
		{
			// When the menu opens with fewer items than last time, the outer menu's items are
			// cleared and a restore is scheduled. For example, showing 12 items and then 8
			// triggers this path, while showing 8 and then 12 does not.
			int menucount = mContextMenuItems.Count;
			if (menucount < mLastShownContextMenuItemCount)
			{
				mContextMenu.ItemsSource = null;
				mContextMenu.Items.Clear();
				System.Threading.ThreadPool.QueueUserWorkItem(waitFillContextMenu);
			}
			mLastShownContextMenuItemCount = menucount;
		}
		private void waitFillContextMenu(object x)
		{
			// Runs on a thread-pool thread, so it cannot touch the menu directly; after roughly
			// 100 ms it hands the restore to the UI dispatcher.
			System.Threading.Thread.Sleep(100);
			Dispatcher.BeginInvoke(new Action(restoreContextMenu));
		}
		private void restoreContextMenu()
		{
			if (!mContextMenu.Items.Contains(mContextMenuInnerMenu))
				mContextMenu.Items.Add(mContextMenuInnerMenu);
		}
		internal void MakeSimpleContextMenu()
		{
			// Replaces the items source outright, so custom items set through SetExtraMenuItems on
			// the previous source are not carried over.
			mContextMenuItems = new ContextMenuItemsSource(initializeContextMenuItems(true));
			mContextMenuInnerMenu.ItemsSource = mContextMenuItems;
		}
		private void initSpellChecking()
		{
			// The same checker object is kept in a field so that Dispose can later remove it from
			// SpellCheckHelper.
			mAutomaticSpellChecker = SpellCheckHelper.CreateDocumentChecker(this);
			editor.SpellChecker = mAutomaticSpellChecker;
		}
		#endregion

		#region Methods

		public void Dispose()
		{
			Dispose(true);
		}

		private void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Nulled after disposal so a repeated Dispose skips the style monitor.
				if (mStyleMonitor != null)
				{
					mStyleMonitor.Dispose();
					mStyleMonitor = null;
				}
				this.editor.Dispose();
				this.removeEventHandlers();
				SpellCheckHelper.RemoveRealtimeChecker(mAutomaticSpellChecker);
				this.CommandBindings.Clear();
				// From here on IsDisposed reports true, and loadDocument silently does nothing.
				mIsDisposed = true;
				
				this.ClearValue(AvailableControlWidthProperty);
				this.ClearValue(AvailableControlHeightProperty);
			}
		}

		#endregion
		
		#region Dependency properties

		#region IsDirty

		public bool IsDirty
		{
			get { return (bool)GetValue(IsDirtyProperty); }
			// The setter goes through the property key, so IsDirty is read-only to callers outside
			// this class.
			private set { SetValue(IsDirtyPropertyKey, value); }
		}

		private static void OnIsDirtyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is DocumentEditor)
				((DocumentEditor)d).OnIsDirtyChanged(e);
		}
		#endregion

		#region IsReadOnly

		public bool IsReadOnly
		{
			get { return (bool)GetValue(IsReadOnlyProperty); }
			set { SetValue(IsReadOnlyProperty, value); }
		}

		private static void OnIsReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			DocumentEditor editor = d as DocumentEditor;
			if (editor != null)
			{
				// The highlighter and format painter are stopped before the control becomes
				// read-only, so no mouse mode stays active in a pane that cannot be edited.
				if ((bool)e.NewValue)
				{
					editor.stopHighlighting();
					editor.stopFormatPainter();
					editor.editor.ReadOnly = true;
				}
				else
				{
					editor.editor.ReadOnly = false;
				}

				// Ruler visibility is coerced from IsReadOnly, so it must be re-evaluated whenever
				// IsReadOnly changes.
				editor.CoerceValue(IsRulerVisibleProperty);
			}
			if (editor.mAutomaticSpellChecker != null)
				SpellCheckHelper.ResetRealtimeChecker(editor.mAutomaticSpellChecker, editor);
		}
		private static object OnCoerceIsReadOnly(DependencyObject d, object baseValue)
		{
			DocumentEditor editor = d as DocumentEditor;
			if (editor != null)
			{
				// Without a context and project the coerced value is always true. The requested
				// base value is kept, so it takes effect again once a project is present and the
				// property is re-coerced.
				if (editor.Context != null && editor.Context.Project != null)
				{
					return baseValue;
				}
				else
				{
					return true;
				}
			}
			return baseValue;
		}
		#endregion

		#region ScrollToLinks

		public bool ScrollToLinks
		{
			get { return (bool)GetValue(ScrollToLinksProperty); }
			set { SetValue(ScrollToLinksProperty, value); }
		}

		#endregion
		
		#region IsRulerVisible
		public bool IsRulerVisible
		{
			get { return (bool)GetValue(IsRulerVisibleProperty); }
			set { SetValue(IsRulerVisibleProperty, value); }
		}
		private static void OnIsRulerVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			DocumentEditor editor = d as DocumentEditor;
			if (editor != null)
			{
				if ((bool)e.NewValue)
				{
					editor.editor.Options.HorizontalRuler.Visibility = DevExpress.XtraRichEdit.RichEditRulerVisibility.Visible;
					editor.editor.Options.VerticalRuler.Visibility = DevExpress.XtraRichEdit.RichEditRulerVisibility.Visible;
				}
				else
				{
					editor.editor.Options.HorizontalRuler.Visibility = DevExpress.XtraRichEdit.RichEditRulerVisibility.Hidden;
					editor.editor.Options.VerticalRuler.Visibility = DevExpress.XtraRichEdit.RichEditRulerVisibility.Hidden;
				}
				// The ruler's visibility changes the space in front of the text, so the left
				// margin is recomputed after every toggle.
				editor.updateTextAreaLeftMargin();
			}
		}
		private static object OnCoerceIsRulerVisible(DependencyObject d, object baseValue)
		{
			DocumentEditor editor = d as DocumentEditor;
			if (editor != null)
			{
				// Forces the ruler off while either condition holds. The user's requested value
				// survives as the base value and returns when both conditions clear.
				if (editor.HideRuler || editor.IsReadOnly)
					return false;
			}
			return baseValue;
		}

		#endregion

		#region HideRuler
		public bool HideRuler
		{
			get { return (bool)this.GetValue(HideRulerProperty); }
			set { SetValue(HideRulerProperty, value); }
		}
		private static void OnHideRulerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// IsRulerVisible is the property that depends on HideRuler, so a change here only
			// needs to trigger its coercion.
			d.CoerceValue(IsRulerVisibleProperty);
		}
		#endregion
		#region DocumentName

		public string DocumentName
		{
			get { return (string)GetValue(DocumentNameProperty); }
			set { SetValue(DocumentNameProperty, value); }
		}

		#endregion

		#region DocumentId

		public IdPair? DocumentId
		{
			get { return (IdPair?)GetValue(DocumentIdProperty); }
			private set { SetValue(DocumentIdPropertyKey, value); }
		}
		
		#endregion

		#region TextAreaLeftMargin
		public double TextAreaLeftMargin
		{
			get { return (double)this.GetValue(TextAreaLeftMarginProperty); }
		}
		#endregion

		#region Zoom

		public double Zoom
		{
			// There is no public setter; the value is written through ZoomPropertyKey.
			get { return (double)this.GetValue(ZoomProperty); }
		}

		private static void OnZoomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((DocumentEditor)d).OnZoomChanged(EventArgs.Empty);
		}

		#endregion
		
		public bool ShowContextMenu
		{
			get { return (bool)GetValue(ShowContextMenuProperty); }
			set { SetValue(ShowContextMenuProperty, value); }
		}
		
		public bool UseZoomSettings
		{
			get { return (bool)GetValue(UseZoomSettingsProperty); }
			set { SetValue(UseZoomSettingsProperty, value); }
		}

		#endregion

		#region Quick table support
		/// <summary>
		/// The settings are static, so a change applies to quick tables in every editor pane, not
		/// only the one that called it.
		/// </summary>
		internal static void UpdateQuickTableSettings(TableBorderLineStyle style, float size, ColorInfo color)
		{
			mQuickTableBorderStyle = style;
			mQuickTableBorderSize = size;
			mQuickTableBorderColor = color;
		}
		#endregion

		#region Spell Check support

		private Keyoti.RapidSpell.RapidSpellChecker SpellChecker
		{
			get
			{
				// Returns null when automatic spell checking was never initialised, and callers in
				// the settings methods test for that.
				if (mAutomaticSpellChecker != null)
					return mAutomaticSpellChecker.RapidSpellChecker;
				return null;
			}
		}
		internal DocumentSpellChecker AutomaticSpellChecker
		{
			get { return mAutomaticSpellChecker; }
		}
		#endregion

		#region Override
		#region Properties
		private static Cursor HighlightCursor
		{
			get
			{
				if (mHighlightCursor == null)
				{
					// The stream only needs to live while the Cursor is constructed; the resulting
					// cursor is cached for the life of the process.
					using (MemoryStream stream = new MemoryStream(Properties.Resources.HighlightTextCursor))
					{
						mHighlightCursor = new Cursor(stream);
					}
				}
				return mHighlightCursor;
			}
		}

		private static Cursor FormatPainterCursor
		{
			get
			{
				if (mFormatPainterCursor == null)
				{
					using (MemoryStream stream = new MemoryStream(Properties.Resources.FormatPainterCursor))
					{
						mFormatPainterCursor = new Cursor(stream);
					}
				}
				return mFormatPainterCursor;
			}
		}

		internal RichEditorPlus Editor
		{
			get { return editor; }
		}

		public override bool IsDisposed
		{
			get
			{
				// Also true when the inner control was disposed by some other path, even if
				// Dispose on this pane never ran.
				return mIsDisposed || editor.IsDisposed;
			}
		}

		private bool IsUpdating { get { return editor.IsUpdateLocked; } }

		internal int? PageIndex
		{
			get
			{
				// Returns null in views that are not page based, so callers must handle a missing
				// page index or count.
				PageBasedRichEditView view = Editor.ActiveView as PageBasedRichEditView;
				return view == null ? null : (int?)view.CurrentPageIndex;
			}
		}
		internal int? PageCount
		{
			get
			{
				PageBasedRichEditView view = Editor.ActiveView as PageBasedRichEditView;
				return view == null ? null : (int?)view.PageCount;
			}
		}
		#endregion
		
		#region Methods

		private void addEventHandlers()
		{
			this.editor.Loaded += editor_Loaded;
			this.editor.ZoomChanged += editor_ZoomChanged;
			this.editor.SizeChanged += editor_SizeChanged;
			this.editor.ContentChanged += editor_ContentChanged;
			this.editor.ModifiedChanged += editor_ModifiedChanged;
			this.editor.DocumentSelectionChanged += editor_DocumentSelectionChanged;
			this.editor.ImageResized += editor_ImageResized;
			this.editor.PreviewMouseDoubleClick += editor_PreviewMouseDoubleClick;
			this.editor.KeyDown += editor_KeyDown;
			this.editor.DragEnter += editor_DragEnter;
			this.editor.DragOver += editor_DragOver;
			this.editor.DropInner += editor_DropInner;
			this.editor.MouseLeftButtonUp += editor_MouseLeftButtonUp;
			this.editor.ActiveViewChanged += editor_ActiveViewChanged;
			this.editor.ShowContextMenu += editor_ShowContextMenu;
		}

		/// <summary>
		/// Must detach exactly the handlers attached in addEventHandlers, so keep the two lists in
		/// step.
		/// </summary>
		private void removeEventHandlers()
		{
			this.editor.Loaded -= editor_Loaded;
			this.editor.ZoomChanged -= editor_ZoomChanged;
			this.editor.SizeChanged -= editor_SizeChanged;
			this.editor.ContentChanged -= editor_ContentChanged;
			this.editor.ModifiedChanged -= editor_ModifiedChanged;
			this.editor.DocumentSelectionChanged -= editor_DocumentSelectionChanged;
			this.editor.ImageResized -= editor_ImageResized;
			this.editor.PreviewMouseDoubleClick -= editor_PreviewMouseDoubleClick;
			this.editor.KeyDown -= editor_KeyDown;
			this.editor.DragEnter -= editor_DragEnter;
			this.editor.DragOver -= editor_DragOver;
			this.editor.DropInner -= editor_DropInner;
			this.editor.MouseLeftButtonUp -= editor_MouseLeftButtonUp;
			this.editor.ActiveViewChanged -= editor_ActiveViewChanged;
			this.editor.ShowContextMenu -= editor_ShowContextMenu;
		}

		public byte[] SaveDocument()
		{
			// Saves under the current id, which leaves DocumentId unchanged.
			return SaveDocument(DocumentId);
		}
		/// <summary>
		/// Saves the document
		/// </summary>
		public byte[] SaveDocument(IdPair? newDocumentId)
		{
			byte[] bytes;
			try
			{
				// History is disabled so that the temporary style-name changes made for saving are
				// not recorded as undo steps. The finally block re-enables it even if the save
				// throws.
				editor.Model.History.DisableHistory();
				using (editor.CreateUpdate())
				{
						// Style names are internalised only within this scope; disposing it ends
						// that effect once the OpenXml bytes have been captured.
						using (editor.InternalizeStyleNames(Context.Project, true))
						{
							using (MemoryStream stream = new MemoryStream())
							{
								editor.SaveDocument(stream, DevExpress.XtraRichEdit.DocumentFormat.OpenXml);
								bytes = stream.ToArray();
							}
						}
				}
			}
			finally
			{
				editor.Model.History.EnableHistory();
			}
			// Only reached when the save succeeds, so a failed save leaves both the dirty flag and
			// the id untouched.
			resetDocumentDirty();
			DocumentId = newDocumentId;
			return bytes;
		}

		/// <summary>
		/// Loads the document.
		/// </summary>
		public void LoadDocument(byte[] document, IdPair? documentId)
		{
			LoadDocument(document, documentId, false);
		}

		/// <summary>
		/// Loads the document.
		/// </summary>
		public void LoadDocument(byte[] document, IdPair? documentId, bool preservePageFormatAndStyles)
		{
			loadDocument(document, documentId, preservePageFormatAndStyles, false);
		}

		/// <summary>
		/// Loads the document.
		/// </summary>
		public void LoadEmptyDocument(IdPair? documentId)
		{
			loadDocument(null, documentId, false, true);
		}
		public void UnloadDocument()
		{
			// Unloading is an empty document with no id, so no saved position is restored and
			// DocumentId becomes null.
			LoadEmptyDocument(null);
		}

		/// <summary>
		/// Loads the document.
		/// </summary>
		private void loadDocument(byte[] document, IdPair? documentId, bool preservePageFormatAndStyles, bool empty)
		{
			if (!IsDisposed)
			{
				try
				{
					mIsLoadingDocument = true;
					mPreservePageFormatAndStyles = preservePageFormatAndStyles;

					// As not sure what the editor does when we set the document, we need to make sure that the
					// editor isn't in one of the mouse modes.
					this.stopHighlighting();
					this.stopFormatPainter();

					mLastTableId = null;

					if (mAutomaticSpellChecker != null)
						mAutomaticSpellChecker.Deactivate();
					
					this.saveCurrentDocumentPosition();
					
					// A null document or one of zero bytes is treated like an explicit request for
					// an empty document.
					if (empty || document == null || document.Length == 0)
					{
						editor.CreateNewDocument();
						editor.Document.Unit = DocumentUnit.Document;
						if (Context != null && Context.Project != null)
						{
							// The loops run backwards and stop above index 0, so each deletion
							// does not shift a style that has not been visited yet. The default
							// styles at index 0 survive and are renamed below.
							for (int i = editor.Document.ParagraphStyles.Count - 1; i > 0; i--)
							{
								editor.Document.ParagraphStyles[i].Name = string.Empty;
								StyleUtility.DeleteStyle(editor, editor.Document.ParagraphStyles[i]);
							}
							for (int i = editor.Document.CharacterStyles.Count - 1; i > 0; i--)
							{
								editor.Document.CharacterStyles[i].Name = string.Empty;
								StyleUtility.DeleteStyle(editor, editor.Document.CharacterStyles[i]);
							}
							// Setup the standard style
							ParagraphStyle normalStyle = (ParagraphStyle)Context.Project.GetStandardStyle(StandardStyleId.Normal);
							editor.Document.ParagraphStyles[0].Name = normalStyle.Name;
							// rename the character style to the default name. This gets renamed back when the document is saved
							editor.Document.CharacterStyles[0].Name = StyleUtility.DefaultCharacterStyleName;
							CharacterStyle hyperlinkStyle = (CharacterStyle)Context.Project.GetStandardStyle(StandardStyleId.Hyperlink);
							// Normal and Hyperlink are set up first; the loop that follows skips
							// them by reference so they are not ensured twice.
							StyleUtility.EnsureStyle(editor, normalStyle);
							StyleUtility.EnsureStyle(editor, hyperlinkStyle);


							StyleUtility.UpdateStyles(editor, Context.Project, false);
							// Ensure that all the StandardStyles are setup in the editor
							foreach (DocumentStyle style in Context.Project.DocumentStyles)
							{
								// The normal style was add and setup first
								if (style != normalStyle && style != hyperlinkStyle)
									StyleUtility.EnsureStyle(editor, style);
							}

							applyPageFormat(false);
							// Ensure the normal style is applied to the document/para
							DevExpress.XtraRichEdit.API.Native.ParagraphProperties para = editor.Document.BeginUpdateParagraphs(editor.Document.Selection);
							DevExpress.XtraRichEdit.API.Native.ParagraphStyle normal = StyleUtility.FindControlStyle(editor, normalStyle);
							para.Style = normal;
							editor.Document.EndUpdateParagraphs(para);
						}
					}
					else
					{
						// A fresh document is created before loading, so nothing from the previous
						// one survives into the new one.
						editor.CreateNewDocument();
						using (MemoryStream stream = new MemoryStream(document))
						{
							editor.LoadDocument(stream, DevExpress.XtraRichEdit.DocumentFormat.OpenXml);
						}
						// Unless preservation is requested, the loaded document is forced to the
						// project's page format and styles, and every project style is ensured
						// even if the file lacked it.
						if (!preservePageFormatAndStyles)
						{
							applyPageFormat(false);
							if (Context != null && Context.Project != null)
							{
								StyleUtility.UpdateStyles(editor, Context.Project, true);
								foreach (DocumentStyle style in Context.Project.DocumentStyles)
								{
										StyleUtility.EnsureStyle(editor, style);
								}
							}
						}
						else
						{
							// In preserve mode the document's own formatting is kept; only table
							// grid lines are hidden and style names are made readable.
							editor.Options.TableOptions.GridLines = RichEditTableGridLinesVisibility.Hidden;
							if (Context != null && Context.Project != null)
								editor.ForceStyleNamesReadable(Context.Project);
						}
					}

					updateTextAreaLeftMargin();

					// A saved position is restored only when an id is given and the stored project
					// state belongs to the current project.
					if (Context != null && Context.Project != null && documentId.HasValue && mProjectState != null && mProjectState.MatchesProject(Context.Project))
					{
						mProjectState.ApplySavedPosition(documentId.Value, this);
					}

					DocumentId = documentId;
					if (mAutomaticSpellChecker != null)
						SpellCheckHelper.ResetRealtimeChecker(mAutomaticSpellChecker, this);

					// Undo is cleared so the user cannot undo back into the previous document or
					// the style setup done during load.
					editor.ClearUndo();
					updatePageInfo();
				}
				finally
				{
					mIsLoadingDocument = false;
					resetDocumentDirty();
				}
			}
		}

		#region IInternalDocumentEditor Members

		/// <summary>
		/// Synchronizes the formatting painter with another editor.
		/// </summary>
		/// <param name="other">The other editor.</param>
		internal void SyncFormatPainting(DocumentEditor other)
		{
			if (other == null)
				throw new ArgumentNullException("other");
			if (other == this)
				return;
			// Acts only when the two panes disagree, so calling it repeatedly is harmless.
			if (other.mIsFormatPainting != mIsFormatPainting)
			{
				if (other.mIsFormatPainting)
					startFormatPainter(true);
				else
					stopFormatPainter();
			}
		}

		/// <summary>
		/// Synchronizes the highlighter with another editor.
		/// </summary>
		/// <param name="other">The other editor.</param>
		internal void SyncHighlighting(DocumentEditor other)
		{
			if (other == null)
				throw new ArgumentNullException("other");
			if (other == this)
				return;
			if (other.mIsHighlighting != mIsHighlighting)
			{
				if (other.mIsHighlighting)
					startHighlighting();
				else
					stopHighlighting();
			}
		}

		#endregion

		public void ScrollTo(long position)
		{
			if (this.editor.VerticalScrollBar != null)
			{
				// The command receives the position as the new hidden height above the view. It
				// runs only if CanExecute allows it, and nothing happens while there is no
				// vertical scroll bar.
				ScrollToAbsoluteTopInvisibleHeightPositionCommand command = new ScrollToAbsoluteTopInvisibleHeightPositionCommand(this.editor);
				command.NewTopInvisibleHeight = position;
				if (command.CanExecute())
					command.Execute();
			}
		}

		/// <summary>
		/// Sets the extra menu items.
		/// </summary>
		/// <param name="items">The items.</param>
		public void SetExtraMenuItems(IEnumerable items)
		{
			mContextMenuItems.SetCustomItems(items);
		}

		#endregion
		
		#region Settings

		protected override void LoadGlobalSettings()
		{
			// The stored value still passes through coercion, so a read-only pane or one with
			// HideRuler shows no ruler whatever was saved.
			this.IsRulerVisible = Properties.Settings.Default.DocumentEditor_RulerIsVisible;

			if (this.SpellChecker != null && DocumentEditor.mSpellCheckIgnoreAllList != null)
			{
				// The shared list is assigned only when the checker has no ignore words of its
				// own, so existing entries are never replaced.
				if (this.SpellChecker.IgnoreList == null || this.SpellChecker.IgnoreList.Count == 0)
					this.SpellChecker.IgnoreList = DocumentEditor.mSpellCheckIgnoreAllList;
			}

			if (UseZoomSettings)
			{
				try
				{
					// If the stored integer is rejected as a view type, the catch writes the
					// current view type back and saves, so later loads read a value that works.
					this.editor.ActiveViewType = (RichEditViewType)Properties.Settings.Default.DocumentEditor_ViewMode;
				}
				catch (Exception)
				{
					// Specified view mode doesn't exist (could have had a future version we have since switched). Change to a known one
					Properties.Settings.Default.DocumentEditor_ViewMode = (int)this.editor.ActiveViewType;
					Properties.Settings.Default.Save();
				}
				// The stored zoom is clamped to the range 0.1 to 5, so a stored 8 becomes 5 and a
				// stored 0.02 becomes 0.1.
				this.SetZoomInfo(Ralbevio.LannoRex.Dna.UI.Properties.Settings.Default.DocumentEditor_ZoomMode, Math.Min(Math.Max(0.1f, Ralbevio.LannoRex.Dna.UI.Properties.Settings.Default.DocumentEditor_ZoomAmount), 5f));
			}
		}

		protected override void SaveGlobalSettings()
		{
			// Skipped when HideRuler is set, so a pane whose ruler is forced off does not
			// overwrite the user's ruler preference with false.
			if (!this.HideRuler)
				Properties.Settings.Default.DocumentEditor_RulerIsVisible = this.IsRulerVisible;
			if (this.SpellChecker != null)
				DocumentEditor.mSpellCheckIgnoreAllList = this.SpellChecker.IgnoreList;
			if (UseZoomSettings)
			{
				// The view mode is written only once the pane is loaded; zoom is written
				// regardless.
				if (IsLoaded)
					Properties.Settings.Default.DocumentEditor_ViewMode = (int)this.editor.ActiveViewType;
				ZoomMode zoomMode;
				float zoomAmt;
				GetZoomInfo(out zoomMode, out zoomAmt);
				Properties.Settings.Default.DocumentEditor_ZoomMode = zoomMode;
				Properties.Settings.Default.DocumentEditor_ZoomAmount = zoomAmt;
			}
		}

		protected override void SaveProjectSettings()
		{
			// Project settings consist only of the current document position, the same value
			// loadDocument stores before switching documents.
			this.saveCurrentDocumentPosition();
		}

		#endregion
		#endregion
	}
}
