/*
 * Stand-in for the DevExpress WPF rich-text editor's surface and input handling. The control
 * shows its document in a WPF RichTextBox (see DocumentView) and keeps the box as a view only:
 * typing, deleting, Enter and Tab change the in-memory document through its API (Enter and Tab
 * through the keyboard handler's commands), and the box is rebuilt from the document after each
 * change. Selecting with keyboard and mouse sets the document's Selection; other commands aimed
 * at the box go on to the control's hosts. As the user types, the spell checker checks each
 * paragraph and the control underlines what it reports; when a word ends, the autocorrect table
 * replaces it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.API.Native.Implementation;
using DevExpress.XtraRichEdit.Commands;
using DevExpress.XtraSpellChecker;
using Forms = System.Windows.Forms;

namespace DevExpress.Xpf.RichEdit
{
	public partial class RichEditControl
	{
		private RichTextBox mBox;
		private readonly DocumentView mView = new DocumentView();
		private readonly SpellingIgnoreList mIgnoreList = new SpellingIgnoreList();
		private ISpellChecker mSpellChecker;
		/// <summary>Spelling errors (offset, length) found in each paragraph text shown last.</summary>
		private Dictionary<string, List<KeyValuePair<int, int>>> mSpelling = new Dictionary<string, List<KeyValuePair<int, int>>>();
		/// <summary>Marked ranges (start, length) of the document as shown.</summary>
		private List<KeyValuePair<int, int>> mMarks = new List<KeyValuePair<int, int>>();
		private bool mRebuildPending, mSelecting, mScrollToCaret;
		/// <summary>The caret after the last typed text: the word ending there is still being typed.</summary>
		private int mTypedAt = -1;

		private void InitializeView()
		{
			mBox = new RichTextBox { AcceptsTab = true, IsUndoEnabled = false, BorderThickness = new Thickness(0), Document = new FlowDocument() };
			mBox.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
			mBox.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
			// Ctrl+Shift+N is the box's numbering key; the program's editors use it for the Normal style.
			mBox.InputBindings.Add(new KeyBinding(ApplicationCommands.NotACommand, Key.N, ModifierKeys.Control | ModifierKeys.Shift));
			Focusable = true;
			IsTabStop = false;
			AddVisualChild(mBox);
			mBox.SelectionChanged += box_SelectionChanged;
			Document.ContentChanged += (s, e) => ScheduleRebuild();
			Document.SelectionChanged += document_SelectionChanged;
			ActiveViewChanged += (s, e) => { ApplyZoom(); ScheduleRebuild(); };
			AddHandler(CommandManager.PreviewCanExecuteEvent, new CanExecuteRoutedEventHandler(OnPreviewCanExecute));
			AddHandler(CommandManager.PreviewExecutedEvent, new ExecutedRoutedEventHandler(OnPreviewExecuted));
			// The box takes these for its own text handling; the control's hosts listen to them too.
			AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler((s, e) => e.Handled = false), true);
			AddHandler(DragDrop.DragEnterEvent, new DragEventHandler((s, e) => e.Handled = false), true);
			AddHandler(DragDrop.DragOverEvent, new DragEventHandler((s, e) => e.Handled = false), true);
			ScheduleRebuild();
		}

		/// <summary>Checks spelling as the user types when its mode is AsYouType.</summary>
		public ISpellChecker SpellChecker
		{
			get { return mSpellChecker; }
			set
			{
				if (mSpellChecker == value) return;
				if (mSpellChecker != null)
				{
					mSpellChecker.SpellCheckModeChanged -= spellChecker_Changed;
					mSpellChecker.WordAdded -= spellChecker_Changed;
					mSpellChecker.AfterCheckWord -= spellChecker_Changed;
					mSpellChecker.UnregisterIgnoreList(this);
				}
				mSpellChecker = value;
				if (value != null)
				{
					value.SpellCheckModeChanged += spellChecker_Changed;
					value.WordAdded += spellChecker_Changed;
					value.AfterCheckWord += spellChecker_Changed;
					value.RegisterIgnoreList(this, mIgnoreList);
				}
				spellChecker_Changed(this, EventArgs.Empty);
			}
		}

		private void spellChecker_Changed(object sender, EventArgs e) { mSpelling.Clear(); ScheduleRebuild(); }

		#region View

		protected override int VisualChildrenCount { get { return mBox == null ? 0 : 1; } }
		protected override Visual GetVisualChild(int index) { return mBox; }
		protected override Size MeasureOverride(Size constraint) { mBox.Measure(constraint); return mBox.DesiredSize; }
		protected override Size ArrangeOverride(Size arrangeBounds) { mBox.Arrange(new Rect(arrangeBounds)); return arrangeBounds; }

		protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
		{
			base.OnGotKeyboardFocus(e);
			if (e.NewFocus == this) mBox.Focus();
		}

		private void ApplyZoom()
		{
			double zoom = ActiveView.ZoomFactor;
			mBox.LayoutTransform = zoom == 1.0 ? Transform.Identity : new ScaleTransform(zoom, zoom);
		}

		private void ScheduleRebuild()
		{
			if (mRebuildPending) return;
			mRebuildPending = true;
			Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(Rebuild));
		}

		/// <summary>Shows the document again, with its spelling marks and selection.</summary>
		private void Rebuild()
		{
			mRebuildPending = false;
			if (IsDisposed) return;
			double offset = mBox.VerticalOffset;
			mSelecting = true;
			try
			{
				Dictionary<TextRun, bool> shown = DocumentView.Shown(Document);
				mMarks = CheckSpelling(shown);
				mView.Build(Document, shown, mBox.Document, mMarks, ActiveViewType == RichEditViewType.PrintLayout);
			}
			finally { mSelecting = false; }
			ShowSelection();
			mBox.ScrollToVerticalOffset(offset);
			if (mScrollToCaret) Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(ScrollToCaret));
			mScrollToCaret = false;
		}

		private void ShowSelection()
		{
			DocumentRange selection = Document.Selection;
			TextPointer start = mView.ToPointer(selection.Start.ToInt()), end = mView.ToPointer(selection.End.ToInt());
			if (start == null || end == null) return;
			mSelecting = true;
			try { mBox.Selection.Select(start, end); }
			finally { mSelecting = false; }
		}

		/// <summary>A selection the document is given is shown, and scrolled to.</summary>
		private void document_SelectionChanged(object sender, EventArgs e)
		{
			if (mSelecting) return;
			mScrollToCaret = true;
			if (mRebuildPending || Document.mUpdateCount > 0) { ScheduleRebuild(); return; }
			ShowSelection();
			mScrollToCaret = false;
			Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(ScrollToCaret));
		}

		private void box_SelectionChanged(object sender, RoutedEventArgs e)
		{
			if (mSelecting || mRebuildPending) return;
			int start = mView.ToPosition(mBox.Selection.Start), end = mView.ToPosition(mBox.Selection.End);
			DocumentRange selection = Document.Selection;
			if (selection.Start.ToInt() == start && selection.End.ToInt() == end) return;
			mSelecting = true;
			try { Document.Selection = Document.CreateRange(start, end - start); }
			finally { mSelecting = false; }
		}

		#endregion

		#region Spelling

		/// <summary>The reported words of each paragraph, but for the word the user is still typing and ignored words.</summary>
		private List<KeyValuePair<int, int>> CheckSpelling(Dictionary<TextRun, bool> shown)
		{
			var marks = new List<KeyValuePair<int, int>>();
			int typedAt = mTypedAt;
			mTypedAt = -1;
			if (mSpellChecker == null || mSpellChecker.SpellCheckMode != SpellCheckMode.AsYouType) return marks;
			var spelling = new Dictionary<string, List<KeyValuePair<int, int>>>();
			foreach (KeyValuePair<int, string> paragraph in DocumentView.CheckTexts(Document, shown))
			{
				List<KeyValuePair<int, int>> found;
				if (!spelling.TryGetValue(paragraph.Value, out found) && !mSpelling.TryGetValue(paragraph.Value, out found)) found = CheckText(paragraph.Value);
				spelling[paragraph.Value] = found;
				foreach (KeyValuePair<int, int> error in found)
					if (paragraph.Key + error.Key + error.Value != typedAt && !mIgnoreList.Contains(paragraph.Value.Substring(error.Key, error.Value)))
						marks.Add(new KeyValuePair<int, int>(paragraph.Key + error.Key, error.Value));
			}
			mSpelling = spelling;
			return marks;
		}

		private List<KeyValuePair<int, int>> CheckText(string text)
		{
			var result = new List<KeyValuePair<int, int>>();
			for (int index = 0; index < text.Length;)
			{
				ICheckSpellingResult checkResult = mSpellChecker.CheckText(this, text, index, mSpellChecker.Culture);
				if (checkResult == null || !checkResult.HasError || checkResult.Index < index || checkResult.Index + checkResult.Length > text.Length) break;
				result.Add(new KeyValuePair<int, int>(checkResult.Index, checkResult.Length));
				index = checkResult.Index + Math.Max(1, checkResult.Length);
			}
			return result;
		}

		/// <summary>The spelling items of the context menu: suggestions for the marked word at the caret, ignore all, add to dictionary.</summary>
		internal void AddSpellingItems(Utils.Menu.IDXPopupMenu<RichEditCommandId> menu)
		{
			int caret = Document.Selection.Start.ToInt();
			KeyValuePair<int, int> mark = mMarks.FirstOrDefault(m => m.Key <= caret && caret <= m.Key + m.Value);
			if (mSpellChecker == null || mark.Value == 0) return;
			DocumentRange range = Document.CreateRange(mark.Key, mark.Value);
			string word = Document.GetText(range);
			foreach (SuggestionBase suggestion in mSpellChecker.GetSuggestions(word, mSpellChecker.Culture).Take(8))
			{
				string with = suggestion.Suggestion;
				menu.AddItem(new XtraRichEdit.Menu.RichEditMenuItem { Content = with, Command = new MenuCommand(() => { if (!ReadOnly) Document.Replace(range, with); }) });
			}
			menu.AddItem(new XtraRichEdit.Menu.RichEditMenuItem { Content = "Ignore All", BeginGroup = true, Command = new MenuCommand(() => mSpellChecker.IgnoreAll(this, word)) });
			menu.AddItem(new XtraRichEdit.Menu.RichEditMenuItem { Content = "Add to Dictionary", Command = new MenuCommand(() => mSpellChecker.AddToDictionary(word)) });
		}

		private class MenuCommand : ICommand
		{
			private readonly Action mAction;
			public MenuCommand(Action action) { mAction = action; }
			public event EventHandler CanExecuteChanged { add { } remove { } }
			public bool CanExecute(object parameter) { return true; }
			public void Execute(object parameter) { mAction(); }
		}

		/// <summary>The words the user chose to ignore in this control.</summary>
		private class SpellingIgnoreList : IIgnoreList
		{
			private readonly HashSet<string> mWords = new HashSet<string>();
			public void Add(string word) { mWords.Add(word); }
			/// <summary>
			/// The start and end positions are ignored, so a word added for one place is then
			/// ignored everywhere in this control, unlike the DevExpress ignore list, where an
			/// entry added with its positions covers only that occurrence.
			/// </summary>
			public void Add(XtraSpellChecker.Parser.Position start, XtraSpellChecker.Parser.Position end, string word) { mWords.Add(word); }
			public bool Contains(string word) { return mWords.Contains(word); }
		}

		#endregion

		#region Keyboard and editing

		/// <summary>Keys the keyboard handler knows run its commands, after the word before the caret is autocorrected.</summary>
		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			base.OnPreviewKeyDown(e);
			if (e.Handled || e.OriginalSource == this) return;
			var key = (Forms.Keys)KeyInterop.VirtualKeyFromKey(e.Key == Key.System ? e.SystemKey : e.Key);
			Forms.Keys modifiers = Forms.Keys.None;
			if ((Keyboard.Modifiers & ModifierKeys.Control) != 0) modifiers |= Forms.Keys.Control;
			if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0) modifiers |= Forms.Keys.Shift;
			if ((Keyboard.Modifiers & ModifierKeys.Alt) != 0) modifiers |= Forms.Keys.Alt;
			RichEditCommandId id;
			if (!InnerControl.KeyboardHandler.TryGetCommand(key, modifiers, out id)) return;
			Utils.Commands.Command command = InnerControl.KeyboardHandler.CreateHandlerCommand(id);
			if (command == null || !command.CanExecute()) return;
			e.Handled = true;
			mScrollToCaret = true;
			if ((id == RichEditCommandId.EnterKey || id == RichEditCommandId.TabKey) && !ReadOnly && Document.Selection.Length == 0)
			{
				Document.BeginUpdate();
				try { Document.Selection = Document.CreateRange(AutoCorrect(Document.Selection.Start.ToInt()), 0); }
				finally { Document.EndUpdate(); }
			}
			command.Execute();
		}

		protected override void OnPreviewTextInput(TextCompositionEventArgs e)
		{
			base.OnPreviewTextInput(e);
			if (e.Handled || e.OriginalSource == this) return;
			e.Handled = true;
			string text = new string(e.Text.Where(c => c >= ' ').ToArray());
			if (ReadOnly || text.Length == 0) return;
			mScrollToCaret = true;
			Document.BeginUpdate();
			try
			{
				DocumentRange selection = Document.Selection;
				int start = selection.Start.ToInt();
				if (selection.Length > 0) Document.Delete(selection);
				if (!char.IsLetterOrDigit(text[0]) && text[0] != '\'') start = AutoCorrect(start);
				Document.InsertText(Document.CreatePosition(start), text);
				Document.Selection = Document.CreateRange(start + text.Length, 0);
				mTypedAt = start + text.Length;
			}
			finally { Document.EndUpdate(); }
		}

		/// <summary>Replaces the word ending at a position by its autocorrect entry; returns the position after it.</summary>
		private int AutoCorrect(int pos)
		{
			var service = InnerControl.GetService<XtraRichEdit.Services.IAutoCorrectService>() as XtraRichEdit.Services.AutoCorrectService;
			if (service == null || !Options.AutoCorrect.ReplaceTextAsYouType) return pos;
			int offset;
			NativeParagraph paragraph = Document.mParagraphs[Document.Locate(pos, out offset)];
			string text = string.Concat(paragraph.mRuns.Select(r => r.Text)).Substring(0, offset);
			int start = offset;
			while (start > 0 && !char.IsWhiteSpace(text[start - 1])) start--;
			for (int from = start; from < offset && (from == start || !char.IsLetterOrDigit(text[from - 1])); from++)
			{
				string word = text.Substring(from, offset - from);
				foreach (KeyValuePair<string, string> entry in service.Table)
				{
					if (entry.Key != word) continue;
					Document.Replace(Document.CreateRange(pos - word.Length, word.Length), entry.Value ?? "");
					return pos - word.Length + (entry.Value ?? "").Length;
				}
			}
			return pos;
		}

		private static readonly RoutedCommand[] EditCommands =
		{
			EditingCommands.Backspace, EditingCommands.Delete, EditingCommands.DeletePreviousWord, EditingCommands.DeleteNextWord,
			EditingCommands.EnterParagraphBreak, EditingCommands.EnterLineBreak, EditingCommands.TabForward, EditingCommands.TabBackward,
		};

		/// <summary>The box moves the caret and selects itself; it changes no text.</summary>
		private static bool IsBoxCommand(RoutedCommand command)
		{
			return command.OwnerType == typeof(EditingCommands) && (command.Name.StartsWith("Move", StringComparison.Ordinal) || command.Name.StartsWith("Select", StringComparison.Ordinal));
		}

		/// <summary>Clipboard and undo commands the control does itself when no host takes them.</summary>
		private Action OwnCommand(RoutedCommand command)
		{
			Func<RichEditCommandId, Action> run = id => () => GetService<XtraRichEdit.Services.IRichEditCommandFactoryService>().CreateCommand(id).Execute();
			if (command == ApplicationCommands.Copy) return run(RichEditCommandId.CopySelection);
			if (command == ApplicationCommands.Cut) return run(RichEditCommandId.CutSelection);
			if (command == ApplicationCommands.Paste) return run(RichEditCommandId.PasteSelection);
			if (command == ApplicationCommands.Undo) return () => { if (!ReadOnly) Undo(); };
			if (command == ApplicationCommands.Redo) return () => { if (!ReadOnly) Redo(); };
			return null;
		}

		/// <summary>Text-changing commands aimed at the box are done on the document; other commands go to the control's hosts.</summary>
		private void OnPreviewCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			var command = e.Command as RoutedCommand;
			if (e.OriginalSource != mBox || command == null || IsBoxCommand(command)) return;
			e.CanExecute = EditCommands.Contains(command) ? !ReadOnly : command.CanExecute(e.Parameter, this) || OwnCommand(command) != null;
			e.Handled = true;
		}

		private void OnPreviewExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			var command = e.Command as RoutedCommand;
			if (e.OriginalSource != mBox || command == null || IsBoxCommand(command)) return;
			e.Handled = true;
			mScrollToCaret = true;
			if (EditCommands.Contains(command)) { if (!ReadOnly) Edit(command); }
			else if (command.CanExecute(e.Parameter, this)) command.Execute(e.Parameter, this);
			else if (OwnCommand(command) != null) OwnCommand(command)();
		}

		private void Edit(RoutedCommand command)
		{
			if (command == EditingCommands.EnterParagraphBreak || command == EditingCommands.EnterLineBreak || command == EditingCommands.TabForward)
			{
				Utils.Commands.Command key = InnerControl.KeyboardHandler.CreateHandlerCommand(command == EditingCommands.TabForward ? RichEditCommandId.TabKey : RichEditCommandId.EnterKey);
				if (key != null) key.Execute();
				return;
			}
			if (command == EditingCommands.TabBackward) { GetService<XtraRichEdit.Services.IRichEditCommandFactoryService>().CreateCommand(RichEditCommandId.DecreaseIndent).Execute(); return; }
			DocumentRange selection = Document.Selection;
			int start = selection.Start.ToInt(), end = selection.End.ToInt();
			if (start == end)
			{
				bool back = command == EditingCommands.Backspace || command == EditingCommands.DeletePreviousWord;
				bool word = command == EditingCommands.DeletePreviousWord || command == EditingCommands.DeleteNextWord;
				int offset;
				int index = Document.Locate(start, out offset);
				NativeParagraph paragraph = Document.mParagraphs[index];
				string text = string.Concat(paragraph.mRuns.Select(r => r.Text));
				// A paragraph mark is joined only inside one cell, or outside tables.
				if (back && offset == 0) { if (index == 0 || Document.mParagraphs[index - 1].mCell != paragraph.mCell) return; start--; }
				else if (!back && offset == text.Length) { if (index + 1 >= Document.mParagraphs.Count || Document.mParagraphs[index + 1].mCell != paragraph.mCell) return; end++; }
				else if (back) { int i = offset - 1; if (word) { while (i > 0 && char.IsWhiteSpace(text[i])) i--; while (i > 0 && !char.IsWhiteSpace(text[i - 1])) i--; } start -= offset - i; }
				else { int i = offset + 1; if (word) { while (i < text.Length && !char.IsWhiteSpace(text[i])) i++; while (i < text.Length && char.IsWhiteSpace(text[i])) i++; } end += i - offset; }
			}
			Document.BeginUpdate();
			try
			{
				Document.Delete(Document.CreateRange(start, end - start));
				Document.Selection = Document.CreateRange(start, 0);
			}
			finally { Document.EndUpdate(); }
		}

		#endregion

		#region Mouse

		/// <summary>A click on a picture selects it.</summary>
		protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnPreviewMouseLeftButtonDown(e);
			if (e.Handled || e.OriginalSource == this) return;
			Point point = e.GetPosition(mBox);
			TextPointer at = mBox.GetPositionFromPoint(point, true);
			if (at == null) return;
			foreach (LogicalDirection direction in new[] { LogicalDirection.Forward, LogicalDirection.Backward })
			{
				var container = at.GetAdjacentElement(direction) as InlineUIContainer;
				if (container == null || container.Child == null || !new Rect(container.Child.TranslatePoint(new Point(), mBox), container.Child.RenderSize).Contains(point)) continue;
				mBox.Focus();
				mBox.Selection.Select(container.ElementStart, container.ElementEnd);
				e.Handled = true;
				return;
			}
		}

		/// <summary>A right click outside the selection moves the caret there; then the control's popup menu is asked for.</summary>
		protected override void OnPreviewMouseRightButtonUp(MouseButtonEventArgs e)
		{
			base.OnPreviewMouseRightButtonUp(e);
			if (e.Handled || e.OriginalSource == this) return;
			e.Handled = true;
			TextPointer at = mBox.GetPositionFromPoint(e.GetPosition(mBox), true);
			if (at != null)
			{
				int pos = mView.ToPosition(at);
				DocumentRange selection = Document.Selection;
				if (pos < selection.Start.ToInt() || pos > selection.End.ToInt()) Document.Selection = Document.CreateRange(pos, 0);
			}
			OnPopupMenu(e.GetPosition(this));
		}

		/// <summary>A drop goes to the inner control at the drop point (the box does not take it).</summary>
		protected override void OnPreviewDrop(DragEventArgs e)
		{
			base.OnPreviewDrop(e);
			if (e.Handled || e.OriginalSource == this) return;
			e.Handled = true;
			TextPointer at = mBox.GetPositionFromPoint(e.GetPosition(mBox), true);
			if (at != null) Document.Selection = Document.CreateRange(mView.ToPosition(at), 0);
			Point screen = PointToScreen(e.GetPosition(this));
			var args = new Forms.DragEventArgs(new DropData(e.Data), (int)e.KeyStates, (int)screen.X, (int)screen.Y, (Forms.DragDropEffects)e.AllowedEffects, Forms.DragDropEffects.None);
			InnerControl.RaiseDragDrop(args);
			e.Effects = (DragDropEffects)args.Effect;
		}

		/// <summary>The dropped data as the inner control's handlers read it.</summary>
		private class DropData : Forms.IDataObject
		{
			private readonly IDataObject mData;
			public DropData(IDataObject data) { mData = data; }
			public object GetData(string format, bool autoConvert) { return mData.GetData(format, autoConvert); }
			public object GetData(string format) { return mData.GetData(format); }
			public object GetData(Type format) { return mData.GetData(format); }
			public void SetData(string format, bool autoConvert, object data) { mData.SetData(format, data, autoConvert); }
			public void SetData(string format, object data) { mData.SetData(format, data); }
			public void SetData(Type format, object data) { mData.SetData(format, data); }
			public void SetData(object data) { mData.SetData(data); }
			public bool GetDataPresent(string format, bool autoConvert) { return mData.GetDataPresent(format, autoConvert); }
			public bool GetDataPresent(string format) { return mData.GetDataPresent(format); }
			public bool GetDataPresent(Type format) { return mData.GetDataPresent(format); }
			public string[] GetFormats(bool autoConvert) { return mData.GetFormats(autoConvert); }
			public string[] GetFormats() { return mData.GetFormats(); }
		}

		#endregion
	}
}
