/*
 * Shows the page position of whichever editor pane has keyboard focus, and pushes zoom, ruler and
 * layout changes to one editor or to a split pair. Assigning PrimaryEditor or SecondaryEditor
 * rebinds the Zoom or SecondaryZoom dependency property to that editor and moves the weak-event
 * subscriptions from the old editor to the new one. Every subscribed event arrives in
 * ReceiveWeakEvent. Zoom set from the slider or the primary editor's binding is written into both
 * editors, and editor zoom events flow back to the slider. The layout commands, the saved view
 * mode and copyPrimarySettingsToSecondarySettings all make the secondary pane take the primary's
 * view type, zoom and ruler. Dispose clears both editor properties, which runs the change
 * callbacks that remove every listener.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using DevExpress.XtraRichEdit;
using Ralbevio.LannoRex.Dna.UI.Commands;
using System.Diagnostics.CodeAnalysis;
using Ralbevio.LannoRex.Dna.UI.Properties;
using Ralbevio.LannoRex.Dna.UI.Controls;

namespace Ralbevio.LannoRex.Dna.UI {
	internal partial class DocumentStatusBar : ContentPane, IWeakEventListener, IDisposable {
		/// <summary>
		/// Saved layout choice read in LoadGlobalSettings; updateViewSetting maps 1 to draft, 0 to
		/// web, and any other value to print layout.
		/// </summary>
		private int mViewMode;

	#region Properties

		/// <summary>
		/// The reference editor whose zoom, view type and ruler the secondary follows; changing it
		/// runs OnPrimaryEditorChanged to move the bindings and listeners.
		/// </summary>
		public static readonly DependencyProperty PrimaryEditorProperty =
			DependencyProperty.Register("PrimaryEditor",
				typeof(DocumentEditor),
				typeof(DocumentStatusBar),
				new FrameworkPropertyMetadata(null, OnPrimaryEditorChanged));

		/// <summary>
		/// Copies the new primary's settings to an existing secondary first. It then detaches from
		/// the old editor before attaching to the new one, so the status bar never listens to two
		/// primaries at once. It ends by refreshing the page label, which also runs when the new
		/// value is null.
		/// </summary>
		private static void OnPrimaryEditorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			DocumentStatusBar t = (DocumentStatusBar)d;
			if (t.PrimaryEditor != null && t.SecondaryEditor != null) {
				copyPrimarySettingsToSecondarySettings(t);
			}

			if (e.OldValue != null) {
				DocumentEditor oldPrimaryEditor = (e.OldValue as DocumentEditor);
				// The binding lives on the status bar's own Zoom property, so it is cleared here
				// before a new binding to the incoming editor is set below.
				BindingOperations.ClearBinding(t, DocumentStatusBar.ZoomProperty);
				PageInfoChangedEventManager.RemoveListener(oldPrimaryEditor, t);
				FormatPainterStartedEventManager.RemoveListener(oldPrimaryEditor, t);
				FormatPainterStoppedEventManager.RemoveListener(oldPrimaryEditor, t);
				HighlightingStartedEventManager.RemoveListener(oldPrimaryEditor, t);
				HighlightingStoppedEventManager.RemoveListener(oldPrimaryEditor, t);
				ZoomChangedEventManager.RemoveListener(oldPrimaryEditor, t);
			}

			if (t.PrimaryEditor != null) {
				// One-way binding: the editor's Zoom drives the status bar's Zoom, whose change
				// callback writes the coerced value into both editors and refreshes the page
				// label.
				Binding b = new Binding("Zoom");
				b.Source = t.PrimaryEditor;
				b.Mode = BindingMode.OneWay;
				BindingOperations.SetBinding(t, DocumentStatusBar.ZoomProperty, b);
				// The slider works in percent while Zoom is a factor, so a primary Zoom of 1.25
				// puts the slider at 125.
				t.scaleSlider.Value = t.PrimaryEditor.Zoom * 100;
				// Applies the saved layout now that an editor exists; the execute methods called
				// from here return false and do nothing while PrimaryEditor is null.
				t.updateViewSetting();
				// The event managers hold this listener weakly, so the editors' events do not keep
				// the status bar alive.
				PageInfoChangedEventManager.AddListener(t.PrimaryEditor, t);
				FormatPainterStartedEventManager.AddListener(t.PrimaryEditor, t);
				FormatPainterStoppedEventManager.AddListener(t.PrimaryEditor, t);
				HighlightingStartedEventManager.AddListener(t.PrimaryEditor, t);
				HighlightingStoppedEventManager.AddListener(t.PrimaryEditor, t);
				ZoomChangedEventManager.AddListener(t.PrimaryEditor, t);
			}

			// With no editor at all, updatePageLocation leaves the label as it was.
			t.updatePageLocation();
		}

		public DocumentEditor PrimaryEditor {
			get { return (DocumentEditor)GetValue(DocumentStatusBar.PrimaryEditorProperty); }
			set { SetValue(DocumentStatusBar.PrimaryEditorProperty, value); }
		}

		/// <summary>
		/// Second pane of a split editor; it follows the primary's settings and also takes part in
		/// focus tracking for the page label.
		/// </summary>
		public static readonly DependencyProperty SecondaryEditorProperty =
			DependencyProperty.Register("SecondaryEditor",
				typeof(DocumentEditor),
				typeof(DocumentStatusBar),
				new FrameworkPropertyMetadata(null, OnSecondaryEditorChanged));

		/// <summary>
		/// Works like OnPrimaryEditorChanged. It also subscribes to focus events on the pane and on
		/// its inner Editor control so the page label can follow whichever pane holds keyboard
		/// focus. It registers for the pane's QueryIsSecondaryEditor requests as well.
		/// </summary>
		private static void OnSecondaryEditorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			DocumentStatusBar t = (DocumentStatusBar)d;
			if (t.PrimaryEditor != null && t.SecondaryEditor != null) {
				copyPrimarySettingsToSecondarySettings(t);
			}
			if (e.OldValue != null) {
				DocumentEditor oldSecondaryEditor = (e.OldValue as DocumentEditor);
				BindingOperations.ClearBinding(t, DocumentStatusBar.SecondaryZoomProperty);
				GotFocusEventManager.RemoveListener(oldSecondaryEditor, t);
				LostFocusEventManager.RemoveListener(oldSecondaryEditor, t);
				PageInfoChangedEventManager.RemoveListener(oldSecondaryEditor, t);
				GotFocusEventManager.RemoveListener(oldSecondaryEditor.Editor, t);
				LostFocusEventManager.RemoveListener(oldSecondaryEditor.Editor, t);
				FormatPainterStartedEventManager.RemoveListener(oldSecondaryEditor, t);
				FormatPainterStoppedEventManager.RemoveListener(oldSecondaryEditor, t);
				HighlightingStartedEventManager.RemoveListener(oldSecondaryEditor, t);
				HighlightingStoppedEventManager.RemoveListener(oldSecondaryEditor, t);
				QueryIsSecondaryEditorEventManager.RemoveListener(oldSecondaryEditor, t);
			}

			if (t.SecondaryEditor != null) {
				Binding b = new Binding("Zoom");
				b.Source = t.SecondaryEditor;
				b.Mode = BindingMode.OneWay;
				// The secondary pane's zoom is bound one-way into SecondaryZoom, whose callback
				// copies that pane's zoom mode and factor to the primary.
				BindingOperations.SetBinding(t, DocumentStatusBar.SecondaryZoomProperty, b);

				GotFocusEventManager.AddListener(t.SecondaryEditor, t);
				LostFocusEventManager.AddListener(t.SecondaryEditor, t);
				PageInfoChangedEventManager.AddListener(t.SecondaryEditor, t);
				// Focus events are taken from the inner Editor too, matching the two focus checks
				// that updatePageLocation makes for the secondary pane.
				GotFocusEventManager.AddListener(t.SecondaryEditor.Editor, t);
				LostFocusEventManager.AddListener(t.SecondaryEditor.Editor, t);
				FormatPainterStartedEventManager.AddListener(t.SecondaryEditor, t);
				FormatPainterStoppedEventManager.AddListener(t.SecondaryEditor, t);
				HighlightingStartedEventManager.AddListener(t.SecondaryEditor, t);
				HighlightingStoppedEventManager.AddListener(t.SecondaryEditor, t);
				// Lets the secondary editor learn that it is the secondary: its query event is
				// answered with true in ReceiveWeakEvent.
				QueryIsSecondaryEditorEventManager.AddListener(t.SecondaryEditor, t);
			}
			t.updatePageLocation();
		}

		public DocumentEditor SecondaryEditor {
			get { return (DocumentEditor)GetValue(DocumentStatusBar.SecondaryEditorProperty); }
			set { SetValue(DocumentStatusBar.SecondaryEditorProperty, value); }
		}

		/// <summary>
		/// Zoom as a factor, where 1.0 means 100 percent; CoerceZoom keeps it between 0.1 and 5,
		/// which is the slider's 10 to 500 percent range divided by 100.
		/// </summary>
		public static readonly DependencyProperty ZoomProperty =
			DependencyProperty.Register("Zoom",
				typeof(double),
				typeof(DocumentStatusBar),
				new FrameworkPropertyMetadata(1.0, OnZoomChanged, CoerceZoom));

		/// <summary>
		/// Clamps into [0.1, 5] before OnZoomChanged sees the value: 7 becomes 5, and 0.05 becomes
		/// 0.1.
		/// </summary>
		private static object CoerceZoom(DependencyObject d, object value) {
			return(Math.Max(0.1, Math.Min(5, (double)value)));
		}

		/// <summary>
		/// Applies the coerced factor to the editors. The primary is always set in percentage mode,
		/// and the secondary is given the mode the primary had before this call.
		/// </summary>
		private static void OnZoomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			DocumentStatusBar t = (DocumentStatusBar)d;

			// write zoom change to both editors
			if (t.PrimaryEditor != null) {
				# pragma warning disable 612,618
				ZoomMode mode;
				float factor;
				// The mode is read before the primary is switched so the secondary can receive it;
				// the factor read here is replaced on the next line.
				t.PrimaryEditor.GetZoomInfo(out mode, out factor);
				// For a Zoom of 1.5, both editors are set to 1.5f.
				factor = (float)t.Zoom;
				t.PrimaryEditor.SetZoomInfo(ZoomMode.Percentage, factor);
				if (t.SecondaryEditor != null) {
					t.SecondaryEditor.SetZoomInfo(mode, factor);
				}
				# pragma warning restore 612,618
			}
			// The label is refreshed even when no primary editor is attached.
			t.updatePageLocation();
		}

		public double Zoom {
			get { return (double)GetValue(DocumentStatusBar.ZoomProperty); }
			set { SetValue(DocumentStatusBar.ZoomProperty, value); }
		}

		/// <summary>
		/// Mirror of the secondary pane's zoom, fed by a one-way binding; it has no coercion, so
		/// any value the pane reports is accepted.
		/// </summary>
		public static DependencyProperty SecondaryZoomProperty =
			DependencyProperty.Register("SecondaryZoom",
				typeof(double),
				typeof(DocumentStatusBar),
				new FrameworkPropertyMetadata(1.0, OnSecondaryZoomChanged));

		/// <summary>
		/// Copies both mode and factor from the secondary to the primary, so zooming the second
		/// pane is reflected in the first; nothing is copied unless both editors exist.
		/// </summary>
		private static void OnSecondaryZoomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			DocumentStatusBar t = (DocumentStatusBar)d;
			if (t.PrimaryEditor != null && t.SecondaryEditor != null) {
				# pragma warning disable 612,618
				ZoomMode mode;
				float factor;
				t.SecondaryEditor.GetZoomInfo(out mode, out factor);
				t.PrimaryEditor.SetZoomInfo(mode, factor);
				# pragma warning restore 612,618
			}
			t.updatePageLocation();
		}

		/// <summary>
		/// Callers must make sure both editors are non-null. This copies ruler visibility, zoom
		/// mode and factor, and the active view type from primary to secondary, never the other
		/// way.
		/// </summary>
		private static void copyPrimarySettingsToSecondarySettings(DocumentStatusBar statusBar) {
			# pragma warning disable 612,618
			ZoomMode zoomMode;
			float zoomFactor;
			statusBar.PrimaryEditor.GetZoomInfo(out zoomMode, out zoomFactor);
			statusBar.SecondaryEditor.IsRulerVisible = statusBar.PrimaryEditor.IsRulerVisible;
			statusBar.SecondaryEditor.SetZoomInfo(zoomMode, zoomFactor);
			statusBar.SecondaryEditor.Editor.ActiveViewType = statusBar.PrimaryEditor.Editor.ActiveViewType;
			# pragma warning restore 612,618
		}

		/// <summary>
		/// Bound in XAML through BooleanToVisibilityConverter to show or collapse the three layout
		/// buttons; defaults to true.
		/// </summary>
		public static readonly DependencyProperty ShowViewButtonsProperty =
		DependencyProperty.Register("ShowViewButtons",
		typeof(bool),
		typeof(DocumentStatusBar),
		new FrameworkPropertyMetadata(true));

		public bool ShowViewButtons {
			get { return (bool)GetValue(DocumentStatusBar.ShowViewButtonsProperty); }
			set { SetValue(DocumentStatusBar.ShowViewButtonsProperty, value); }
		}


		#endregion // Properties

		/// <summary>
		/// InitializeComponent creates the named elements scaleSlider, btnLocation, locationItem
		/// and locationSeparator that the callbacks below use.
		/// </summary>
		public DocumentStatusBar() {
			InitializeComponent();
		}

		#region Overrides

		/// <summary>
		/// Restores the saved layout. If no primary editor is set yet, nothing is switched;
		/// OnPrimaryEditorChanged calls updateViewSetting again once an editor arrives.
		/// </summary>
		protected override void LoadGlobalSettings() {
			mViewMode = Settings.Default.DocumentEditor_ViewMode;
			updateViewSetting();
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		protected override void InitializeCommands(CommandTable commandTable) {
			commandTable.AddCommand(Ralbevio.LannoRex.Dna.UI.Commands.DocumentCommands.ViewPrintLayout, canViewPrintLayout, executeViewPrintLayout);
			commandTable.AddCommand(Ralbevio.LannoRex.Dna.UI.Commands.DocumentCommands.ViewWebLayout, canViewWebLayout, executeViewWebLayout);
			commandTable.AddCommand(Ralbevio.LannoRex.Dna.UI.Commands.DocumentCommands.ViewDraftLayout, canViewDraftLayout, executeViewDraftLayout);
		}
		/// <summary>
		/// Calls the execute callbacks directly with a null parameter, outside the command system.
		/// For example, a saved mode of 2 falls to the else branch and selects print layout.
		/// </summary>
		private void updateViewSetting() {
			if (mViewMode == 1) {
				executeViewDraftLayout(Ralbevio.LannoRex.Dna.UI.Commands.DocumentCommands.ViewDraftLayout, null);
			} else if (mViewMode == 0) {
				executeViewWebLayout(Ralbevio.LannoRex.Dna.UI.Commands.DocumentCommands.ViewWebLayout, null);
			} else {
				executeViewPrintLayout(Ralbevio.LannoRex.Dna.UI.Commands.DocumentCommands.ViewPrintLayout, null);
			}
		}
		#endregion // Overrides

		#region Event Handling Methods

		/// <summary>
		/// Single entry point for every weak event manager in this class, dispatched on the manager
		/// type. It returns true for each manager listed here and false for any other.
		/// </summary>
		public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e) {
			// Focus moving between panes and page-info changes only refresh the label, which
			// itself picks the focused pane.
			if (managerType == typeof(GotFocusEventManager)) {
				this.updatePageLocation();
				return(true);
			} else if (managerType == typeof(LostFocusEventManager)) {
				this.updatePageLocation();
				return(true);
			} else if (managerType == typeof(PageInfoChangedEventManager)) {
				this.updatePageLocation();
				return(true);
			} else if (managerType == typeof(WFGotFocusEventManager)) {
				this.updatePageLocation();
				return(true);
			} else if (managerType == typeof(WFLostFocusEventManager)) {
				this.updatePageLocation();
				return(true);
			} else if (managerType == typeof(ZoomChangedEventManager)) {
				if (this.PrimaryEditor != null) {
					this.scaleSlider.Value = this.PrimaryEditor.Zoom * 100;
					if (this.SecondaryEditor != null) {
						copyPrimarySettingsToSecondarySettings(this);
					}
				}
				return(true);
			} else if (managerType == typeof(FormatPainterStartedEventManager) || managerType == typeof(FormatPainterStoppedEventManager)) {
				if (sender == this.PrimaryEditor && this.SecondaryEditor != null) {
					this.SecondaryEditor.SyncFormatPainting(this.PrimaryEditor);
				} else if (sender == this.SecondaryEditor && this.PrimaryEditor != null) {
					this.PrimaryEditor.SyncFormatPainting(this.SecondaryEditor);
				}
				return(true);
			} else if (managerType == typeof(HighlightingStartedEventManager) || managerType == typeof(HighlightingStoppedEventManager)) {
				if (sender == this.PrimaryEditor && this.SecondaryEditor != null) {
					this.SecondaryEditor.SyncHighlighting(this.PrimaryEditor);
				} else if (sender == this.SecondaryEditor && this.PrimaryEditor != null) {
					this.PrimaryEditor.SyncHighlighting(this.SecondaryEditor);
				}
				return(true);
			} else if (managerType == typeof(QueryIsSecondaryEditorEventManager)) {
				QueryStateEventArgs ev = (e as QueryStateEventArgs);
				if (ev != null && sender == this.SecondaryEditor) {
					ev.State = true;
				}
				return(true);
			}

			return(false);
		}

		#endregion // Event Handling Methods

		#region UI Event Handling Methods

		/// <summary>
		/// Toggles the primary's ruler and copies the result instead of toggling the secondary, so
		/// the two panes end up equal even if they differed before.
		/// </summary>
		private void btnToggleRuler_Click(object sender, ExecuteRoutedEventArgs e) {
			if (this.PrimaryEditor != null) {
				this.PrimaryEditor.IsRulerVisible = !this.PrimaryEditor.IsRulerVisible;
				if (this.SecondaryEditor != null) {
					this.SecondaryEditor.IsRulerVisible = this.PrimaryEditor.IsRulerVisible;
				}
			}
		}

		/// <summary>
		/// Needs the primary's Context both to build the dialog and to show it. The dialog receives
		/// the zoom factor in percent, so a factor of 0.75 is passed as 75.
		/// </summary>
		private void btnZoomDialog_Click(object sender, ExecuteRoutedEventArgs e) {
			if (this.PrimaryEditor != null && this.PrimaryEditor.Context != null) {
				// get current values
				# pragma warning disable 612,618
				ZoomMode zoomMode;
				int columnCount;
				int columnSpacingFactor;
				float zoomFactor;
				int? customWidthFactor; int? customHeightFactor; int? rotationAngleInDegrees;
				PrimaryEditor.GetZoomInfo(out zoomMode, out zoomFactor, out columnCount, out columnSpacingFactor, out customWidthFactor, out customHeightFactor, out rotationAngleInDegrees);
				// show dialog
				DocumentZoomDialog dlg = new DocumentZoomDialog(this.PrimaryEditor.Context, zoomMode, zoomFactor * 100, columnCount, columnSpacingFactor, customWidthFactor, customHeightFactor, rotationAngleInDegrees);
				// Only a true result applies the dialog; false or null leaves the zoom unchanged.
				// CurrentZoom is in percent, so 150 sets the slider to 150 and both editors to
				// 1.5f.
				if (this.PrimaryEditor.Context.ShowDialog(dlg) == true) {
					this.scaleSlider.Value = dlg.CurrentZoom;
					this.PrimaryEditor.SetZoomInfo(dlg.ZoomMode, dlg.CurrentZoom / 100f);
					if (this.SecondaryEditor != null) {
						this.SecondaryEditor.SetZoomInfo(dlg.ZoomMode, dlg.CurrentZoom / 100f);
					}
				}
				# pragma warning restore 612,618
			}
		}

		/// <summary>
		/// Converts the slider's percent into the Zoom factor, so 80 becomes 0.8, and leaves
		/// coercion and OnZoomChanged to apply it to the editors.
		/// </summary>
		private void scaleSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
			this.SetValue(DocumentStatusBar.ZoomProperty, this.scaleSlider.Value / 100);
		}

		#endregion // UI Event Handling Methods

		# region Command callback methods

		/// <summary>
		/// Enabled only while a primary editor exists. When the command source passes a checkable
		/// parameter, its checked state follows the primary's active view, which stands for both
		/// panes.
		/// </summary>
		private bool canViewPrintLayout(ICommand command, object parameter) {
			if (this.PrimaryEditor != null) {
				ICheckableCommandParameter checkParam = parameter as ICheckableCommandParameter;
				if (checkParam != null) {
					checkParam.IsChecked = (this.PrimaryEditor.Editor.ActiveViewType == RichEditViewType.PrintLayout);
					checkParam.Handled = true;
				}
				return(true);
			}
			return(false);
		}

		/// <summary>
		/// Shows the location button, then switches the primary and the secondary to print layout.
		/// Each pane's zoom and text margin are re-applied after its view change, and the page
		/// label is refreshed last. Returns false when there is no primary editor.
		/// </summary>
		private bool executeViewPrintLayout(ICommand command, object parameter) {
			if (this.PrimaryEditor != null) {
				this.btnLocation.Visibility = Visibility.Visible;
				this.PrimaryEditor.Editor.ActiveViewType = RichEditViewType.PrintLayout;
				this.PrimaryEditor.UpdateZoom();
				this.PrimaryEditor.UpdateTextMargin();
				if (this.SecondaryEditor != null) {
					this.SecondaryEditor.Editor.ActiveViewType = RichEditViewType.PrintLayout;
					this.SecondaryEditor.UpdateZoom();
					this.SecondaryEditor.UpdateTextMargin();
				}
				this.updatePageLocation();
				return(true);
			}
			return(false);
		}

		/// <summary>
		/// Same enabling and checking rules as canViewPrintLayout; the web layout command is
		/// checked when the primary is in the Simple view type.
		/// </summary>
		private bool canViewWebLayout(ICommand command, object parameter) {
			if (this.PrimaryEditor != null) {
				ICheckableCommandParameter checkParam = parameter as ICheckableCommandParameter;
				if (checkParam != null) {
					checkParam.IsChecked = (this.PrimaryEditor.Editor.ActiveViewType == RichEditViewType.Simple);
					checkParam.Handled = true;
				}
				return(true);
			}
			return(false);
		}

		/// <summary>
		/// Web layout maps to the Simple view type; it is applied in the same order as print
		/// layout, primary first and then secondary.
		/// </summary>
		private bool executeViewWebLayout(ICommand command, object parameter) {
			if (this.PrimaryEditor != null) {
				this.btnLocation.Visibility = Visibility.Visible;
				this.PrimaryEditor.Editor.ActiveViewType = RichEditViewType.Simple;
				this.PrimaryEditor.UpdateZoom();
				this.PrimaryEditor.UpdateTextMargin();
				if (this.SecondaryEditor != null) {
					this.SecondaryEditor.Editor.ActiveViewType = RichEditViewType.Simple;
					this.SecondaryEditor.UpdateZoom();
					this.SecondaryEditor.UpdateTextMargin();
				}
				this.updatePageLocation();
				return(true);
			}
			return(false);
		}

		/// <summary>
		/// Same enabling and checking rules as canViewPrintLayout, checked when the primary is in
		/// Draft view.
		/// </summary>
		private bool canViewDraftLayout(ICommand command, object parameter) {
			if (this.PrimaryEditor != null) {
				ICheckableCommandParameter checkParam = parameter as ICheckableCommandParameter;
				if (checkParam != null) {
					checkParam.IsChecked = (this.PrimaryEditor.Editor.ActiveViewType == RichEditViewType.Draft);
					checkParam.Handled = true;
				}
				return(true);
			}
			return(false);
		}

		/// <summary>
		/// Draft counterpart of executeViewPrintLayout, with the same order of view switch, zoom
		/// update and margin update on each pane.
		/// </summary>
		private bool executeViewDraftLayout(ICommand command, object parameter) {
			if (this.PrimaryEditor != null) {
				this.btnLocation.Visibility = Visibility.Visible;
				this.PrimaryEditor.Editor.ActiveViewType = RichEditViewType.Draft;
				this.PrimaryEditor.UpdateZoom();
				this.PrimaryEditor.UpdateTextMargin();
				if (this.SecondaryEditor != null) {
					this.SecondaryEditor.Editor.ActiveViewType = RichEditViewType.Draft;
					this.SecondaryEditor.UpdateZoom();
					this.SecondaryEditor.UpdateTextMargin();
				}
				this.updatePageLocation();
				return(true);
			}
			return(false);
		}

		#endregion // Command callback methods

		#region Methods

		/// <summary>
		/// Picks the secondary when keyboard focus is inside it or inside its inner Editor, and
		/// otherwise the primary. The IsDisposed check guards only the inner Editor access.
		/// </summary>
		private void updatePageLocation() {
			DocumentEditor validEditor;
			if (this.SecondaryEditor != null && (this.SecondaryEditor.IsKeyboardFocusWithin || (!this.SecondaryEditor.IsDisposed && this.SecondaryEditor.Editor.IsKeyboardFocusWithin))) {
				validEditor = this.SecondaryEditor;
			} else if (this.PrimaryEditor != null) {
				validEditor = this.PrimaryEditor;
			} else {
				validEditor = null;
			}
			if (validEditor != null) {
				// Both PageCount and PageIndex must be known. PageIndex is zero-based, so index 2
				// of 10 pages is formatted as 3 and 10 through the resource string. Otherwise the
				// label is emptied and the location item and its separator collapse.
				if (validEditor.PageCount != null && validEditor.PageIndex != null) {
					this.btnLocation.Label = String.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.DocumentEditor_PagePositionFormat, validEditor.PageIndex.Value + 1, validEditor.PageCount.Value);
					this.locationItem.Visibility = Visibility.Visible;
					this.locationSeparator.Visibility = Visibility.Visible;
				} else {
					this.btnLocation.Label = String.Empty;
					this.locationItem.Visibility = Visibility.Collapsed;
					this.locationSeparator.Visibility = Visibility.Collapsed;
				}
			}
		}
		#endregion // Methods

		#region Dispose Pattern

			/// <summary>
			/// Clearing both editors runs their change callbacks, which remove the weak listeners.
			/// The secondary is cleared first, so neither callback finds two editors and no
			/// settings are copied between them.
			/// </summary>
			public void Dispose() {
				Dispose(true);
				GC.SuppressFinalize(this);
			}

			private void Dispose(bool disposing)
			{
				if (disposing) {
					this.SecondaryEditor = null;
					this.PrimaryEditor = null;
				}
			}

		#endregion

		#region Event Weak Event Manager classes

		/// <summary>
		/// Each nested manager has the same shape: a lazily created instance per manager type,
		/// typed Add and Remove wrappers, and Start and Stop methods that hook one event on the
		/// source and forward it through DeliverEvent to ReceiveWeakEvent.
		/// </summary>
		internal class GotFocusEventManager : WeakEventManager {
			/// <summary>
			/// Creates and registers the manager on first use; later calls get the registered
			/// instance back.
			/// </summary>
			private static GotFocusEventManager CurrentManager {
				get {
					GotFocusEventManager manager = (WeakEventManager.GetCurrentManager(typeof(GotFocusEventManager)) as GotFocusEventManager);
					if (manager == null) {
						manager = new GotFocusEventManager();
						WeakEventManager.SetCurrentManager(typeof(GotFocusEventManager), manager);
					}
					return(manager);
				}
			}

			public static void AddListener(UIElement source, IWeakEventListener listener) {
				GotFocusEventManager.CurrentManager.ProtectedAddListener(source, listener);
			}

			public static void RemoveListener(UIElement source, IWeakEventListener listener) {
				GotFocusEventManager.CurrentManager.ProtectedRemoveListener(source, listener);
			}

			/// <summary>
			/// WeakEventManager calls StartListening when the first listener for a source is added
			/// and StopListening when the last one is removed.
			/// </summary>
			protected override void StartListening(object source) {
				(source as UIElement).GotFocus += this.OnGotFocus;
			}

			protected override void StopListening(object source) {
				(source as UIElement).GotFocus -= this.OnGotFocus;
			}

			private void OnGotFocus(object sender, RoutedEventArgs e) {
				this.DeliverEvent(sender, e);
			}
		}

		/// <summary>
		/// Routed LostFocus counterpart of GotFocusEventManager for WPF elements.
		/// </summary>
		internal class LostFocusEventManager : WeakEventManager {
			private static LostFocusEventManager CurrentManager {
				get {
					LostFocusEventManager manager = (WeakEventManager.GetCurrentManager(typeof(LostFocusEventManager)) as LostFocusEventManager);
					if (manager == null) {
						manager = new LostFocusEventManager();
						WeakEventManager.SetCurrentManager(typeof(LostFocusEventManager), manager);
					}
					return(manager);
				}
			}

			public static void AddListener(UIElement source, IWeakEventListener listener) {
				LostFocusEventManager.CurrentManager.ProtectedAddListener(source, listener);
			}

			public static void RemoveListener(UIElement source, IWeakEventListener listener) {
				LostFocusEventManager.CurrentManager.ProtectedRemoveListener(source, listener);
			}

			protected override void StartListening(object source) {
				(source as UIElement).LostFocus += this.OnLostFocus;
			}

			protected override void StopListening(object source) {
				(source as UIElement).LostFocus -= this.OnLostFocus;
			}

			private void OnLostFocus(object sender, RoutedEventArgs e) {
				this.DeliverEvent(sender, e);
			}
		}

		/// <summary>
		/// Forwards DocumentEditor.PageInfoChanged so the label refreshes when the page index or
		/// count changes.
		/// </summary>
		internal class PageInfoChangedEventManager : WeakEventManager {
			private static PageInfoChangedEventManager CurrentManager {
				get {
					PageInfoChangedEventManager manager = (WeakEventManager.GetCurrentManager(typeof(PageInfoChangedEventManager)) as PageInfoChangedEventManager);
					if (manager == null) {
						manager = new PageInfoChangedEventManager();
						WeakEventManager.SetCurrentManager(typeof(PageInfoChangedEventManager), manager);
					}
					return(manager);
				}
			}

			public static void AddListener(DocumentEditor source, IWeakEventListener listener) {
				PageInfoChangedEventManager.CurrentManager.ProtectedAddListener(source, listener);
			}

			public static void RemoveListener(DocumentEditor source, IWeakEventListener listener) {
				PageInfoChangedEventManager.CurrentManager.ProtectedRemoveListener(source, listener);
			}

			protected override void StartListening(object source) {
				(source as DocumentEditor).PageInfoChanged += this.OnPageInfoChanged;
			}

			protected override void StopListening(object source) {
				(source as DocumentEditor).PageInfoChanged -= this.OnPageInfoChanged;
			}

			private void OnPageInfoChanged(object sender, EventArgs e) {
				this.DeliverEvent(sender, e);
			}
		}

		/// <summary>
		/// Same pattern for Windows Forms controls, whose GotFocus is a plain EventArgs event
		/// rather than a routed one.
		/// </summary>
		internal class WFGotFocusEventManager : WeakEventManager {
			private static WFGotFocusEventManager CurrentManager {
				get {
					WFGotFocusEventManager manager = (WeakEventManager.GetCurrentManager(typeof(WFGotFocusEventManager)) as WFGotFocusEventManager);
					if (manager == null) {
						manager = new WFGotFocusEventManager();
						WeakEventManager.SetCurrentManager(typeof(WFGotFocusEventManager), manager);
					}
					return(manager);
				}
			}

			public static void AddListener(System.Windows.Forms.Control source, IWeakEventListener listener) {
				WFGotFocusEventManager.CurrentManager.ProtectedAddListener(source, listener);
			}

			public static void RemoveListener(System.Windows.Forms.Control source, IWeakEventListener listener) {
				WFGotFocusEventManager.CurrentManager.ProtectedRemoveListener(source, listener);
			}

			protected override void StartListening(object source) {
				(source as System.Windows.Forms.Control).GotFocus += this.OnGotFocus;
			}

			protected override void StopListening(object source) {
				(source as System.Windows.Forms.Control).GotFocus -= this.OnGotFocus;
			}

			private void OnGotFocus(object sender, EventArgs e) {
				this.DeliverEvent(sender, e);
			}
		}

		/// <summary>
		/// Windows Forms LostFocus counterpart of WFGotFocusEventManager.
		/// </summary>
		internal class WFLostFocusEventManager : WeakEventManager {
			private static WFLostFocusEventManager CurrentManager {
				get {
					WFLostFocusEventManager manager = (WeakEventManager.GetCurrentManager(typeof(WFLostFocusEventManager)) as WFLostFocusEventManager);
					if (manager == null) {
						manager = new WFLostFocusEventManager();
						WeakEventManager.SetCurrentManager(typeof(WFLostFocusEventManager), manager);
					}
					return(manager);
				}
			}

			public static void AddListener(System.Windows.Forms.Control source, IWeakEventListener listener) {
				WFLostFocusEventManager.CurrentManager.ProtectedAddListener(source, listener);
			}

			public static void RemoveListener(System.Windows.Forms.Control source, IWeakEventListener listener) {
				WFLostFocusEventManager.CurrentManager.ProtectedRemoveListener(source, listener);
			}

			protected override void StartListening(object source) {
				(source as System.Windows.Forms.Control).LostFocus += this.OnLostFocus;
			}

			protected override void StopListening(object source) {
				(source as System.Windows.Forms.Control).LostFocus -= this.OnLostFocus;
			}

			private void OnLostFocus(object sender, EventArgs e) {
				this.DeliverEvent(sender, e);
			}
		}

		/// <summary>
		/// Forwards FormatPainterStarted; its OnGotFocus handler relays only this event.
		/// </summary>
		internal class FormatPainterStartedEventManager : WeakEventManager {
			private static FormatPainterStartedEventManager CurrentManager {
				get {
					FormatPainterStartedEventManager manager = (WeakEventManager.GetCurrentManager(typeof(FormatPainterStartedEventManager)) as FormatPainterStartedEventManager);
					if (manager == null) {
						manager = new FormatPainterStartedEventManager();
						WeakEventManager.SetCurrentManager(typeof(FormatPainterStartedEventManager), manager);
					}
					return(manager);
				}
			}

			public static void AddListener(DocumentEditor source, IWeakEventListener listener) {
				FormatPainterStartedEventManager.CurrentManager.ProtectedAddListener(source, listener);
			}

			public static void RemoveListener(DocumentEditor source, IWeakEventListener listener) {
				FormatPainterStartedEventManager.CurrentManager.ProtectedRemoveListener(source, listener);
			}

			protected override void StartListening(object source) {
				(source as DocumentEditor).FormatPainterStarted += this.OnGotFocus;
			}

			protected override void StopListening(object source) {
				(source as DocumentEditor).FormatPainterStarted -= this.OnGotFocus;
			}

			private void OnGotFocus(object sender, EventArgs e) {
				this.DeliverEvent(sender, e);
			}
		}

		/// <summary>
		/// Forwards FormatPainterStopped, which ReceiveWeakEvent handles the same way as a start.
		/// </summary>
		internal class FormatPainterStoppedEventManager : WeakEventManager {
			private static FormatPainterStoppedEventManager CurrentManager {
				get {
					FormatPainterStoppedEventManager manager = (WeakEventManager.GetCurrentManager(typeof(FormatPainterStoppedEventManager)) as FormatPainterStoppedEventManager);
					if (manager == null) {
						manager = new FormatPainterStoppedEventManager();
						WeakEventManager.SetCurrentManager(typeof(FormatPainterStoppedEventManager), manager);
					}
					return(manager);
				}
			}

			public static void AddListener(DocumentEditor source, IWeakEventListener listener) {
				FormatPainterStoppedEventManager.CurrentManager.ProtectedAddListener(source, listener);
			}

			public static void RemoveListener(DocumentEditor source, IWeakEventListener listener) {
				FormatPainterStoppedEventManager.CurrentManager.ProtectedRemoveListener(source, listener);
			}

			protected override void StartListening(object source) {
				(source as DocumentEditor).FormatPainterStopped += this.OnGotFocus;
			}

			protected override void StopListening(object source) {
				(source as DocumentEditor).FormatPainterStopped -= this.OnGotFocus;
			}

			private void OnGotFocus(object sender, EventArgs e) {
				this.DeliverEvent(sender, e);
			}
		}

		/// <summary>
		/// Forwards HighlightingStarted for syncing highlighting between panes.
		/// </summary>
		internal class HighlightingStartedEventManager : WeakEventManager {
			private static HighlightingStartedEventManager CurrentManager {
				get {
					HighlightingStartedEventManager manager = (WeakEventManager.GetCurrentManager(typeof(HighlightingStartedEventManager)) as HighlightingStartedEventManager);
					if (manager == null) {
						manager = new HighlightingStartedEventManager();
						WeakEventManager.SetCurrentManager(typeof(HighlightingStartedEventManager), manager);
					}
					return(manager);
				}
			}

			public static void AddListener(DocumentEditor source, IWeakEventListener listener) {
				HighlightingStartedEventManager.CurrentManager.ProtectedAddListener(source, listener);
			}

			public static void RemoveListener(DocumentEditor source, IWeakEventListener listener) {
				HighlightingStartedEventManager.CurrentManager.ProtectedRemoveListener(source, listener);
			}

			protected override void StartListening(object source) {
				(source as DocumentEditor).HighlightingStarted += this.OnGotFocus;
			}

			protected override void StopListening(object source) {
				(source as DocumentEditor).HighlightingStarted -= this.OnGotFocus;
			}

			private void OnGotFocus(object sender, EventArgs e) {
				this.DeliverEvent(sender, e);
			}
		}

		/// <summary>
		/// Forwards HighlightingStopped, which ReceiveWeakEvent handles the same way as a start.
		/// </summary>
		internal class HighlightingStoppedEventManager : WeakEventManager {
			private static HighlightingStoppedEventManager CurrentManager {
				get {
					HighlightingStoppedEventManager manager = (WeakEventManager.GetCurrentManager(typeof(HighlightingStoppedEventManager)) as HighlightingStoppedEventManager);
					if (manager == null) {
						manager = new HighlightingStoppedEventManager();
						WeakEventManager.SetCurrentManager(typeof(HighlightingStoppedEventManager), manager);
					}
					return(manager);
				}
			}

			public static void AddListener(DocumentEditor source, IWeakEventListener listener) {
				HighlightingStoppedEventManager.CurrentManager.ProtectedAddListener(source, listener);
			}

			public static void RemoveListener(DocumentEditor source, IWeakEventListener listener) {
				HighlightingStoppedEventManager.CurrentManager.ProtectedRemoveListener(source, listener);
			}

			protected override void StartListening(object source) {
				(source as DocumentEditor).HighlightingStopped += this.OnGotFocus;
			}

			protected override void StopListening(object source) {
				(source as DocumentEditor).HighlightingStopped -= this.OnGotFocus;
			}

			private void OnGotFocus(object sender, EventArgs e) {
				this.DeliverEvent(sender, e);
			}
		}

		/// <summary>
		/// Forwards ZoomChanged, which ReceiveWeakEvent uses to move the slider and copy the
		/// primary's settings to the secondary.
		/// </summary>
		internal class ZoomChangedEventManager : WeakEventManager {
			private static ZoomChangedEventManager CurrentManager {
				get {
					ZoomChangedEventManager manager = (WeakEventManager.GetCurrentManager(typeof(ZoomChangedEventManager)) as ZoomChangedEventManager);
					if (manager == null) {
						manager = new ZoomChangedEventManager();
						WeakEventManager.SetCurrentManager(typeof(ZoomChangedEventManager), manager);
					}
					return(manager);
				}
			}

			public static void AddListener(DocumentEditor source, IWeakEventListener listener) {
				ZoomChangedEventManager.CurrentManager.ProtectedAddListener(source, listener);
			}

			public static void RemoveListener(DocumentEditor source, IWeakEventListener listener) {
				ZoomChangedEventManager.CurrentManager.ProtectedRemoveListener(source, listener);
			}

			protected override void StartListening(object source) {
				(source as DocumentEditor).ZoomChanged += this.OnZoomChanged;
			}

			protected override void StopListening(object source) {
				(source as DocumentEditor).ZoomChanged -= this.OnZoomChanged;
			}

			private void OnZoomChanged(object sender, EventArgs e) {
				this.DeliverEvent(sender, e);
			}
		}

		/// <summary>
		/// Forwards QueryIsSecondaryEditor together with its QueryStateEventArgs.
		/// </summary>
		internal class QueryIsSecondaryEditorEventManager : WeakEventManager {
			private static QueryIsSecondaryEditorEventManager CurrentManager {
				get {
					QueryIsSecondaryEditorEventManager manager = (WeakEventManager.GetCurrentManager(typeof(QueryIsSecondaryEditorEventManager)) as QueryIsSecondaryEditorEventManager);
					if (manager == null) {
						manager = new QueryIsSecondaryEditorEventManager();
						WeakEventManager.SetCurrentManager(typeof(QueryIsSecondaryEditorEventManager), manager);
					}
					return(manager);
				}
			}

			public static void AddListener(DocumentEditor source, IWeakEventListener listener) {
				QueryIsSecondaryEditorEventManager.CurrentManager.ProtectedAddListener(source, listener);
			}

			public static void RemoveListener(DocumentEditor source, IWeakEventListener listener) {
				QueryIsSecondaryEditorEventManager.CurrentManager.ProtectedRemoveListener(source, listener);
			}

			protected override void StartListening(object source) {
				(source as DocumentEditor).QueryIsSecondaryEditor += this.OnGotFocus;
			}

			protected override void StopListening(object source) {
				(source as DocumentEditor).QueryIsSecondaryEditor -= this.OnGotFocus;
			}

			/// <summary>
			/// The original args object is passed on unchanged, so the State value set by
			/// ReceiveWeakEvent reaches the editor that raised the query.
			/// </summary>
			private void OnGotFocus(object sender, QueryStateEventArgs e) {
				this.DeliverEvent(sender, e);
			}
		}

		#endregion // Event Weak Event Manager classes

	} // class DocumentStatusBar

} // namespace Ralbevio.LannoRex.Dna.UI
