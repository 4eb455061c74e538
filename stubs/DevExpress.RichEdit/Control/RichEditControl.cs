/*
 * Stand-in for the DevExpress WPF rich-text editor (Xpf.RichEdit.RichEditControl and the inner
 * control, views, options, services and the DevExpress.XtraRichEdit enums it uses). It is a plain
 * WPF control that holds a document (XtraRichEdit.API.Native.Document) and offers the members
 * the program calls; no layout or rendering engine is rebuilt: the document is shown and edited
 * in a WPF RichTextBox (RichEditControl.Editing.cs, DocumentView.cs).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Internal;
using DevExpress.XtraRichEdit.Model;

namespace DevExpress.XtraRichEdit
{
	/// <summary>
	/// Imitates the DevExpress WPF rich-text editor with a plain WPF control over an API document.
	/// Views, options and the command factory are plain objects, and the layout queries give fixed
	/// or empty answers.
	/// </summary>
	public enum DocumentFormat { Undefined, PlainText, Rtf, Html, OpenXml, Mht, WordML, OpenDocument, Doc, ePub }
	public enum DocumentUnit { Document }
	public enum DocumentCapability { Default, Disabled, Hidden }
	public enum RichEditViewType { Simple, Draft, PrintLayout }
	public enum RichEditRulerVisibility { Auto, Visible, Hidden }
	public enum RichEditScrollbarVisibility { Auto, Hidden }
	public enum RichEditTableGridLinesVisibility { Auto, Visible, Hidden }

	public interface IRichEditControl
	{
		InnerRichEditControl InnerControl { get; }
	}

	public interface IThreadSyncService
	{
	}

	public interface IDocumentLayoutService
	{
	}

	public class RichEditView
	{
		internal RichEditView(IRichEditControl control) { Control = control; CaretPosition = new Layout.CaretPosition(this as PrintLayoutView); }
		public IRichEditControl Control { get; private set; }
		private float mZoomFactor = 1.0f;
		public float ZoomFactor
		{
			get { return mZoomFactor; }
			set { if (mZoomFactor == value) return; mZoomFactor = value; var c = Control as Xpf.RichEdit.RichEditControl; if (c != null && c.ActiveView == this) c.RaiseZoomChanged(); }
		}
		internal Layout.CaretPosition CaretPosition { get; private set; }
	}

	public class PageBasedRichEditView : RichEditView
	{
		internal PageBasedRichEditView(IRichEditControl control) : base(control) { }
		/// <summary>
		/// Fixed at 0 and 1 in this stub, whereas the DevExpress view reports the page on screen
		/// and the page count of the laid-out document.
		/// </summary>
		public int? CurrentPageIndex { get { return 0; } }
		public int? PageCount { get { return 1; } }
	}

	public class PrintLayoutView : PageBasedRichEditView
	{
		internal PrintLayoutView(IRichEditControl control) : base(control) { }
	}

	public class AutoCorrectOptions
	{
		public bool CorrectTwoInitialCapitals { get; set; }
		public bool DetectUrls { get; set; }
		public bool ReplaceTextAsYouType { get; set; }
		public bool UseSpellCheckerSuggestions { get; set; }
	}

	public class BehaviorOptions
	{
		public DocumentCapability CreateNew { get; set; }
		public DocumentCapability Open { get; set; }
		public DocumentCapability Printing { get; set; }
		public DocumentCapability Save { get; set; }
		public DocumentCapability SaveAs { get; set; }
		public DocumentCapability ShowPopupMenu { get; set; }
	}

	public class DocumentCapabilitiesOptions
	{
		private DocumentCapability mUndo;
		internal Action<DocumentCapability> UndoChanged;
		public DocumentCapability HeadersFooters { get; set; }
		/// <summary>Undo; Disabled (or Hidden) stops the history recording.</summary>
		public DocumentCapability Undo { get { return mUndo; } set { mUndo = value; if (UndoChanged != null) UndoChanged(value); } }
		public DocumentCapability InlinePictures { get; set; }
	}

	public class RulerOptions
	{
		public RichEditRulerVisibility Visibility { get; set; }
	}

	public class TableOptions
	{
		public RichEditTableGridLinesVisibility GridLines { get; set; }
	}

	public class RichEditControlOptions
	{
		public AutoCorrectOptions AutoCorrect { get; } = new AutoCorrectOptions();
		public BehaviorOptions Behavior { get; } = new BehaviorOptions();
		public DocumentCapabilitiesOptions DocumentCapabilities { get; } = new DocumentCapabilitiesOptions();
		public RulerOptions HorizontalRuler { get; } = new RulerOptions();
		public RulerOptions VerticalRuler { get; } = new RulerOptions();
		public TableOptions TableOptions { get; } = new TableOptions();
	}
}

namespace DevExpress.Xpf.RichEdit
{
	public enum RefreshAction { AllDocument, Selection }

	public class RichEditDocumentContent
	{
	}

	public class CacheElement
	{
		public PageInfo Page { get; } = new PageInfo();
		public class PageInfo { public System.Drawing.Rectangle ClientBounds { get; set; } }
	}

	public class BaseFloatingContainer
	{
		public static readonly DependencyProperty ContentProperty = DependencyProperty.RegisterAttached("Content", typeof(object), typeof(BaseFloatingContainer));
	}

	public static class ThemeManager
	{
		/// <summary>
		/// Does nothing in this stub, whereas DevExpress applies the named theme to the target
		/// element.
		/// </summary>
		public static void SetThemeName(DependencyObject target, string name) { }
	}

	/// <summary>The WPF rich-text control: holds a document and the editing services.</summary>
	public partial class RichEditControl : Control, IRichEditControl, IDisposable
	{
		private InnerRichEditControl mInnerControl;
		private readonly Dictionary<Type, object> mServices = new Dictionary<Type, object>();
		private RichEditViewType mActiveViewType = RichEditViewType.PrintLayout;
		private PageBasedRichEditView mActiveView;
		private bool mModified;
		private int mUpdateCount;

		public RichEditControl()
		{
			mInnerControl = CreateInnerControl();
			mInnerControl.Document.ContentChanged += (s, e) => { Modified = true; OnContentChanged(null, null); if (ContentChanged != null) ContentChanged(this, EventArgs.Empty); };
			AddServicesPlatformSpecific();
			mActiveView = new Views.XpfPrintLayoutView(this);
			Options.DocumentCapabilities.UndoChanged = value => { Document.History.Enabled = value != DocumentCapability.Disabled && value != DocumentCapability.Hidden; if (!Document.History.Enabled) Document.History.Clear(); };
			InitializeView();
		}

		protected virtual InnerRichEditControl CreateInnerControl() { return new InnerRichEditControl(this); }

		protected virtual void AddServicesPlatformSpecific()
		{
			if (!mServices.ContainsKey(typeof(XtraRichEdit.Services.IRichEditCommandFactoryService)))
				AddService(typeof(XtraRichEdit.Services.IRichEditCommandFactoryService), new XpfRichEditCommandFactoryService(this));
		}

		public InnerRichEditControl InnerControl { get { return mInnerControl; } }
		public Document Document { get { return mInnerControl.Document; } }
		public RichEditControlOptions Options { get; } = new RichEditControlOptions();
		public PageBasedRichEditView ActiveView { get { return mActiveView; } }

		public RichEditViewType ActiveViewType
		{
			get { return mActiveViewType; }
			set
			{
				if (mActiveViewType == value) return;
				mActiveViewType = value;
				mActiveView = value == RichEditViewType.PrintLayout ? new Views.XpfPrintLayoutView(this) : value == RichEditViewType.Draft ? (PageBasedRichEditView)new Views.XpfDraftView(this) : new Views.XpfSimpleView(this);
				if (ActiveViewChanged != null) ActiveViewChanged(this, EventArgs.Empty);
			}
		}

		public bool ReadOnly { get; set; }
		public bool Modified
		{
			get { return mModified; }
			set { if (mModified != value) { mModified = value; if (ModifiedChanged != null) ModifiedChanged(this, EventArgs.Empty); } }
		}
		public bool IsDisposed { get; private set; }
		public bool IsUpdateLocked { get { return mUpdateCount > 0; } }
		public bool CanUndo { get { return Document.History.CanUndo; } }
		public bool CanRedo { get { return Document.History.CanRedo; } }
		public RichEditScrollbarVisibility HorizontalScrollBarVisibility { get; set; }
		public ScrollBar HorizontalScrollBar { get { return null; } }
		public ScrollBar VerticalScrollBar { get { return null; } }
		public FrameworkElement HorizontalRuler { get { return null; } }
		public FrameworkElement VerticalRuler { get { return null; } }
		public Panel Surface { get { return null; } }

		public event EventHandler ContentChanged;
		public event EventHandler ModifiedChanged;
		public event EventHandler ActiveViewChanged;
		public event EventHandler ZoomChanged;

		public void AddService(Type serviceType, object service) { mServices[serviceType] = service; }
		public T GetService<T>() where T : class { object s; return mServices.TryGetValue(typeof(T), out s) ? s as T : mInnerControl.GetService<T>(); }

		public virtual void CreateNewDocument() { mInnerControl.CreateNewDocument(); Modified = false; }

		public virtual void LoadDocument(Stream stream, DevExpress.XtraRichEdit.DocumentFormat documentFormat) { mInnerControl.LoadDocument(stream, documentFormat, null); Modified = false; }

		public void SaveDocument(Stream stream, DevExpress.XtraRichEdit.DocumentFormat documentFormat) { Document.SaveDocument(stream, documentFormat); }

		public void BeginUpdate() { mUpdateCount++; Document.BeginUpdate(); }
		public void EndUpdate() { if (mUpdateCount > 0) mUpdateCount--; Document.EndUpdate(); }
		/// <summary>Undo and redo restore the whole document; the caret stays where it was.</summary>
		public void Undo() { int caret = Document.Selection.Start.ToInt(); Document.History.Undo(); Document.CaretPosition = Document.CreatePosition(caret); }
		public void Redo() { int caret = Document.Selection.Start.ToInt(); Document.History.Redo(); Document.CaretPosition = Document.CreatePosition(caret); }
		public void ClearUndo() { Document.History.Clear(); }
		/// <summary>
		/// Does nothing in this stub, whereas DevExpress redraws the requested part of the view.
		/// </summary>
		public void RefreshView(RefreshAction action) { }
		/// <summary>
		/// Gives an empty rectangle for any position in this stub, whereas DevExpress returns the
		/// laid-out bounds of that position.
		/// </summary>
		public System.Drawing.Rectangle GetLayoutPhysicalBoundsFromPosition(DocumentPosition position) { return System.Drawing.Rectangle.Empty; }
		/// <summary>Scrolls the view so the caret shows.</summary>
		public void ScrollToCaret()
		{
			Rect caret = mBox.CaretPosition.GetCharacterRect(LogicalDirection.Forward);
			if (caret.Bottom > mBox.ViewportHeight) mBox.ScrollToVerticalOffset(mBox.VerticalOffset + caret.Bottom - mBox.ViewportHeight);
			else if (caret.Top < 0) mBox.ScrollToVerticalOffset(mBox.VerticalOffset + caret.Top);
		}

		protected virtual void OnPopupMenu(Point point) { }
		protected virtual void OnContentChanged(RichEditDocumentContent oldValue, RichEditDocumentContent newValue) { }

		internal void RaiseZoomChanged() { ApplyZoom(); if (ZoomChanged != null) ZoomChanged(this, EventArgs.Empty); }

		/// <summary>
		/// Only sets the flag in this stub, whereas DevExpress also releases the control's
		/// resources.
		/// </summary>
		public void Dispose() { IsDisposed = true; }
	}

	public class XpfRichEditCommandFactoryService : XtraRichEdit.Services.IRichEditCommandFactoryService
	{
		private readonly XtraRichEdit.Services.Implementation.RichEditCommandConstructorTable mTable = new XtraRichEdit.Services.Implementation.RichEditCommandConstructorTable();
		private bool mPopulated;
		protected RichEditControl Control { get; private set; }

		public XpfRichEditCommandFactoryService(RichEditControl control) { Control = control; }

		protected virtual void PopulateConstructorTable(XtraRichEdit.Services.Implementation.RichEditCommandConstructorTable table) { }

		protected void AddCommandConstructor(XtraRichEdit.Services.Implementation.RichEditCommandConstructorTable table, XtraRichEdit.Commands.RichEditCommandId id, Type commandType)
		{
			table.Add(id, commandType);
		}

		public XtraRichEdit.Commands.RichEditCommand CreateCommand(XtraRichEdit.Commands.RichEditCommandId id)
		{
			if (!mPopulated) { mPopulated = true; PopulateConstructorTable(mTable); }
			Type type = mTable.Get(id);
			if (type != null) return (XtraRichEdit.Commands.RichEditCommand)Activator.CreateInstance(type, new object[] { Control });
			return new XtraRichEdit.Commands.RichEditCommand(Control, id);
		}
	}
}

namespace DevExpress.Xpf.RichEdit.Views
{
	public class XpfPrintLayoutView : PrintLayoutView
	{
		internal XpfPrintLayoutView(IRichEditControl control) : base(control) { }
		public ViewAdapter Adapter { get; } = new ViewAdapter();
		public class ViewAdapter { public Dictionary<int, CacheElement> PageElementCache { get; } = new Dictionary<int, CacheElement>(); }
	}

	public class XpfDraftView : PageBasedRichEditView
	{
		internal XpfDraftView(IRichEditControl control) : base(control) { }
		public Thickness Padding { get; set; }
	}

	public class XpfSimpleView : PageBasedRichEditView
	{
		internal XpfSimpleView(IRichEditControl control) : base(control) { }
		public Thickness Padding { get; set; }
	}
}

namespace DevExpress.Xpf.Core
{
	public interface ILogicalOwner
	{
		void AddChild(object child);
		void RemoveChild(object child);
	}

	public class DialogControl : ContentControl
	{
		public DependencyObject DialogContent { get; set; }
	}

	public class FloatingWindowContainer : ContentControl
	{
	}
}
