/*
 * Stand-in for the DevExpress rich-text editor commands (XtraRichEdit.Commands, Utils.Commands,
 * the command factory and keyboard handler services). Commands act on the control's document
 * selection through the document API; the ones the program subclasses keep their virtual steps.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.Utils.Commands;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Model;

namespace DevExpress.Utils
{
	/// <summary>
	/// Defines the editor's command classes. Each command carries a name-based id, and
	/// RichEditCommand runs only when the control is not read-only. Its ExecuteCore passes the id
	/// to BuiltIn.Run, which edits the document selection and then reports the change. Subclasses
	/// change what runs by overriding their virtual steps: ExecuteCore, CreateCommands, ModifyModel
	/// and ForceExecute. The value commands read and write one character property of the selection
	/// through a value-based UI state. DefaultBoolean here has only True and False, without the
	/// Default member that DevExpress defines.
	/// </summary>
	public enum DefaultBoolean { True, False }

	public interface IConvertToInt<T>
	{
		int ToInt();
		T FromInt(int value);
	}
}

namespace DevExpress.Utils.Commands
{
	public interface ICommandUIState
	{
		bool Enabled { get; set; }
		bool Checked { get; set; }
	}

	public interface IValueBasedCommandUIState<T> : ICommandUIState
	{
		T Value { get; set; }
	}

	public class DefaultCommandUIState : ICommandUIState
	{
		public bool Enabled { get; set; } = true;
		public bool Checked { get; set; }
	}

	public class DefaultValueBasedCommandUIState<T> : DefaultCommandUIState, IValueBasedCommandUIState<T>
	{
		public T Value { get; set; }
	}

	public abstract class Command
	{
		public abstract void Execute();
		public abstract bool CanExecute();
		public virtual ICommandUIState CreateDefaultCommandUIState() { return new DefaultCommandUIState(); }
		public virtual void UpdateUIState(ICommandUIState state) { state.Enabled = CanExecute(); }
		public virtual void ForceExecute(ICommandUIState state) { Execute(); }
	}
}

namespace DevExpress.Utils.KeyboardHandler
{
	public interface IKeyHashProvider
	{
	}
}

namespace DevExpress.Utils.Menu
{
	public interface IDXMenuItemBase<T>
	{
		bool BeginGroup { get; set; }
	}

	public interface IDXPopupMenu<T>
	{
		string Caption { get; set; }
		T Id { get; set; }
		int ItemsCount { get; }
		bool Visible { get; set; }
		bool BeginGroup { get; set; }
		void AddItem(IDXMenuItemBase<T> item);
	}
}

namespace DevExpress.XtraRichEdit.Commands
{
	/// <summary>Identifies an editor command.</summary>
	public struct RichEditCommandId : IEquatable<RichEditCommandId>
	{
		private readonly string mName;
		private RichEditCommandId(string name) { mName = name; }
		public bool Equals(RichEditCommandId other) { return mName == other.mName; }
		public override bool Equals(object obj) { return obj is RichEditCommandId && Equals((RichEditCommandId)obj); }
		public override int GetHashCode() { return mName == null ? 0 : mName.GetHashCode(); }
		public override string ToString() { return mName; }
		public static bool operator ==(RichEditCommandId a, RichEditCommandId b) { return a.Equals(b); }
		public static bool operator !=(RichEditCommandId a, RichEditCommandId b) { return !a.Equals(b); }

		public static readonly RichEditCommandId None = new RichEditCommandId("None");
		public static readonly RichEditCommandId EnterKey = new RichEditCommandId("EnterKey");
		public static readonly RichEditCommandId TabKey = new RichEditCommandId("TabKey");
		public static readonly RichEditCommandId CopySelection = new RichEditCommandId("CopySelection");
		public static readonly RichEditCommandId CutSelection = new RichEditCommandId("CutSelection");
		public static readonly RichEditCommandId PasteSelection = new RichEditCommandId("PasteSelection");
		public static readonly RichEditCommandId SelectAll = new RichEditCommandId("SelectAll");
		public static readonly RichEditCommandId DecreaseFontSize = new RichEditCommandId("DecreaseFontSize");
		public static readonly RichEditCommandId IncreaseFontSize = new RichEditCommandId("IncreaseFontSize");
		public static readonly RichEditCommandId DecreaseIndent = new RichEditCommandId("DecreaseIndent");
		public static readonly RichEditCommandId IncreaseIndent = new RichEditCommandId("IncreaseIndent");
		public static readonly RichEditCommandId InsertPageBreak = new RichEditCommandId("InsertPageBreak");
		public static readonly RichEditCommandId DeleteTable = new RichEditCommandId("DeleteTable");
		public static readonly RichEditCommandId DeleteTableColumns = new RichEditCommandId("DeleteTableColumns");
		public static readonly RichEditCommandId DeleteTableRows = new RichEditCommandId("DeleteTableRows");
		public static readonly RichEditCommandId InsertTableColumnToTheLeft = new RichEditCommandId("InsertTableColumnToTheLeft");
		public static readonly RichEditCommandId InsertTableColumnToTheRight = new RichEditCommandId("InsertTableColumnToTheRight");
		public static readonly RichEditCommandId InsertTableRowAbove = new RichEditCommandId("InsertTableRowAbove");
		public static readonly RichEditCommandId InsertTableRowBelow = new RichEditCommandId("InsertTableRowBelow");
		public static readonly RichEditCommandId MergeTableCells = new RichEditCommandId("MergeTableCells");
		public static readonly RichEditCommandId SplitTable = new RichEditCommandId("SplitTable");
		public static readonly RichEditCommandId SelectTable = new RichEditCommandId("SelectTable");
		public static readonly RichEditCommandId SelectTableCell = new RichEditCommandId("SelectTableCell");
		public static readonly RichEditCommandId SelectTableColumns = new RichEditCommandId("SelectTableColumns");
		public static readonly RichEditCommandId SelectTableRow = new RichEditCommandId("SelectTableRow");
		public static readonly RichEditCommandId ShowDeleteTableCellsForm = new RichEditCommandId("ShowDeleteTableCellsForm");
		public static readonly RichEditCommandId ShowSplitTableCellsForm = new RichEditCommandId("ShowSplitTableCellsForm");
		public static readonly RichEditCommandId MakeTextLowerCase = new RichEditCommandId("MakeTextLowerCase");
		public static readonly RichEditCommandId MakeTextUpperCase = new RichEditCommandId("MakeTextUpperCase");
		public static readonly RichEditCommandId ToggleTextCase = new RichEditCommandId("ToggleTextCase");
		public static readonly RichEditCommandId ToggleFontBold = new RichEditCommandId("ToggleFontBold");
		public static readonly RichEditCommandId ToggleFontItalic = new RichEditCommandId("ToggleFontItalic");
		public static readonly RichEditCommandId ToggleFontSubscript = new RichEditCommandId("ToggleFontSubscript");
		public static readonly RichEditCommandId ToggleFontSuperscript = new RichEditCommandId("ToggleFontSuperscript");
		public static readonly RichEditCommandId ToggleShowWhitespace = new RichEditCommandId("ToggleShowWhitespace");
		public static readonly RichEditCommandId ToggleTableCellsTopLeftAlignment = new RichEditCommandId("ToggleTableCellsTopLeftAlignment");
		public static readonly RichEditCommandId ToggleTableCellsTopCenterAlignment = new RichEditCommandId("ToggleTableCellsTopCenterAlignment");
		public static readonly RichEditCommandId ToggleTableCellsTopRightAlignment = new RichEditCommandId("ToggleTableCellsTopRightAlignment");
		public static readonly RichEditCommandId ToggleTableCellsMiddleLeftAlignment = new RichEditCommandId("ToggleTableCellsMiddleLeftAlignment");
		public static readonly RichEditCommandId ToggleTableCellsMiddleCenterAlignment = new RichEditCommandId("ToggleTableCellsMiddleCenterAlignment");
		public static readonly RichEditCommandId ToggleTableCellsMiddleRightAlignment = new RichEditCommandId("ToggleTableCellsMiddleRightAlignment");
		public static readonly RichEditCommandId ToggleTableCellsBottomLeftAlignment = new RichEditCommandId("ToggleTableCellsBottomLeftAlignment");
		public static readonly RichEditCommandId ToggleTableCellsBottomCenterAlignment = new RichEditCommandId("ToggleTableCellsBottomCenterAlignment");
		public static readonly RichEditCommandId ToggleTableCellsBottomRightAlignment = new RichEditCommandId("ToggleTableCellsBottomRightAlignment");
	}

	/// <summary>An editor command acting on the control's selection.</summary>
	public class RichEditCommand : Command
	{
		private readonly RichEditCommandId mId;

		public RichEditCommand(IRichEditControl control) : this(control, RichEditCommandId.None) { }

		internal RichEditCommand(IRichEditControl control, RichEditCommandId id) { Control = control; mId = id; }

		public IRichEditControl Control { get; private set; }
		protected DocumentModel DocumentModel { get { return Control.InnerControl.Model; } }
		protected Document Document { get { return Control.InnerControl.Document; } }
		protected PieceTable ActivePieceTable { get { return DocumentModel.MainPieceTable; } }
		protected Layout.CaretPosition CaretPosition { get { var c = Control as Xpf.RichEdit.RichEditControl; return c == null ? null : c.ActiveView.CaretPosition; } }

		public override bool CanExecute() { return Control != null && !Control.InnerControl.IsReadOnly; }
		public override void Execute() { if (CanExecute()) ExecuteCore(); }

		/// <summary>Enabled as CanExecute; toggles report whether the selection has their formatting.</summary>
		public override void UpdateUIState(ICommandUIState state)
		{
			state.Enabled = CanExecute();
			if (mId == RichEditCommandId.None) return;
			CharacterProperties properties = Document.BeginUpdateCharacters(Document.Selection);
			if (mId == RichEditCommandId.ToggleFontBold) state.Checked = properties.Bold == true;
			else if (mId == RichEditCommandId.ToggleFontItalic) state.Checked = properties.Italic == true;
			else if (mId == RichEditCommandId.ToggleFontSubscript) state.Checked = properties.Subscript == true;
			else if (mId == RichEditCommandId.ToggleFontSuperscript) state.Checked = properties.Superscript == true;
		}
		protected virtual void ExecuteCore() { BuiltIn.Run(mId, Document); }
	}

	public class MultiCommand : RichEditCommand
	{
		public MultiCommand(IRichEditControl control) : base(control) { }
		protected List<Command> Commands { get; } = new List<Command>();
		protected virtual void CreateCommands() { }
		/// <summary>Runs when one of its commands can (the hyperlink one runs only in a read-only control).</summary>
		public override bool CanExecute() { Commands.Clear(); CreateCommands(); return Commands.Any(c => c.CanExecute()); }
		/// <summary>
		/// Executes only the first command that can run, whereas DevExpress MultiCommand chooses
		/// between running the first available command and running all available ones through its
		/// execution mode.
		/// </summary>
		protected override void ExecuteCore()
		{
			Commands.Clear();
			CreateCommands();
			foreach (Command c in Commands) { if (c.CanExecute()) { c.Execute(); break; } }
		}
	}

	public class EnterKeyCommand : MultiCommand
	{
		public EnterKeyCommand(IRichEditControl control) : base(control) { }
		protected override void CreateCommands() { Commands.Add(new InsertParagraphCommand(Control)); }
	}

	public class OpenHyperlinkAtCaretPositionCommand : RichEditCommand
	{
		public OpenHyperlinkAtCaretPositionCommand(IRichEditControl control) : base(control) { }
		private Hyperlink LinkAtCaret
		{
			get
			{
				int caret = Document.CaretPosition.ToInt();
				return Document.mHyperlinks.FirstOrDefault(h => h.Range.Start.ToInt() < caret && h.Range.End.ToInt() > caret && !string.IsNullOrEmpty(h.NavigateUri));
			}
		}

		/// <summary>Runs only with the caret inside a link to an address, which it opens.</summary>
		public override bool CanExecute() { return Control != null && Control.InnerControl.IsReadOnly && LinkAtCaret != null; }
		protected override void ExecuteCore() { System.Diagnostics.Process.Start(LinkAtCaret.NavigateUri); }
	}

	public class InsertParagraphCommand : RichEditCommand
	{
		public InsertParagraphCommand(IRichEditControl control) : base(control) { }
		protected virtual RichEditCommand CreateInsertObjectCommand() { return new InsertParagraphCoreCommand(Control); }
		protected override void ExecuteCore() { CreateInsertObjectCommand().Execute(); }
	}

	public class InsertParagraphCoreCommand : RichEditCommand
	{
		public InsertParagraphCoreCommand(IRichEditControl control) : base(control) { }
		protected virtual void ModifyModel()
		{
			DocumentRange selection = Document.Selection;
			Document.Delete(selection);
			DocumentRange inserted = Document.InsertText(selection.Start, "\r");
			Document.Selection = Document.CreateRange(inserted.End, 0);
		}
		protected virtual void AfterUpdate() { }
		protected override void ExecuteCore()
		{
			DocumentModel.History.BeginTransaction();
			try { ModifyModel(); }
			finally { DocumentModel.History.EndTransaction(); }
			AfterUpdate();
		}
	}

	public class TabKeyCommand : RichEditCommand
	{
		public TabKeyCommand(IRichEditControl control) : base(control) { }
		protected virtual RichEditCommand CreateInsertTabCommand() { return new InsertTabCommand(Control); }
		protected virtual void ChangeIndent()
		{
			var properties = Document.BeginUpdateParagraphs(Document.Selection);
			properties.LeftIndent = (properties.LeftIndent ?? 0) + 150f;
			Document.EndUpdateParagraphs(properties);
		}
		protected override void ExecuteCore()
		{
			DocumentRange selection = Document.Selection;
			NativeParagraphHelper.ParagraphAt(Document, selection.Start, out int offset);
			if (selection.Length > 0 || offset == 0) ChangeIndent();
			else CreateInsertTabCommand().ForceExecute(CreateDefaultCommandUIState());
		}
	}

	internal static class NativeParagraphHelper
	{
		public static API.Native.Implementation.NativeParagraph ParagraphAt(Document document, DocumentPosition position, out int offset)
		{
			int index = document.Locate(position.ToInt(), out offset);
			return document.mParagraphs[index];
		}
	}

	public class InsertTabCommand : RichEditCommand
	{
		public InsertTabCommand(IRichEditControl control) : base(control) { }
		protected override void ExecuteCore()
		{
			DocumentRange inserted = Document.InsertText(Document.Selection.Start, "\t");
			Document.Selection = Document.CreateRange(inserted.End, 0);
		}
	}

	public class CreateTableParameters
	{
		public CreateTableParameters(int rowCount, int columnCount) { RowCount = rowCount; ColumnCount = columnCount; }
		public int RowCount { get; set; }
		public int ColumnCount { get; set; }
	}

	public class InsertTableCommand : RichEditCommand
	{
		public InsertTableCommand(IRichEditControl control) : base(control) { }
		/// <summary>
		/// Inserts a table of 2 rows and 5 columns at the selection start straight away; DevExpress
		/// shows the Insert Table dialog and takes the row and column counts from it.
		/// </summary>
		public override void ForceExecute(ICommandUIState state) { ShowInsertTableFormCallback(new CreateTableParameters(2, 5), state); }
		protected void ShowInsertTableFormCallback(CreateTableParameters parameters, ICommandUIState state)
		{
			Document.Tables.Add(Document.Selection.Start, parameters.RowCount, parameters.ColumnCount, AutoFitBehaviorType.AutoFitToWindow);
		}
	}

	public class ScrollToAbsoluteTopInvisibleHeightPositionCommand : RichEditCommand
	{
		public ScrollToAbsoluteTopInvisibleHeightPositionCommand(IRichEditControl control) : base(control) { }
		public long NewTopInvisibleHeight { get; set; }
		/// <summary>
		/// Does nothing, so setting NewTopInvisibleHeight scrolls no view, unlike DevExpress, which
		/// scrolls the document to that position.
		/// </summary>
		protected override void ExecuteCore() { }
	}

	public class ToggleTextCaseCommand : RichEditCommand
	{
		public ToggleTextCaseCommand(IRichEditControl control) : base(control, RichEditCommandId.ToggleTextCase) { }
	}

	/// <summary>Shows and sets one character property of the selection through a value-based UI state.</summary>
	public abstract class ChangeCharacterValueCommand<T> : RichEditCommand
	{
		protected ChangeCharacterValueCommand(IRichEditControl control) : base(control) { }
		/// <summary>Reads the property; false when the selection has no single value.</summary>
		protected abstract bool Read(CharacterProperties properties, out T value);
		protected abstract void Write(CharacterProperties properties, T value);
		public override ICommandUIState CreateDefaultCommandUIState() { return new DefaultValueBasedCommandUIState<T>(); }
		protected bool GetCurrentPropertyValue(out T value)
		{
			return Read(Document.BeginUpdateCharacters(Document.Selection), out value);
		}
		public override void UpdateUIState(ICommandUIState state)
		{
			state.Enabled = CanExecute();
			var s = state as IValueBasedCommandUIState<T>;
			T value;
			if (s != null && GetCurrentPropertyValue(out value)) s.Value = value;
		}
		public override void ForceExecute(ICommandUIState state)
		{
			var s = state as IValueBasedCommandUIState<T>;
			if (s == null) return;
			CharacterProperties properties = Document.BeginUpdateCharacters(Document.Selection);
			Write(properties, s.Value);
			Document.EndUpdateCharacters(properties);
		}
	}

	public class ChangeFontColorCommand : ChangeCharacterValueCommand<Color>
	{
		public ChangeFontColorCommand(IRichEditControl control) : base(control) { }
		protected override bool Read(CharacterProperties properties, out Color value)
		{
			Color? read = properties.ForeColor;
			value = read ?? Color.Empty;
			return read.HasValue;
		}
		protected override void Write(CharacterProperties properties, Color value) { properties.ForeColor = value; }
	}

	public class ChangeFontBackColorCommand : ChangeCharacterValueCommand<Color>
	{
		public ChangeFontBackColorCommand(IRichEditControl control) : base(control) { }
		protected override bool Read(CharacterProperties properties, out Color value)
		{
			Color? read = properties.BackColor;
			value = read ?? Color.Empty;
			return read.HasValue;
		}
		protected override void Write(CharacterProperties properties, Color value) { properties.BackColor = value; }
	}

	public class ChangeFontNameCommand : ChangeCharacterValueCommand<string>
	{
		public ChangeFontNameCommand(IRichEditControl control) : base(control) { }
		protected override bool Read(CharacterProperties properties, out string value)
		{
			value = properties.FontName;
			return value != null;
		}
		protected override void Write(CharacterProperties properties, string value) { properties.FontName = value; }
	}

	public class ChangeFontSizeCommand : RichEditCommand
	{
		public ChangeFontSizeCommand(IRichEditControl control) : base(control) { }
		public override ICommandUIState CreateDefaultCommandUIState() { return new DefaultValueBasedCommandUIState<int?>(); }
		public override void UpdateUIState(ICommandUIState state)
		{
			state.Enabled = CanExecute();
			var s = state as IValueBasedCommandUIState<int?>;
			float? size = Document.BeginUpdateCharacters(Document.Selection).FontSize;
			if (s != null) s.Value = size.HasValue ? (int?)(int)Math.Round(size.Value) : null;
		}
		public override void ForceExecute(ICommandUIState state)
		{
			var s = state as IValueBasedCommandUIState<int?>;
			if (s == null || !s.Value.HasValue) return;
			CharacterProperties properties = Document.BeginUpdateCharacters(Document.Selection);
			properties.FontSize = s.Value.Value;
			Document.EndUpdateCharacters(properties);
		}
	}

	public class ToggleFontUnderlineCommand : RichEditCommand
	{
		public ToggleFontUnderlineCommand(IRichEditControl control) : base(control) { }
		protected virtual Model.UnderlineType UnderlineType { get { return Model.UnderlineType.Single; } }
		public override ICommandUIState CreateDefaultCommandUIState() { return new DefaultCommandUIState(); }
		protected bool GetCurrentPropertyValue(out Model.UnderlineType value)
		{
			API.Native.UnderlineType? read = Document.BeginUpdateCharacters(Document.Selection).Underline;
			value = Model.UnderlineType.FromApi(read ?? API.Native.UnderlineType.None);
			return read.HasValue;
		}
		public override void UpdateUIState(ICommandUIState state)
		{
			state.Enabled = CanExecute();
			Model.UnderlineType value;
			state.Checked = GetCurrentPropertyValue(out value) && value == UnderlineType;
		}
		public override void ForceExecute(ICommandUIState state)
		{
			Model.UnderlineType value;
			bool on = GetCurrentPropertyValue(out value) && value == UnderlineType;
			CharacterProperties properties = Document.BeginUpdateCharacters(Document.Selection);
			properties.Underline = on ? API.Native.UnderlineType.None : UnderlineType.ToApi();
			Document.EndUpdateCharacters(properties);
		}
		protected override void ExecuteCore() { ForceExecute(CreateDefaultCommandUIState()); }
	}

	public class ToggleFontStrikeoutCommand : RichEditCommand
	{
		public ToggleFontStrikeoutCommand(IRichEditControl control) : base(control) { }
		protected virtual Model.StrikeoutType StrikeoutType { get { return Model.StrikeoutType.Single; } }
		public override ICommandUIState CreateDefaultCommandUIState() { return new DefaultCommandUIState(); }
		protected bool GetCurrentPropertyValue(out Model.StrikeoutType value)
		{
			API.Native.StrikeoutType? read = Document.BeginUpdateCharacters(Document.Selection).Strikeout;
			value = Model.StrikeoutType.FromApi(read ?? API.Native.StrikeoutType.None);
			return read.HasValue;
		}
		public override void UpdateUIState(ICommandUIState state)
		{
			state.Enabled = CanExecute();
			Model.StrikeoutType value;
			state.Checked = GetCurrentPropertyValue(out value) && value == StrikeoutType;
		}
		public override void ForceExecute(ICommandUIState state)
		{
			Model.StrikeoutType value;
			bool on = GetCurrentPropertyValue(out value) && value == StrikeoutType;
			CharacterProperties properties = Document.BeginUpdateCharacters(Document.Selection);
			properties.Strikeout = on ? API.Native.StrikeoutType.None : StrikeoutType.ToApi();
			Document.EndUpdateCharacters(properties);
		}
		protected override void ExecuteCore() { ForceExecute(CreateDefaultCommandUIState()); }
	}

	/// <summary>The editor's built-in commands, done on the document selection.</summary>
	internal static class BuiltIn
	{
		/// <summary>
		/// Copy, cut and paste here move only plain text through the WPF clipboard.
		/// IncreaseFontSize and DecreaseFontSize change the size by one point from a default of 12.
		/// DevExpress also copies rich formats, and it steps these two commands through its list of
		/// preset font sizes.
		/// </summary>
		public static void Run(RichEditCommandId id, Document document)
		{
			document.History.Record();
			DocumentRange selection = document.Selection;
			Func<CharacterProperties> chars = () => document.BeginUpdateCharacters(selection);
			if (id == RichEditCommandId.ToggleFontBold) { var p = chars(); p.Bold = !(p.Bold ?? false); }
			else if (id == RichEditCommandId.ToggleFontItalic) { var p = chars(); p.Italic = !(p.Italic ?? false); }
			else if (id == RichEditCommandId.ToggleFontSubscript) { var p = chars(); p.Subscript = !(p.Subscript ?? false); }
			else if (id == RichEditCommandId.ToggleFontSuperscript) { var p = chars(); p.Superscript = !(p.Superscript ?? false); }
			else if (id == RichEditCommandId.IncreaseFontSize) { var p = chars(); p.FontSize = (p.FontSize ?? 12f) + 1f; }
			else if (id == RichEditCommandId.DecreaseFontSize) { var p = chars(); p.FontSize = Math.Max(1f, (p.FontSize ?? 12f) - 1f); }
			else if (id == RichEditCommandId.IncreaseIndent || id == RichEditCommandId.DecreaseIndent)
			{
				var p = document.BeginUpdateParagraphs(selection);
				p.LeftIndent = Math.Max(0f, (p.LeftIndent ?? 0f) + (id == RichEditCommandId.IncreaseIndent ? 150f : -150f));
			}
			else if (id == RichEditCommandId.MakeTextUpperCase || id == RichEditCommandId.MakeTextLowerCase || id == RichEditCommandId.ToggleTextCase)
			{
				foreach (TextRun run in document.IsolateRuns(selection.Start.ToInt(), selection.End.ToInt()))
				{
					if (run.Image != null || run.Mark != FieldMark.None) continue;
					run.Text = id == RichEditCommandId.MakeTextUpperCase ? run.Text.ToUpperInvariant() : id == RichEditCommandId.MakeTextLowerCase ? run.Text.ToLowerInvariant()
						: new string(run.Text.Select(c => char.IsUpper(c) ? char.ToLowerInvariant(c) : char.ToUpperInvariant(c)).ToArray());
				}
				document.Changed();
			}
			else if (id == RichEditCommandId.SelectAll) document.Selection = document.Range;
			else if (id == RichEditCommandId.InsertPageBreak) document.InsertText(selection.Start, "\f");
			else if (id == RichEditCommandId.CutSelection) { System.Windows.Clipboard.SetText(document.GetText(selection)); document.Delete(selection); }
			else if (id == RichEditCommandId.CopySelection) System.Windows.Clipboard.SetText(document.GetText(selection));
			else if (id == RichEditCommandId.PasteSelection) { if (System.Windows.Clipboard.ContainsText()) { document.Delete(selection); document.InsertText(selection.Start, System.Windows.Clipboard.GetText()); } }
			else if (id == RichEditCommandId.DeleteTable || id == RichEditCommandId.SelectTable || id == RichEditCommandId.SelectTableRow || id == RichEditCommandId.DeleteTableRows
				|| id == RichEditCommandId.InsertTableRowAbove || id == RichEditCommandId.InsertTableRowBelow || id == RichEditCommandId.SelectTableCell)
			{
				API.Native.TableCell cell = document.GetTableCell(selection.Start);
				if (cell == null) return;
				if (id == RichEditCommandId.DeleteTable) document.Tables.Remove(cell.Table);
				else if (id == RichEditCommandId.SelectTable) document.Selection = cell.Table.Range;
				else if (id == RichEditCommandId.SelectTableRow) document.Selection = cell.Row.Range;
				else if (id == RichEditCommandId.SelectTableCell) document.Selection = cell.Range;
				else if (id == RichEditCommandId.DeleteTableRows) cell.Row.Delete();
				else if (id == RichEditCommandId.InsertTableRowAbove) cell.Table.Rows.InsertBefore(cell.Row.Index);
				else cell.Table.Rows.InsertAfter(cell.Row.Index);
			}
			else TableCommand(id, document, selection);
			document.Changed();
		}

		private static readonly RichEditCommandId[] CellAlignments =
		{
			RichEditCommandId.ToggleTableCellsTopLeftAlignment, RichEditCommandId.ToggleTableCellsTopCenterAlignment, RichEditCommandId.ToggleTableCellsTopRightAlignment,
			RichEditCommandId.ToggleTableCellsMiddleLeftAlignment, RichEditCommandId.ToggleTableCellsMiddleCenterAlignment, RichEditCommandId.ToggleTableCellsMiddleRightAlignment,
			RichEditCommandId.ToggleTableCellsBottomLeftAlignment, RichEditCommandId.ToggleTableCellsBottomCenterAlignment, RichEditCommandId.ToggleTableCellsBottomRightAlignment,
		};

		/// <summary>Column, merge, split and cell-alignment commands on the cells the selection touches.</summary>
		private static void TableCommand(RichEditCommandId id, Document document, DocumentRange selection)
		{
			int start = selection.Start.ToInt(), end = Math.Max(selection.End.ToInt(), start + 1);
			var cells = document.ParagraphsIn(start, end).Where(p => p.mCell != null).Select(p => p.mCell).Distinct().ToList();
			if (cells.Count == 0) return;
			API.Native.TableCell first = cells[0];
			API.Native.Table table = first.Table;
			int alignment = Array.IndexOf(CellAlignments, id);
			if (alignment >= 0)
			{
				foreach (API.Native.TableCell cell in cells)
				{
					cell.VerticalAlignment = alignment / 3 == 0 ? TableCellVerticalAlignment.Top : alignment / 3 == 1 ? TableCellVerticalAlignment.Center : TableCellVerticalAlignment.Bottom;
					ParagraphProperties p = document.BeginUpdateParagraphs(cell.Range);
					p.Alignment = alignment % 3 == 0 ? ParagraphAlignment.Left : alignment % 3 == 1 ? ParagraphAlignment.Center : ParagraphAlignment.Right;
					document.EndUpdateParagraphs(p);
				}
			}
			else if (id == RichEditCommandId.MergeTableCells)
			{
				foreach (var row in cells.GroupBy(c => c.mRow))
				{
					var ordered = row.OrderBy(c => c.Index).ToList();
					if (ordered.Count > 1) table.MergeCells(ordered[0], ordered[ordered.Count - 1]);
				}
			}
			else if (id == RichEditCommandId.InsertTableColumnToTheLeft || id == RichEditCommandId.InsertTableColumnToTheRight)
			{
				int column = id == RichEditCommandId.InsertTableColumnToTheLeft ? cells.Min(c => c.Index) : cells.Max(c => c.Index) + 1;
				foreach (API.Native.Implementation.NativeTableRow row in table.mRows)
				{
					int at = Math.Min(column, row.mCells.Count);
					API.Native.Implementation.NativeTableCell model = row.mCells[Math.Max(0, Math.Min(at, row.mCells.Count - 1))];
					var cell = new API.Native.Implementation.NativeTableCell(row);
					cell.CopyPropertiesFrom(model);
					cell.mColumnSpan = 1;
					API.Native.Implementation.NativeParagraph modelParagraph = document.mParagraphs.First(p => p.mCell == model);
					API.Native.Implementation.NativeParagraph paragraph = modelParagraph.CloneFormatting();
					paragraph.mCell = cell;
					int index = at < row.mCells.Count ? document.IndexOf(modelParagraph) : document.IndexOf(document.mParagraphs.Last(p => p.mCell == model)) + 1;
					int pos = document.ParagraphStart(Math.Min(index, document.mParagraphs.Count - 1));
					row.mCells.Insert(at, cell);
					TableCollection.InsertParagraphs(document, index, pos, new List<API.Native.Implementation.NativeParagraph> { paragraph });
				}
			}
			else if (id == RichEditCommandId.DeleteTableColumns)
			{
				var columns = new HashSet<int>(cells.Select(c => c.Index));
				foreach (API.Native.Implementation.NativeTableRow row in table.mRows.ToList())
					foreach (int column in columns.OrderByDescending(c => c))
						if (column < row.mCells.Count) { DocumentRange range = row.mCells[column].Range; row.mCells.RemoveAt(column); document.mParagraphs.RemoveAll(p => p.mCell != null && !row.mCells.Contains(p.mCell) && p.mCell.mRow == row); document.ShiftAfterDelete(range.Start.ToInt(), range.Length); }
				document.CleanTables();
			}
			else if (id == RichEditCommandId.SplitTable)
			{
				int rowIndex = first.mRow.Index;
				if (rowIndex == 0) return;
				var rest = new API.Native.Implementation.NativeTable(document);
				XtraRichEdit.Internal.DocumentContent.CopyTableProperties(table, rest);
				rest.mRows.AddRange(table.mRows.Skip(rowIndex));
				table.mRows.RemoveRange(rowIndex, table.mRows.Count - rowIndex);
				foreach (API.Native.TableRow row in rest.mRows) row.mTable = rest;
				document.mTables.Add(rest);
				int index = document.IndexOf(document.mParagraphs.First(p => p.mCell != null && p.mCell.mRow == rest.mRows[0]));
				var between = new API.Native.Implementation.NativeParagraph(document) { mStyle = document.ParagraphStyles.mItems.FirstOrDefault() };
				TableCollection.InsertParagraphs(document, index, document.ParagraphStart(index), new List<API.Native.Implementation.NativeParagraph> { between });
			}
		}
	}
}

namespace DevExpress.XtraRichEdit.Services
{
	public interface IRichEditCommandFactoryService
	{
		Commands.RichEditCommand CreateCommand(Commands.RichEditCommandId id);
	}

	public class AutoCorrectReplaceInfoCollection : List<KeyValuePair<string, string>>
	{
		public void Add(string replace, string with) { Add(new KeyValuePair<string, string>(replace, with)); }
	}

	public interface IAutoCorrectService
	{
		void SetReplaceTable(AutoCorrectReplaceInfoCollection replaceTable);
	}

	internal class AutoCorrectService : IAutoCorrectService
	{
		public AutoCorrectReplaceInfoCollection Table { get; private set; } = new AutoCorrectReplaceInfoCollection();
		public void SetReplaceTable(AutoCorrectReplaceInfoCollection replaceTable) { Table = replaceTable; }
	}
}

namespace DevExpress.XtraRichEdit.Services.Implementation
{
	public class RichEditCommandConstructorTable
	{
		private readonly Dictionary<Commands.RichEditCommandId, Type> mTable = new Dictionary<Commands.RichEditCommandId, Type>();
		public void Add(Commands.RichEditCommandId id, Type type) { mTable[id] = type; }
		public void Remove(Commands.RichEditCommandId id) { mTable.Remove(id); }
		public Type Get(Commands.RichEditCommandId id) { Type t; return mTable.TryGetValue(id, out t) ? t : null; }
	}
}
