/*
 * Ties one section's body to a rich-text editor so its text can be read, selected, scrolled and
 * replaced whether or not the section is open on screen. The editor is either the one already held
 * by an open pane for the same section, or a hidden editor that linkEditor creates and loads from
 * storage. Most members call linkEditor first so that a pane opened since the last call is picked
 * up. Until a pane is linked, the view listens weakly to the pane manager's ActivePane changes;
 * after that it listens weakly to that pane's Closed event, and a close marks the view closed for
 * good. Selection and scrolling asked for before the control has loaded are stored and replayed
 * once both Loaded and an active layout view have occurred.
 */
using System;
using System.Windows;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using System.ComponentModel;
using System.Windows.Threading;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Represents a document that is serial in nature (i.e. text flow has a defined start and end).
	/// </summary>
	class SerialDocumentView : IDisposable, IWeakEventListener
	{
		#region Variables/Properties
		/// <summary>
		/// Supplies the pane manager that is searched for a matching pane, plus the project and
		/// storage used to load and save the section body.
		/// </summary>
		private ApplicationContext mContext = null;
		private Section mSection = null;
		/// <summary>
		/// Holds the section's text. It is taken from a matching pane or created hidden by
		/// linkEditor(true), and is set back to null when the linked pane closes.
		/// </summary>
		private DocumentEditor mEditor = null;
		/// <summary>
		/// Pane showing this section once linked; while it is null the view listens to ActivePane
		/// changes instead of Closed.
		/// </summary>
		private SectionEditorPane mPane = null;
		/// <summary>
		/// Set only in handlePaneClosed and never cleared, so after a close every method guarded by
		/// throwIfClosed throws.
		/// </summary>
		private bool mIsClosed = false;

		// We support delayed selecting text, in case the view hasn't been constructed yet
		private DocumentEditor mDelayedSelectEditor = null;
		/// <summary>
		/// The replay runs only while both the start and the length are non-null, and only if
		/// mDelayedSelectEditor still equals mEditor.
		/// </summary>
		private DocumentPosition mDelayedSelectStartPosition = null;
		private int? mDelayedSelectLength = null;

		// Delayed scroll
		private DocumentEditor mDelayedScrollToEditor = null;
		/// <summary>
		/// Position waiting to be scrolled to, paired with mDelayedScrollToEditor in the same way
		/// the select fields are.
		/// </summary>
		private DocumentPosition mDelayedScrollToPosition = null;
		#endregion

		/// <summary>
		/// Creates a new serial document view object.
		/// </summary>
		/// <param name="context">Application context</param>
		/// <param name="section">Section with serial document.</param>
		public SerialDocumentView(ApplicationContext context, Section section)
		{
			// The view can't work without both arguments, so it fails at once rather than on first
			// use.
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			else if (section == null)
			{
				throw new ArgumentNullException("section");
			}

			this.mContext = context;
			this.mSection = section;

			// Passing false only adopts the editor of an already open pane; no editor is created
			// and no body is loaded for a section that isn't on screen.
			this.linkEditor(false);

			// If not associated with a pane, listen to active pane property changed so that we can link when needed
			if (mPane == null)
			{
				// A weak listener, so the pane manager does not keep this view alive;
				// ReceiveWeakEvent routes the event to handleActivePaneChanged.
				PropertyChangedEventManager.AddListener(mContext.ContentPaneManager, this, "ActivePane");
			}
		}

		#region IDisposable Members

		/// <summary>
		/// Performs object cleanup.
		/// </summary>
		public void Dispose()
		{
			// If not associated with a pane, unregister from event
			if (mPane == null)
			{
				PropertyChangedEventManager.RemoveListener(mContext.ContentPaneManager, this, "ActivePane");
				this.unhookPane();
			}

			// If associated with an editor but pane doesn't exist, dispose of it
			if ((mEditor != null) && (mPane == null))
			{
				// A hidden editor made by linkEditor(true) belongs to this view alone, so it is
				// disposed here; an editor attached to a pane is left to that pane.
				mEditor.Dispose();
			}
		}

		#endregion

		#region Serialized Document View properties
		/// <summary>
		/// Gets the ID pair for this serial document.
		/// </summary>
		public IdPair IdPair
		{
			get
			{
				// The manager compares views to sections by this value.
				return mSection.IdPair;
			}
		}

		/// <summary>
		/// Determines whether this serial document is shown, as opposed to it just having been opened.
		/// </summary>
		public bool IsShown
		{
			get
			{
				// Re-links first so that a pane opened after construction counts as shown.
				this.linkEditor(false);
				return (mPane != null);
			}
		}

		/// <summary>
		/// Determines whether the document was shown but has since been closed.
		/// </summary>
		public bool IsClosed
		{
			get
			{
				return mIsClosed;
			}
		}

		/// <summary>
		/// Determines whether the document has unsaved changes.
		/// </summary>
		public bool HasChanges
		{
			get
			{
				this.linkEditor(false);
				// With no editor the section body was never loaded here, so there can be nothing
				// unsaved.
				return ((mEditor != null) && (mEditor.IsDirty));
			}
		}

		/// <summary>
		/// Gets the document position of the cursor within the editor, or null if the editor doesn't exist.
		/// </summary>
		public DocumentPosition CursorPosition
		{
			get
			{
				this.linkEditor(false);
				if (mEditor != null)
				{
					// The cursor is taken as the start of the current selection range.
					return mEditor.Editor.SelectionRange.Start;
				}
				return null;
			}
		}

		/// <summary>
		/// Gets the very first available document position within the editor.
		/// </summary>
		public DocumentPosition StartPosition
		{
			get
			{
				// Going through RichEditControl creates and loads a hidden editor if none exists,
				// so reading this can load the section body.
				return this.RichEditControl.Document.Range.Start;
			}
		}

		/// <summary>
		/// Gets the very last available document position within the editor.
		/// </summary>
		public DocumentPosition EndPosition
		{
			get
			{
				return this.RichEditControl.Document.Range.End;
			}
		}
		#endregion

		#region Methods
		#region Retrieving Content Pane / Editor
		private RichEditorPlus RichEditControl
		{
			get
			{
				// With forceCreate true, linkEditor leaves mEditor set, either to a pane's editor
				// or to a freshly loaded one.
				this.linkEditor(true);
				return mEditor.Editor;
			}
		}
		#endregion

		#region Showing/Saving Control
		/// <summary>
		/// Shows the document if it isn't shown already and gives it focus.
		/// </summary>
		public void Show()
		{
			this.throwIfClosed();

			this.linkEditor(true);

			if (mPane == null)
			{
				// Opens a pane for the editor. The follow-up linkEditor(false) then adopts any
				// pane now showing the section, which swaps the ActivePane listener for a Closed
				// listener.
				NavigationUtility.EditSection(mContext.ContentPaneManager, mEditor, null);
				this.linkEditor(false);
			}
			else
			{
				// Already linked, so the existing pane is just brought forward through its
				// Creator.
				mContext.ContentPaneManager.ShowPane(mPane.Creator);
			}
		}

		private void throwIfClosed()
		{
			if (this.IsClosed)
			{
				// Guard shared by the public methods; it trips once the linked pane has closed.
				throw new InvalidOperationException(Ralbevio.LannoRex.Dna.UI.Properties.Resources.InvalidOperationException_SerialDocumentViewClosed);
			}
		}

		/// <summary>
		/// Saves any changes made to the document if it has been shown; otherwise nothing happens.
		/// </summary>
		public void Save()
		{
			this.throwIfClosed();

			this.linkEditor(false);
			if (mEditor != null)
			{
				// Writes the editor's serialized document back through the project into storage.
				// With no editor there was never any loaded text to save.
				mContext.Project.UpdateSectionBody(mSection, mEditor.SaveDocument(), mContext.Storage);
			}
		}
		#endregion

		#region Miscellaneous
		public DocumentEditor GetEditor()
		{
			this.throwIfClosed();

			// Forces an editor to exist, creating a hidden one if no pane shows the section.
			this.linkEditor(true);
			return mEditor;
		}

		public RichEditorPlus GetRichEditControl()
		{
			this.throwIfClosed();

			return this.RichEditControl;
		}

		/// <summary>
		/// Triggers the document text changed event.
		/// </summary>
		/// <param name="startPosition">(New) starting position of text changes.</param>
		/// <param name="oldLength">Old length of text that changed.</param>
		/// <param name="newLength">New length of text that changed.</param>
		/// <remarks>
		/// This method is typically already called when text changes through one of the public methods that can modify the
		/// text.  However, if an external class (such as DocumentEditor) adds/modifies/removes text, it must call this
		/// method to let this object know the text has changed.
		/// </remarks>
		public void ProcessTextChange(DocumentPosition startPosition, int oldLength, int newLength)
		{
			this.throwIfClosed();

			// The manager handles this event to shift its stored positions, so every edit not made
			// through ReplaceText must be reported here.
			this.OnTextChanged(new SerialDocumentTextChangedEventArgs(startPosition, oldLength, newLength));
		}
		#endregion
		#endregion

		#region Select Text Methods
		public void SelectText(DocumentPosition startPosition, int length)
		{
			this.throwIfClosed();

			// Reading RichEditControl ensures an editor exists. The selection is applied directly
			// only when the control is already loaded.
			if (this.RichEditControl.IsLoaded)
			{
				this.selectTextInternal(startPosition, length);
			}
			else
			{
				// Control hasn't been fully loaded, delay the select until later when we know the control exists, hopefully
				mDelayedSelectStartPosition = startPosition;
				mDelayedSelectLength = length;
				mDelayedSelectEditor = mEditor;
				// A second request made before loading overwrites the stored fields, so only the
				// latest start and length are applied.
				this.RichEditControl.Loaded += new System.Windows.RoutedEventHandler(SelectText_Loaded);
			}
		}

		void SelectText_Loaded(object sender, RoutedEventArgs e)
		{
			RichEditorPlus control = (RichEditorPlus)sender;
			// Unsubscribing first makes each subscription fire once; the handler may subscribe
			// again if the control is still not ready.
			control.Loaded -= new System.Windows.RoutedEventHandler(SelectText_Loaded);

			// The editor has been swapped or dropped since the request was made, so the stored
			// position belongs to another document and is discarded.
			if (mDelayedSelectEditor != mEditor)
			{
				mDelayedSelectEditor = null;
				mDelayedSelectStartPosition = null;
				mDelayedSelectLength = null;
			}
			else if ((mDelayedSelectStartPosition != null) && (mDelayedSelectLength != null))
			{
				if (control.ActiveView != null)
				{
					// Queues the selection on the control's dispatcher instead of running it
					// inside the Loaded handler.
					control.Dispatcher.BeginInvoke(new Action<DocumentPosition, int>(this.selectTextInternal), mDelayedSelectStartPosition, mDelayedSelectLength.Value);
				}
				else
				{
					// Didn't have active layout view yet, wait until active layout view becomes available
					control.ActiveViewChanged += new EventHandler(SelectText_ActiveViewChanged);
				}
			}
		}

		/// <summary>
		/// Mirrors SelectText_Loaded. The two handlers hand off to each other until the control is
		/// both loaded and has an active view.
		/// </summary>
		void SelectText_ActiveViewChanged(object sender, EventArgs e)
		{
			RichEditorPlus control = (RichEditorPlus)sender;
			control.ActiveViewChanged -= new EventHandler(SelectText_ActiveViewChanged);

			if (mDelayedSelectEditor != mEditor)
			{
				mDelayedSelectEditor = null;
				mDelayedSelectStartPosition = null;
				mDelayedSelectLength = null;
			}
			else if ((mDelayedSelectStartPosition != null) && (mDelayedSelectLength != null))
			{
				if (!control.IsLoaded)
				{
					// Control hasn't been fully loaded yet, wait until control becomes loaded
					control.Loaded += new System.Windows.RoutedEventHandler(SelectText_Loaded);
				}
				else if (control.ActiveView == null)
				{
					// Control has been loaded but there still isn't an active layout view, wait again...
					control.ActiveViewChanged += new EventHandler(SelectText_ActiveViewChanged);
				}
				else
				{
					control.Dispatcher.BeginInvoke(new Action<DocumentPosition, int>(this.selectTextInternal), mDelayedSelectStartPosition, mDelayedSelectLength.Value);
				}
			}
		}

		private void selectTextInternal(DocumentPosition startPosition, int length)
		{
			// Clamps the start into the document, then cuts the length so the selection can't run
			// past the end. For example, with the range ending at 100, a start of 95 and a length
			// of 10 give a maxLength of 5 and a selection of 5.
			DocumentPosition normalStart = this.normalize(startPosition);
			int maxLength = this.RichEditControl.Document.Range.End.ToInt() - normalStart.ToInt();
			int normalLength = Math.Min(length, maxLength);

			if ((this.RichEditControl.SelectionRange.Start == normalStart) && (this.RichEditControl.SelectionRange.Length == normalLength))
			{
				// If we're selecting the exact same thing as we already have, the scroll doesn't jump to it
				// automatically, so deselect just so that we can force scroll to selected text when reselected
				this.RichEditControl.Select(0, 0);
			}

			this.RichEditControl.Select(normalStart, normalLength);

			// Clear out delayed select variables
			mDelayedSelectEditor = null;
			// Clearing these marks any pending delayed request as done, so a later handler call
			// finds nothing to replay.
			mDelayedSelectStartPosition = null;
			mDelayedSelectLength = null;
		}
		#endregion

		#region Scroll
		public void ScrollTo(DocumentPosition position)
		{
			this.throwIfClosed();
			this.linkEditor(true);
			// Forces an editor to exist so there is a control to scroll, even for a section not on
			// screen.
			if (this.RichEditControl.IsLoaded)
			{
				this.scrollToInternal(position);
			}
			else
			{
				// Control hasn't been fully loaded, delay the scroll to do later when we know the control exists, hopefully
				mDelayedScrollToEditor = mEditor;
				// Remembers which editor the request was made for, so the handlers can drop it if
				// the editor changes.
				mDelayedScrollToPosition = position;
				this.RichEditControl.Loaded += new System.Windows.RoutedEventHandler(ScrollTo_Loaded);
			}
		}

		void ScrollTo_Loaded(object sender, RoutedEventArgs e)
		{
			RichEditorPlus control = (RichEditorPlus)sender;
			control.Loaded -= new System.Windows.RoutedEventHandler(ScrollTo_Loaded);

			// The stored position belongs to an editor that has since been replaced, so it is
			// discarded.
			if (mDelayedScrollToEditor != mEditor)
			{
				mDelayedScrollToEditor = null;
				mDelayedScrollToPosition = null;
			}
			else if (mDelayedScrollToPosition != null)
			{
				if (control.ActiveView != null)
				{
					// Defers the scroll through the dispatcher, as the select path does.
					control.Dispatcher.BeginInvoke(new Action<DocumentPosition>(this.scrollToInternal), mDelayedScrollToPosition);
				}
				else
				{
					// Didn't have active layout view yet, wait until active layout view becomes available
					control.ActiveViewChanged += new EventHandler(ScrollTo_ActiveViewChanged);
				}
			}
		}

		/// <summary>
		/// Mirrors ScrollTo_Loaded, waiting alternately for Loaded and ActiveViewChanged until both
		/// conditions hold.
		/// </summary>
		void ScrollTo_ActiveViewChanged(object sender, EventArgs e)
		{
			RichEditorPlus control = (RichEditorPlus)sender;
			control.ActiveViewChanged -= new EventHandler(ScrollTo_ActiveViewChanged);

			if (mDelayedScrollToEditor != mEditor)
			{
				mDelayedScrollToEditor = null;
				mDelayedScrollToPosition = null;
			}
			else if (mDelayedScrollToPosition != null)
			{
				if (!control.IsLoaded)
				{
					// Control hasn't been fully loaded yet, wait until control becomes loaded
					control.Loaded += new System.Windows.RoutedEventHandler(ScrollTo_Loaded);
				}
				else if (control.ActiveView == null)
				{
					// Control has been loaded but there still isn't an active layout view, wait again...
					control.ActiveViewChanged += new EventHandler(ScrollTo_ActiveViewChanged);
				}
				else
				{
					control.Dispatcher.BeginInvoke(new Action<DocumentPosition>(this.scrollToInternal), mDelayedScrollToPosition);
				}
			}
		}

		private void scrollToInternal(DocumentPosition position)
		{
			// Finds the layout rectangle of the clamped position and scrolls the editor to that
			// rectangle's top edge.
			System.Drawing.Rectangle bounds = this.RichEditControl.GetLayoutPhysicalBoundsFromPosition(this.normalize(position));
			mEditor.ScrollTo(bounds.Y);

			// Clear out delayed variables
			mDelayedScrollToEditor = null;
			// Clears any pending delayed scroll whether this call was direct or replayed.
			mDelayedScrollToPosition = null;
		}
		#endregion

		#region Insert/Replace Text
		/// <summary>
		/// Inserts a piece of text within the document.
		/// </summary>
		/// <param name="startPosition">Starting position of where text hsould be placed.</param>
		/// <param name="text">Text to insert.</param>
		/// <remarks>
		/// Note that SerialDocumentViewChangedEvent au TextChanged event will be fired.
		/// </remarks>
		public void InsertText(DocumentPosition startPosition, string text)
		{
			// Insertion is a zero-length replace, so it raises TextChanged with an old length of
			// 0.
			this.throwIfClosed();

			// We can't use Document.InsertText because it can work on locked text
			this.ReplaceText(startPosition, 0, text);
		}

		/// <summary>
		/// Replaces a piece of text within the document.
		/// </summary>
		/// <param name="startPosition">Starting position of where text should be replaced.</param>
		/// <param name="length">Existing text length.</param>
		/// <param name="text">New text.</param>
		/// <remarks>
		/// Note that SerialDocumentViewChangedEvent au TextChanged event will be fired.
		/// </remarks>
		public void ReplaceText(DocumentPosition startPosition, int length, string text)
		{
			this.throwIfClosed();

			// A null text is treated as empty, so ReplaceText with null deletes the range.
			this.RichEditControl.Document.Replace(this.RichEditControl.Document.CreateRange(startPosition, length), text != null ? text : string.Empty);
			// The new length is measured after each "\r\n" is collapsed to "\n", so "a\r\nb" is
			// reported as 3, not 4. The old length is passed on exactly as given.
			this.ProcessTextChange(startPosition, length, (text != null ? text : string.Empty).Replace("\r\n", "\n").Length);
		}
		#endregion

		#region Non-public Functions
		/// <summary>
		/// Normalizes the document position so that it doesn't go out of bounds.
		/// </summary>
		/// <param name="position">Document position to normalize.</param>
		/// <returns>Normalized document position.</returns>
		private DocumentPosition normalize(DocumentPosition position)
		{
			// Clamps to the document range. For example, a position of 120 in a document ending at
			// 100 becomes 100.
			if (position < this.RichEditControl.Document.Range.Start)
			{
				return this.RichEditControl.Document.Range.Start;
			}
			else if (position > this.RichEditControl.Document.Range.End)
			{
				return this.RichEditControl.Document.Range.End;
			}
			return position;
		}

		/// <summary>
		/// Has two branches. With no editor yet, it adopts a matching pane's editor or, if
		/// forceCreate is set, builds a hidden one. With a hidden editor but no pane, it moves that
		/// editor into a matching pane that has since appeared.
		/// </summary>
		private void linkEditor(bool forceCreate)
		{
			if (mEditor == null)
			{
				// First, try to link it with an existing editor

				foreach (ContentPane pane in mContext.ContentPaneManager.GetAllPanes())
				{
					SectionEditorPane editorPane = pane as SectionEditorPane;
					if ((editorPane != null) && (editorPane.Section == mSection))
					{
						mEditor = editorPane.Editor;
						// Drops any Closed subscription on the previous pane before mPane is
						// replaced, because unhookPane works on the current mPane.
						this.unhookPane();
						mPane = editorPane;
						this.hookPane();
						// Now linked to a pane, so the ActivePane listening from the constructor
						// is no longer needed.
						PropertyChangedEventManager.RemoveListener(mContext.ContentPaneManager, this, "ActivePane");
						break;
					}
				}

				if (mEditor == null)
				{
					// Next, if creating, create one
					if (forceCreate)
					{
						// No pane shows this section, so an off-screen editor is created and given
						// the application context.
						mEditor = new DocumentEditor();
						ContentPane.SetContext(mEditor, mContext);
						if (!mSection.IsBodyLoaded)
						{
							// The body is read from storage only if it isn't already loaded.
							mSection.LoadBody(mContext.Storage);
						}
						mEditor.Editor.ActiveViewType = RichEditViewType.PrintLayout;
						// The IdPair passed with the body ties the editor to this section.
						mEditor.LoadDocument(mSection.GetBody(), mSection.IdPair);
					}
				}
			}
			else if (mPane == null)
			{
				// First, try to link it with an existing editor

				foreach (ContentPane pane in mContext.ContentPaneManager.GetAllPanes())
				{
					SectionEditorPane editorPane = pane as SectionEditorPane;
					if ((editorPane != null) && (editorPane.Section == mSection))
					{
						if (mEditor == null)
						{
							mEditor = editorPane.Editor;
						}
						else if (editorPane.Editor != mEditor)
						{
							// The pane's own editor is replaced by this view's editor, so edits
							// made off screen stay visible, and the pane's original editor is
							// disposed.
							DocumentEditor old = editorPane.Editor;
							editorPane.SetEditor(mEditor);
							old.Dispose();
						}
						this.unhookPane();
						mPane = editorPane;
						this.hookPane();
						// Linked now, so ActivePane notifications are no longer needed.
						PropertyChangedEventManager.RemoveListener(mContext.ContentPaneManager, this, "ActivePane");
						break;
					}
				}
			}
		}

		private void handleActivePaneChanged()
		{
			// Looks only at the newly active pane and uses the same adoption and editor-swap rules
			// as linkEditor.
			SectionEditorPane editorPane = mContext.ContentPaneManager.ActivePane as SectionEditorPane;
			if ((editorPane != null) && (editorPane.Section == mSection))
			{
				// This is our pane!
				if (mEditor == null)
				{
					mEditor = editorPane.Editor;
				}
				else if (editorPane.Editor != mEditor)
				{
					DocumentEditor old = editorPane.Editor;
					editorPane.SetEditor(mEditor);
					// The replaced editor is disposed because the pane now uses this view's
					// editor.
					old.Dispose();
				}
				this.unhookPane();
				mPane = editorPane;
				this.hookPane();
				PropertyChangedEventManager.RemoveListener(mContext.ContentPaneManager, this, "ActivePane");
			}
		}

		private void handlePaneClosed()
		{
			// unhookPane must run before mPane is cleared, since it removes the listener from
			// mPane.
			this.unhookPane();
			PropertyChangedEventManager.AddListener(mContext.ContentPaneManager, this, "ActivePane");
			mPane = null;
			// Dropping the editor makes pending delayed select and scroll requests fail their
			// editor check and get discarded.
			mEditor = null;
			// Closed for good: later public calls throw, even though ActivePane listening resumes.
			mIsClosed = true;
		}

		/// <summary>
		/// If associated with a pane, registers to pane closed event.
		/// </summary>
		private void hookPane()
		{
			// If associated with a pane, make it over here (so that we know when it closes how to react)
			if (mPane != null)
			{
				// This class is the listener, so register as a weak event handler in Closed event of pane
				ClosedEventManager.AddListener(mPane, this);
			}
		}

		/// <summary>
		/// If associated with a pane, unregisters from pane closed event.
		/// </summary>
		private void unhookPane()
		{
			// If associated with a pane, remove association
			if (mPane != null)
			{
				// Stop listening for when pane closes
				ClosedEventManager.RemoveListener(mPane, this);
			}
		}
		#endregion

		#region IWeakListener Members

		/// <summary>
		/// Receives events from the centralized event manager.
		/// </summary>
		/// <param name="managerType">The type of the firing managerl.</param>
		/// <param name="sender">
		/// Object firing event, or null to indicate that the implementer must assume the event was sent to all recipients.
		/// </param>
		/// <param name="e">Arguments for event.</param>
		/// <returns>
		/// True if the listener handled the event. It is considered an error by the System.Windows.WeakEventManager
		/// handling in WPF to register a listener for an event that the listener does not handle.
		/// </returns>
		bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			// Only two managers ever register this view: ActivePane changes come from
			// PropertyChangedEventManager and pane closes from ClosedEventManager.
			if (managerType == typeof(PropertyChangedEventManager))
			{
				this.handleActivePaneChanged();
				return true;
			}
			else if (managerType == typeof(ClosedEventManager))
			{
				this.handlePaneClosed();
				return true;
			}
			// Returns false for any other manager, which reports the event as unhandled.
			return false;
		}

		#endregion

		#region Text Changed Event
		/// <summary>
		/// Occurs when text within the document changes.
		/// </summary>
		public event EventHandler<SerialDocumentTextChangedEventArgs> TextChanged;

		/// <summary>
		/// Triggers the document text changed event.
		/// </summary>
		/// <param name="e">Arguments for event.</param>
		protected virtual void OnTextChanged(SerialDocumentTextChangedEventArgs e)
		{
			// The handler is copied to a local so an unsubscribe between the null check and the
			// call can't leave a null delegate.
			EventHandler<SerialDocumentTextChangedEventArgs> handler = this.TextChanged;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		#endregion

		/// <summary>
		/// Manages pane closed event, as a weak event.
		/// </summary>
		private class ClosedEventManager : WeakEventManager
		{
			#region Public Methods
			/// <summary>
			/// Gets an instance of this class.
			/// </summary>
			private static ClosedEventManager CurrentManager
			{
				get
				{
					// Keeps one manager per type, created on first use and registered with
					// WeakEventManager.
					Type managerType = typeof(ClosedEventManager);
					ClosedEventManager manager = (ClosedEventManager)GetCurrentManager(managerType);
					if (manager == null)
					{
						manager = new ClosedEventManager();
						SetCurrentManager(managerType, manager);
					}
					return manager;
				}
			}

			/// <summary>
			/// Adds a listener to this centralized event manager.
			/// </summary>
			/// <param name="source">Object broadcasting this event.</param>
			/// <param name="listener">Object listening to this event.</param>
			public static void AddListener(ContentPane source, IWeakEventListener listener)
			{
				// Listens weakly, so the pane does not keep the view alive.
				CurrentManager.ProtectedAddListener(source, listener);
			}

			/// <summary>
			/// Removes a listener from this centralized event manager.
			/// </summary>
			/// <param name="source">Object broadcasting this event.</param>
			/// <param name="listener">Object listening to this event.</param>
			public static void RemoveListener(ContentPane source, IWeakEventListener listener)
			{
				// Stops delivery of Closed events from this pane to this listener.
				CurrentManager.ProtectedRemoveListener(source, listener);
			}
			#endregion

			#region Protected Methods
			/// <summary>
			/// Begin listening to associated event.
			/// </summary>
			/// <param name="source">Object broadcasting this event.</param>
			/// <remarks>
			/// Called when a new listener is added, following the first time an existing listener has been added.
			/// It is recommended that this method be overridden to know to start listening to the event in question.
			/// </remarks>
			protected override void StartListening(object source)
			{
				((ContentPane)source).Closed += this.OnClosed;
			}

			/// <summary>
			/// Stop listening to associated event.
			/// </summary>
			/// <param name="source">Object broadcasting the event.</param>
			/// <remarks>
			/// Called when the last listener is removed from this manager.
			/// It is recommended that this method be overridden to stop listening to the event in question.
			/// </remarks>
			protected override void StopListening(object source)
			{
				((ContentPane)source).Closed -= this.OnClosed;
			}

			/// <summary>
			/// Sends Closed event information to registered listeners.
			/// </summary>
			/// <param name="sender">Object firing event.</param>
			/// <param name="e">Event arguments.</param>
			private void OnClosed(object sender, EventArgs e)
			{
				// Forwards the pane's Closed event to every listener registered for that pane;
				// each receives it in ReceiveWeakEvent with this manager's type.
				this.DeliverEvent(sender, e);
			}
			#endregion
		}
	}
}
