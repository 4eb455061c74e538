/*
 * Hosts a requirements grid inside a content pane and keeps it in step with a RequirementProvider,
 * the open project and the user's saved layouts. When the provider or project changes, rebindView
 * builds a FlatRequirementView of facades and wraps it in a DataGridCollectionView. It also
 * attaches weak collection listeners that refresh the item count and flag layout changes. Column
 * position, width, fixed-column, sort, group and filter changes all funnel into
 * handleGridSetupChanged, which drives IsGridSetupChanged and the project's last-used setup.
 * Commands registered in InitializeCommands change data through Context.Controller, mostly inside
 * performTransaction, so each gesture becomes one undo step while performWhileSuspendingGrid
 * restores the selection afterward.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Data;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media;
using Microsoft.Win32;
using Xceed.Wpf.DataGrid.Views;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using System.Windows.Threading;
using System.ComponentModel;
using Ralbevio.LannoRex.Dna.UI.Properties;
using System.Collections.ObjectModel;
using Xceed.Wpf.DataGrid;
using System.Threading;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using Ralbevio.LannoRex.Dna.UI.Commands;
using System.Collections.Specialized;
using Ralbevio.LannoRex.Dna.Actions;
using Ralbevio.LannoRex.Dna.Serialization;
using ContextMenu = System.Windows.Controls.ContextMenu;
using StackPanel = System.Windows.Controls.StackPanel;
namespace Ralbevio.LannoRex.Dna.UI
{
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	partial class FlatGridPane : ContentPane, IWeakEventListener, IDisposable
	{
		/// <summary>
		/// The resource key of the grid's contextual ribbon tab, declared in the pane's resources.
		/// </summary>
		public static readonly System.Windows.ComponentResourceKey ContextRibbonKey = new System.Windows.ComponentResourceKey(typeof(FlatGridPane), "ContextRibbon");

		/// <summary>
		/// Weak event manager for RequirementProvider.Terminated, so a provider's handler list
		/// never keeps a closed pane alive; the event reaches the pane through ReceiveWeakEvent,
		/// which closes the pane.
		/// </summary>
		internal class TerminatedEventManager : WeakEventManager
		{
			/// <summary>
			/// Returns the one registered instance of this manager type, creating and registering
			/// it on first use, so every AddListener and RemoveListener call works against the same
			/// listener table.
			/// </summary>
			private static TerminatedEventManager CurrentManager
			{
				get
				{
					var managerType = typeof(TerminatedEventManager);
					var manager = WeakEventManager.GetCurrentManager(managerType) as TerminatedEventManager;
					if (manager == null)
					{
						manager = new TerminatedEventManager();
						WeakEventManager.SetCurrentManager(managerType, manager);
					}

					return manager;
				}
			}

			/// <summary>
			/// Registers the pane weakly for one provider; OnRequirementProviderChanged pairs each
			/// add with a remove when the provider is replaced.
			/// </summary>
			public static void AddListener(RequirementProvider source, IWeakEventListener listener)
			{
				CurrentManager.ProtectedAddListener(source, listener);
			}

			public static void RemoveListener(RequirementProvider source, IWeakEventListener listener)
			{
				CurrentManager.ProtectedRemoveListener(source, listener);
			}

			/// <summary>
			/// The WeakEventManager base calls this when the first listener for a source is added,
			/// and StopListening when the last one is removed, so the provider holds a real handler
			/// only while someone is listening.
			/// </summary>
			protected override void StartListening(object source)
			{
				((RequirementProvider)source).Terminated += OnTerminated;
			}

			protected override void StopListening(object source)
			{
				((RequirementProvider)source).Terminated -= OnTerminated;
			}

			/// <summary>
			/// Hands the event to the ReceiveWeakEvent method of each listener registered for this
			/// sender.
			/// </summary>
			private void OnTerminated(object sender, EventArgs e)
			{
				DeliverEvent(sender, e);
			}
		}

		/// <summary>
		/// Same pattern as TerminatedEventManager, for TitleChanged; ReceiveWeakEvent answers it by
		/// recomputing the pane title.
		/// </summary>
		private class TitleChangedEventManager : WeakEventManager
		{
			private static TitleChangedEventManager CurrentManager
			{
				get
				{
					var managerType = typeof(TitleChangedEventManager);
					var manager = WeakEventManager.GetCurrentManager(managerType) as TitleChangedEventManager;
					if (manager == null)
					{
						manager = new TitleChangedEventManager();
						WeakEventManager.SetCurrentManager(managerType, manager);
					}

					return manager;
				}
			}

			public static void AddListener(RequirementProvider source, IWeakEventListener listener)
			{
				CurrentManager.ProtectedAddListener(source, listener);
			}

			public static void RemoveListener(RequirementProvider source, IWeakEventListener listener)
			{
				CurrentManager.ProtectedRemoveListener(source, listener);
			}

			protected override void StartListening(object source)
			{
				((RequirementProvider)source).TitleChanged += OnTitleChanged;
			}

			protected override void StopListening(object source)
			{
				((RequirementProvider)source).TitleChanged -= OnTitleChanged;
			}

			private void OnTitleChanged(object sender, EventArgs e)
			{
				DeliverEvent(sender, e);
			}
		}

		/// <summary>
		/// Remembers a custom-property column that was removed because its definition vanished,
		/// together with the visible position it had, so
		/// availableColumnCollection_CollectionChanged can put it back in the same place if the
		/// definition returns.
		/// </summary>
		private class RemovedColumnInfo
		{
			public ColumnBase Column;
			public int Index;

			public RemovedColumnInfo(ColumnBase column, int index)
			{
				Column = column;
				Index = index;
			}
		}

		/// <summary>
		/// Facade list the grid is bound to; null whenever there is no project or no provider, and
		/// most commands check it before mapping between facades and requirements.
		/// </summary>
		private FlatRequirementView mView;
		/// <summary>
		/// Provider and context the current mView was built from; rebindView assigns them together
		/// with mView.
		/// </summary>
		private RequirementProvider mViewRequirementProvider;
		private ApplicationContext mViewContext;
		/// <summary>
		/// Column whose header was right-clicked to open the column menu; addColumn inserts new
		/// columns just after it, and it is cleared when the menu closes.
		/// </summary>
		private ColumnBase mContextMenuColumn;
		/// <summary>
		/// New-requirement transaction left open after a row is added and focused, so the user's
		/// first edit of the Name cell joins the same undo step; finishTransaction seals it on
		/// selection, column or focus changes.
		/// </summary>
		private MergableTransactionAction mNewItemTransaction;
		/// <summary>
		/// Custom-property columns removed because their definition disappeared, keyed by custom
		/// property id; created lazily on the first such removal.
		/// </summary>
		private Dictionary<long, RemovedColumnInfo> mAutoRemovedColumns;
		private GridDragController mDragController;
		/// <summary>
		/// Element that had keyboard focus just before a requirement was added without focusing the
		/// grid, plus the moment it was recorded; grid_GotKeyboardFocus gives focus back if the
		/// grid takes it within 750 ms.
		/// </summary>
		private IInputElement mPreviousFocusedElement;
		private DateTimeOffset mPreviousFocusedElementTime;
		/// <summary>
		/// Name of the setup most recently selected or saved; executeSaveGridSetup compares the
		/// typed name against it to decide whether saving would overwrite a different setup.
		/// </summary>
		private string mOriginalGridSetupName;
		/// <summary>
		/// Raw flag meaning the layout differs from the last saved or selected setup;
		/// IsGridSetupChanged exposes it only while a setup name is also entered.
		/// </summary>
		private bool mIsGridSetupChangedInternal;
		/// <summary>
		/// True while a stored setup is being applied, so the flood of column events it causes does
		/// not overwrite the project's last-used setup halfway through.
		/// </summary>
		private bool mIsApplyingGridSetup;
		/// <summary>
		/// Columns currently watched for VisiblePosition and Width changes, kept so the same
		/// handlers can be detached when columns leave the grid or the pane is disposed.
		/// </summary>
		private List<ColumnBase> mKnownColumns;
		/// <summary>
		/// Grid height at the previous SizeChanged, used to tell shrinking from growing.
		/// </summary>
		private double mLastGridHeight;
		/// <summary>
		/// Identity of this pane instance, stamped into drag data so a drop back onto the same grid
		/// is not treated as a move.
		/// </summary>
		private Guid mGridId;

		/// <summary>
		/// Order matters here: resetKnownColumns runs before the Columns.CollectionChanged
		/// subscription so the Name column declared in XAML is already watched, and Dispose undoes
		/// the hooks made here.
		/// </summary>
		public FlatGridPane()
		{
			mGridId = Guid.NewGuid();

			// Required to initialize variables
			InitializeComponent();
			// Drops the grid's own Copy binding so ApplicationCommands.Copy reaches the pane's
			// command table and executeCopy; the loop breaks at once because the collection has
			// just been modified.
			foreach (CommandBinding binding in grid.CommandBindings)
			{
				if (binding.Command == ApplicationCommands.Copy)
				{
					grid.CommandBindings.Remove(binding);
					break;
				}
			}
			// The embedded new-requirement pane is registered here and disposed in Dispose.
			RegisterChildPane(newRequirementPane);

			// The drag controller's three events implement the copy and move behaviour in the Drag
			// and drop region below.
			mDragController = new GridDragController(grid, true, true);
			mDragController.QueryBeginDrag += new EventHandler<BeginDragEventArgs>(mDragController_QueryBeginDrag);
			mDragController.QueryCanDrop += new EventHandler<CanDropEventArgs>(mDragController_QueryCanDrop);
			mDragController.Drop += new EventHandler<DropEventArgs>(mDragController_Drop);

			resetKnownColumns();
			grid.Columns.CollectionChanged += new NotifyCollectionChangedEventHandler(grid_Columns_CollectionChanged);

			mLastGridHeight = grid.ActualHeight;

			// Watches FixedColumnCount on the grid view so freezing or unfreezing columns also
			// counts as a layout change.
			var dpd = DependencyPropertyDescriptor.FromProperty(TableView.FixedColumnCountProperty, typeof(TableView));
			dpd.AddValueChanged(grid.View, new EventHandler(grid_View_FixedColumnCountChanged));
		}

		#region Public properties
		/// <summary>
		/// Current grid row as a Requirement, translated through mView; null when there is no view.
		/// Setting it moves the grid's current item to the matching facade, and setting null clears
		/// the current item.
		/// </summary>
		public Requirement SelectedItem
		{
			get
			{
				if (mView != null)
					return mView.GetItemForFacade(grid.CurrentItem as RequirementFacade);
				return null;
			}
			set
			{
				if (mView != null)
				{
					if (value != null)
					{
						grid.CurrentItem = mView.GetFacadeForItem(value);
					}
					else
					{
						grid.CurrentItem = null;
					}
				}
			}
		}

		//----------------------------------------------------------------------------------
		new public GridPaneCreator Creator
		{
			// Hides the base Creator with the concrete type; the direct cast throws if the pane
			// was created by any other kind of creator.
			get
			{
				return ((GridPaneCreator)base.Creator);
			}
		}

		//----------------------------------------------------------------------------------
		public static DependencyProperty RequirementProviderProperty = DependencyProperty.Register("RequirementProvider",
			typeof(RequirementProvider),
			typeof(FlatGridPane),
			new FrameworkPropertyMetadata(null, OnRequirementProviderChanged));
		/// <summary>
		/// Changing this runs OnRequirementProviderChanged, which moves the weak listeners, updates
		/// title, description, icon and active category, and rebuilds the view.
		/// </summary>
		public RequirementProvider RequirementProvider
		{
			get
			{
				return ((RequirementProvider)GetValue(RequirementProviderProperty));
			}
			set
			{
				SetValue(RequirementProviderProperty, value);
			}
		}

		//----------------------------------------------------------------------------------
		public static DependencyProperty AutoFilterModeProperty = DependencyProperty.Register("AutoFilterMode",
			typeof(AutoFilterMode),
			typeof(FlatGridPane),
			new FrameworkPropertyMetadata(Settings.Default.FlatGrid_ToggleAutoFilterAndOr, OnAutoFilterModeChanged));

		//----------------------------------------------------------------------------------
		public static DependencyProperty GridSetupNameProperty = DependencyProperty.Register("GridSetupName",
			typeof(string),
			typeof(FlatGridPane),
			new FrameworkPropertyMetadata(String.Empty, OnGridSetupNameChanged));
		/// <summary>
		/// Bound to the ribbon setup text box with UpdateSourceTrigger PropertyChanged, so every
		/// keystroke lands here and marks the setup as changed.
		/// </summary>
		public string GridSetupName
		{
			get
			{
				return ((string)GetValue(GridSetupNameProperty));
			}
			set
			{
				SetValue(GridSetupNameProperty, value);
			}
		}

		//----------------------------------------------------------------------------------
		private static DependencyPropertyKey IsGridSetupChangedPropertyKey = DependencyProperty.RegisterReadOnly("IsGridSetupChanged",
			typeof(bool),
			typeof(FlatGridPane),
			new FrameworkPropertyMetadata(false));
		/// <summary>
		/// Public identifier of the read-only IsGridSetupChanged property; only the pane can write
		/// the value, through the private key.
		/// </summary>
		public static DependencyProperty IsGridSetupChangedProperty = IsGridSetupChangedPropertyKey.DependencyProperty;

		//----------------------------------------------------------------------------------
		public bool IsGridSetupChanged
		{
			// True when the layout differs from what was last saved or selected and a non-empty
			// name is entered; canSaveGridSetup requires it, so this is what enables Save.
			get
			{
				return ((bool)GetValue(IsGridSetupChangedProperty));
			}
			private set
			{
				SetValue(IsGridSetupChangedPropertyKey, value);
			}
		}
		#endregion

		#region Event handlers

		//----------------------------------------------------------------------------------
		private static void OnGridSetupNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Any edit of the setup name, even back to the name of an existing setup, enables
			// saving; with an empty name resetIsGridSetupChanged still keeps the public flag off.
			FlatGridPane flatGridPane = (FlatGridPane)d;
			flatGridPane.mIsGridSetupChangedInternal = true;
			flatGridPane.resetIsGridSetupChanged();
		}

		//----------------------------------------------------------------------------------
		private void handleGridSetupChanged()
		{
			// This method gets called during the initial construction of the control,
			// when the grid itself is not yet bound to the underlying data.
			// We intentionally skip setting the mIsGridSetupChangedInternal flag at this point,
			// since it should be assumed valid only after the grid has been bound to its data.

			if (grid.ItemsSource != null)
			{
				// Sets the raw flag, recomputes the public one and reads the current layout into
				// the project's last-used setup when this pane is the active one.
				mIsGridSetupChangedInternal = true;
				resetIsGridSetupChanged();
				updateLastGridSetup();
			}
		}

		//----------------------------------------------------------------------------------
		private void resetIsGridSetupChanged()
		{
			// Example: after moving a column with the name box empty the raw flag is true but this
			// yields false, so Save stays disabled until a name is typed.
			IsGridSetupChanged = (mIsGridSetupChangedInternal && !String.IsNullOrEmpty(GridSetupName));
		}

		//----------------------------------------------------------------------------------
		internal void ApplyInitialSetup(GridSetup setup)
		{
			// This should only be called right after the pane has been installed (before user interaction is even possible).
			// Internally, it is equivalent to applying a new setup.
			try
			{
				// The flag stays set for the whole ApplyToGrid call and is cleared in finally even
				// if applying throws, so later layout events resume updating the last-used setup.
				mIsApplyingGridSetup = true;
				setup.ApplyToGrid(grid, Context, true);
			}
			finally
			{
				mIsApplyingGridSetup = false;
			}
			// Resets naming state so no setup counts as loaded and the name box is cleared;
			// IsGridSetupChanged is forced false last because clearing the name may have just
			// raised OnGridSetupNameChanged.
			mIsGridSetupChangedInternal = true;
			mOriginalGridSetupName = String.Empty;
			GridSetupName = String.Empty;
			IsGridSetupChanged = false;

			// Update the last setup rectroactively
			updateLastGridSetup();
		}

		//----------------------------------------------------------------------------------
		private void btnResetDefaultView_Click(Object sender, EventArgs e)
		{
			// Applies a fresh default layout through the same path as the initial setup, which
			// also clears the setup name.
			ApplyInitialSetup(GridSetup.CreateNewDefaultSetup());
		}

		//----------------------------------------------------------------------------------
		private void updateLastGridSetup()
		{
			// Only the active pane writes the last-used setup, so background grid panes do not
			// overwrite the layout of the one the user is working in; the setup object is created
			// on the first write.
			if (!mIsApplyingGridSetup && Context != null && Context.ContentPaneManager.ActivePane == this)
			{
				if (Context.ProjectSettings.LastGridSetup == null)
				{
					Context.ProjectSettings.LastGridSetup = new GridSetup();
				}
				Context.ProjectSettings.LastGridSetup.ReadFromGrid(grid, Context);
			}
		}

		//----------------------------------------------------------------------------------
		private static void OnRequirementProviderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			FlatGridPane flatGridPane = (FlatGridPane)d;

			// Listeners move from the old provider to the new one before the view is rebuilt, so
			// the pane is never subscribed to a provider it no longer shows.
			RequirementProvider oldProvider = e.OldValue as RequirementProvider;
			if (oldProvider != null)
			{
				TerminatedEventManager.RemoveListener(oldProvider, flatGridPane);
				TitleChangedEventManager.RemoveListener(oldProvider, flatGridPane);
			}

			RequirementProvider newProvider = e.NewValue as RequirementProvider;
			if (newProvider != null)
			{
				TerminatedEventManager.AddListener(newProvider, flatGridPane);
				TitleChangedEventManager.AddListener(newProvider, flatGridPane);
				// The pane's active category follows the provider's SourceCategory, which is also
				// the category moved requirements receive in mDragController_Drop.
				flatGridPane.ActiveCategory = newProvider.SourceCategory;
			}
			else
			{
				flatGridPane.ActiveCategory = null;
			}

			flatGridPane.ResetTitle();
			flatGridPane.ResetDescription();
			flatGridPane.ResetImageSource();

			flatGridPane.rebindView();
		}

		//----------------------------------------------------------------------------------
		private static void OnAutoFilterModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Reached when the bound user setting changes; the new AND/OR mode goes straight to
			// the collection view and counts as a layout change. Before a view exists nothing
			// happens.
			FlatGridPane flatGridPane = (FlatGridPane)d;
			if (flatGridPane != null)
			{
				DataGridCollectionView dgView = flatGridPane.grid.ItemsSource as DataGridCollectionView;
				if (dgView != null)
				{
					dgView.AutoFilterMode = (AutoFilterMode)e.NewValue;
					flatGridPane.handleGridSetupChanged();
				}
			}
		}

		//----------------------------------------------------------------------------------
		public void Dispose()
		{
			// Detaches from the child pane, drag controller, column watchers, column collection
			// and FixedColumnCount notifications hooked in the constructor.
			newRequirementPane.Dispose();
			if (mDragController != null)
			{
				mDragController.QueryBeginDrag -= new EventHandler<BeginDragEventArgs>(mDragController_QueryBeginDrag);
				mDragController.Dispose();
			}
			clearKnownColumns();
			// Removing with a fresh delegate instance works because delegates compare equal when
			// target and method match.
			grid.Columns.CollectionChanged -= new NotifyCollectionChangedEventHandler(grid_Columns_CollectionChanged);
			var dpd = DependencyPropertyDescriptor.FromProperty(TableView.FixedColumnCountProperty, typeof(TableView));
			dpd.RemoveValueChanged(grid.View, new EventHandler(grid_View_FixedColumnCountChanged));
			// Clear the provider after doing the removal.
			RequirementProvider = null;
			GC.SuppressFinalize(this);
		}

		//----------------------------------------------------------------------------------
		protected override string CalculateTitle()
		{
			// Title, description and icon all come from the provider, falling back to empty or
			// null when none is set; OnRequirementProviderChanged asks for them again on every
			// provider change.
			if (RequirementProvider != null)
				return RequirementProvider.Title;
			return String.Empty;
		}

		//----------------------------------------------------------------------------------
		protected override string CalculateDescription()
		{
			if (RequirementProvider != null)
				return RequirementProvider.Description;
			return String.Empty;
		}

		//----------------------------------------------------------------------------------
		protected override ImageSource CalculateImageSource()
		{
			if (RequirementProvider != null)
				return RequirementProvider.ImageSource;
			return null;
		}

		//----------------------------------------------------------------------------------
		protected override void BindToProject(Project oldProject, Project project)
		{
			// Tracks the custom property definitions of the current project only, so events from a
			// previous project stop; ReceiveWeakEvent does nothing for this sender because the
			// column menu's collection reacts to these changes instead.
			if (oldProject != null)
			{
				CollectionChangedEventManager.RemoveListener(oldProject.CustomPropertyDefinitions, this);
			}
			if (project != null)
			{
				CollectionChangedEventManager.AddListener(project.CustomPropertyDefinitions, this);
			}
			rebindView();
			// Applies the shared highlight setting, which may have been toggled in another pane
			// since this one was bound.
			grid.HighlightIncomplete = GridUtility.HighlightIncompleteRequirements;
		}

		//----------------------------------------------------------------------------------
		private void rebindView()
		{
			// Rebuilds everything the grid is bound to. Without a context it returns at once and
			// the old view stays attached.
			if (Context == null)
			{
				return;
			}

			// Unbind any existing view
			if (mView != null)
			{
				// Detaches from the old view: sort and group descriptions, each auto-filter value
				// list, then the facade list. The cast holds because ItemsSource is set to a
				// DataGridCollectionView whenever mView is non-null.
				DataGridCollectionView view = (DataGridCollectionView)grid.ItemsSource;

				CollectionChangedEventManager.RemoveListener(view.SortDescriptions, this);
				CollectionChangedEventManager.RemoveListener(view.GroupDescriptions, this);

				IDictionary<string, IList> dictFilters = view.AutoFilterValues;
				foreach (var list in dictFilters.Values)
				{
					INotifyCollectionChanged iNot = list as INotifyCollectionChanged;
					if (iNot != null)
					{
						CollectionChangedEventManager.RemoveListener(iNot, this);
					}
				}

				CollectionChangedEventManager.RemoveListener(mView, this);
			}

			// A view needs both a project and a provider; otherwise the grid is emptied and the
			// count shows the empty status.
			if (Context.Project != null && RequirementProvider != null)
			{
				mView = new FlatRequirementView(Context.Project, RequirementProvider);
				mViewRequirementProvider = RequirementProvider;
				mViewContext = Context;
			}
			else
			{
				mView = null;
				mViewRequirementProvider = null;
				mViewContext = Context;
			}

			// Finds the column menu by position: the header context menu's first item is the
			// StackPanel, whose first child is the Menu declared in XAML. Reordering that markup
			// breaks these casts.
			Menu columnMenu = (Menu)((StackPanel)grid.ColumnHeaderContextMenu.Items[0]).Children[0];
			AvailableColumnCollection columns = columnMenu.ItemsSource as AvailableColumnCollection;
			// The previous column list loses its handler and is unhooked before a new one is built
			// for the current project.
			if (columns != null)
			{
				columns.CollectionChanged -= new NotifyCollectionChangedEventHandler(availableColumnCollection_CollectionChanged);
				columns.Unhook();
			}
			columns = new AvailableColumnCollection(Context.Project, new string[0]);
			columns.CollectionChanged += new NotifyCollectionChangedEventHandler(availableColumnCollection_CollectionChanged);
			columnMenu.ItemsSource = columns;

			if (mView != null)
			{
				// Distinct values for the auto-filter drop-downs are computed from the already
				// filtered rows, and the AND/OR mode starts from the user setting.
				DataGridCollectionView view = new DataGridCollectionView(mView);
				view.DistinctValuesConstraint = DistinctValuesConstraint.Filtered;
				view.AutoFilterMode = Settings.Default.FlatGrid_ToggleAutoFilterAndOr;

				// Binds AutoFilterModeProperty to the user setting, so
				// executeToggleAutoFilterAndOr only has to change the setting for
				// OnAutoFilterModeChanged to update the view.
				var oBinding = new Binding("FlatGrid_ToggleAutoFilterAndOr");
				oBinding.Source = Settings.Default;
				SetBinding(AutoFilterModeProperty, oBinding);

				// Sort and group changes are watched as layout changes and mView changes update
				// the count. Each auto-filter value list is watched, so picking filter values both
				// updates the count and marks the layout changed.
				CollectionChangedEventManager.AddListener(view.SortDescriptions, this);
				CollectionChangedEventManager.AddListener(view.GroupDescriptions, this);
				grid.ItemsSource = view;
				CollectionChangedEventManager.AddListener(mView, this);
				IDictionary<string, IList> dictFilters = view.AutoFilterValues;
				foreach (var list in dictFilters.Values)
				{
					INotifyCollectionChanged iNot = list as INotifyCollectionChanged;
					if (iNot != null)
					{
						CollectionChangedEventManager.AddListener(iNot, this);
					}
				}
			}
			else
			{
				grid.ItemsSource = null;
			}
			showRequirementCount();
		}

		//----------------------------------------------------------------------------------
		private void resetKnownColumns()
		{
			// Rebuilds the watched list from the grid's current columns; each column gets
			// VisiblePosition and Width handlers so dragging or resizing a column marks the layout
			// changed.
			var dpd0 = DependencyPropertyDescriptor.FromProperty(ColumnBase.VisiblePositionProperty, typeof(ColumnBase));
			var dpd1 = DependencyPropertyDescriptor.FromProperty(ColumnBase.WidthProperty, typeof(ColumnBase));

			clearKnownColumns();
			foreach (ColumnBase column in grid.Columns)
			{
				mKnownColumns.Add(column);
				dpd0.AddValueChanged(column, new EventHandler(column_LayoutPropertyChanged));
				dpd1.AddValueChanged(column, new EventHandler(column_LayoutPropertyChanged));
			}
		}

		//----------------------------------------------------------------------------------
		private void clearKnownColumns()
		{
			// Detaches the handlers from every watched column and empties the list; on the very
			// first call the list does not exist yet, so it is only created.
			var dpd0 = DependencyPropertyDescriptor.FromProperty(ColumnBase.VisiblePositionProperty, typeof(ColumnBase));
			var dpd1 = DependencyPropertyDescriptor.FromProperty(ColumnBase.WidthProperty, typeof(ColumnBase));

			if (mKnownColumns != null)
			{
				foreach (ColumnBase column in mKnownColumns)
				{
					dpd0.RemoveValueChanged(column, new EventHandler(column_LayoutPropertyChanged));
					dpd1.RemoveValueChanged(column, new EventHandler(column_LayoutPropertyChanged));
				}
				mKnownColumns.Clear();
			}
			else
			{
				mKnownColumns = new List<ColumnBase>();
			}
		}

		//----------------------------------------------------------------------------------
		private void column_LayoutPropertyChanged(object sender, EventArgs e)
		{
			handleGridSetupChanged();
		}

		//----------------------------------------------------------------------------------
		private void grid_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Only shrinking matters: when the grid gets shorter the current row may drop below
			// the visible area, so it is scrolled back into view. Growing leaves the scroll
			// position alone.
			double nextHeight = grid.ActualHeight;
			if (nextHeight < mLastGridHeight)
			{
				// Shrinking is exactly the case where the current item might get hidden out of view.
				if (grid.CurrentItem != null)
				{
					grid.BringItemIntoView(grid.CurrentItem);
				}
			}
			mLastGridHeight = nextHeight;
		}

		//----------------------------------------------------------------------------------
		private void grid_Columns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Keeps mKnownColumns and the handlers in step with the grid: Remove and Replace
			// detach old items, Add and Replace attach new ones, Reset rescans everything, and a
			// Move only reports the layout change.
			var dpd0 = DependencyPropertyDescriptor.FromProperty(ColumnBase.VisiblePositionProperty, typeof(ColumnBase));
			var dpd1 = DependencyPropertyDescriptor.FromProperty(ColumnBase.WidthProperty, typeof(ColumnBase));
			if ((e.Action == NotifyCollectionChangedAction.Remove) || (e.Action == NotifyCollectionChangedAction.Replace))
			{
				foreach (ColumnBase column in e.OldItems)
				{
					mKnownColumns.Remove(column);
					dpd0.RemoveValueChanged(column, new EventHandler(column_LayoutPropertyChanged));
					dpd1.RemoveValueChanged(column, new EventHandler(column_LayoutPropertyChanged));
				}
			}
			if ((e.Action == NotifyCollectionChangedAction.Add) || (e.Action == NotifyCollectionChangedAction.Replace))
			{
				foreach (ColumnBase column in e.NewItems)
				{
					mKnownColumns.Add(column);
					dpd0.AddValueChanged(column, new EventHandler(column_LayoutPropertyChanged));
					dpd1.AddValueChanged(column, new EventHandler(column_LayoutPropertyChanged));
				}
			}
			if (e.Action == NotifyCollectionChangedAction.Reset)
			{
				resetKnownColumns();
			}
			handleGridSetupChanged();
		}

		//----------------------------------------------------------------------------------
		private void grid_View_FixedColumnCountChanged(object sender, EventArgs e)
		{
			// Freezing or unfreezing columns is a layout change like moving or resizing one.
			handleGridSetupChanged();
		}

		//----------------------------------------------------------------------------------
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId="0")]
		protected override void InitializeCommands(CommandTable commandTable)
		{
			// Each command pairs a can callback with an execute callback; Cut, Copy and Paste use
			// the standard application commands, which is why the grid's own Copy binding is
			// removed in the constructor.
			commandTable.AddCommand(ProjectCommands.AddRequirement, new CommandCallback(canAddRequirement), new CommandCallback(executeAddRequirement));
			commandTable.AddCommand(ProjectCommands.DeleteSelectedItem, new CommandCallback(canDelete), new CommandCallback(executeDelete));
			commandTable.AddCommand(ProjectCommands.DefineRequirement, new CommandCallback(canDefineRequirement), new CommandCallback(executeDefineRequirement));
			commandTable.AddCommand(ProjectCommands.SelectCategory, new CommandCallback(canSelectCategory), new CommandCallback(executeSelectCategory));
			commandTable.AddCommand(GridCommands.ToggleColumnVisibility, new CommandCallback(canToggleColumnVisibility), new CommandCallback(executeToggleColumnVisibility));
			commandTable.AddCommand(GridCommands.ToggleCustomColumnVisibility, new CommandCallback(canToggleCustomColumnVisibility), new CommandCallback(executeToggleCustomColumnVisibility));
			commandTable.AddCommand(ProjectCommands.AlternateAddRequirement, new CommandCallback(canAlternateAddRequirement), new CommandCallback(executeAlternateAddRequirement));
			commandTable.AddCommand(ProjectCommands.AlternateRemoveRequirement, new CommandCallback(canAlternateRemoveRequirement), new CommandCallback(executeAlternateRemoveRequirement));
			commandTable.AddCommand(ApplicationCommands.Cut, new CommandCallback(canCut), new CommandCallback(executeCut));
			commandTable.AddCommand(ApplicationCommands.Copy, new CommandCallback(canCopy), new CommandCallback(executeCopy));
			commandTable.AddCommand(ApplicationCommands.Paste, new CommandCallback(canPaste), new CommandCallback(executePaste));
			commandTable.AddCommand(ProjectCommands.GenerateRequirementReport, new CommandCallback(canGenerateRequirementReport), new CommandCallback(executeGenerateRequirementReport));
			commandTable.AddCommand(ProjectCommands.GenerateComparisonRequirementReport, new CommandCallback(canGenerateComparisonRequirementReport), new CommandCallback(executeGenerateComparisonRequirementReport));
			commandTable.AddCommand(DocumentCommands.RequirementReportOptions, new CommandCallback(canRequirementReportOptions), new CommandCallback(executeRequirementReportOptions));
			commandTable.AddCommand(GridCommands.ExportToExcel, new CommandCallback(canExportToExcel), new CommandCallback(executeExportToExcel));
			commandTable.AddCommand(GridCommands.ToggleAutoFilterAndOr, new CommandCallback(canToggleAutoFilterAndOr), new CommandCallback(executeToggleAutoFilterAndOr));
			commandTable.AddCommand(GridCommands.ClearFilters, new CommandCallback(canClearFilters), new CommandCallback(executeClearFilters));
			commandTable.AddCommand(ProjectCommands.GoToRequirement, new CommandCallback(canGoToRequirement), new CommandCallback(executeGoToRequirement));
			commandTable.AddCommand(GridCommands.SaveGridSetup, new CommandCallback(canSaveGridSetup), new CommandCallback(executeSaveGridSetup));
			commandTable.AddCommand(GridCommands.SelectGridSetup, new CommandCallback(canSelectGridSetup), new CommandCallback(executeSelectGridSetup));
			commandTable.AddCommand(ApplicationCommands.Print, new CommandCallback(canPrint), new CommandCallback(executePrint));
			
		}

		//----------------------------------------------------------------------------------
		private bool canPrint(ICommand command, Object parameter)
		{
			return Context != null;
		}

		//----------------------------------------------------------------------------------
		private bool executePrint(ICommand command, Object parameter)
		{
			// Printing needs a context because the project name passed to the grid's Print comes
			// from it.
			if (Context == null)
			{
				return false;
			}

			grid.Print(Context.GetUserVisibleProjectName(), false, true);

			return true;
		}

		//----------------------------------------------------------------------------------
		protected override void LoadGlobalSettings()
		{
			// Do nothing.
			// The grid setup is per-project, not global, so there is nothing to do here.
		}

		//----------------------------------------------------------------------------------
		protected override void SaveGlobalSettings()
		{
			// Do nothing.
			// The grid setup is per-project, not global, so there is nothing to do here.
		}

		//----------------------------------------------------------------------------------
		protected override void LoadProjectSettings()
		{
			// Do nothing.
			// The grid setup is handled through other mechanisms.
		}

		//----------------------------------------------------------------------------------
		protected override void SaveProjectSettings()
		{
			// Do nothing.
			// The grid setup is handled through other mechanisms.
		}
		#endregion

		#region Grid setup
		//----------------------------------------------------------------------------------
		private void applyColumnSettings(ColumnSettingsCollection columns)
		{
			// Removes columns from the end so the remaining indices stay valid, then rebuilds the
			// grid from the saved list for the current project.
			for (int i = grid.Columns.Count - 1; i >= 0; i--)
			{
				grid.Columns.RemoveAt(i);
			}
			ColumnHelper.AddSavedColumnsToGrid(grid, Context.Project, columns);
		}

		//----------------------------------------------------------------------------------
		private ColumnSettingsCollection getCurrentColumnSettings(bool skipCustomPropertyColumns)
		{
			// Reads visible columns in visible order. Built-in columns are keyed by field name;
			// custom-property columns share the key _Custom and are told apart by
			// CustomPropertyId. Example: Name at 200 and property 12 at 100 give Name/200 and
			// _Custom/12/100, or only Name/200 when skipCustomPropertyColumns is true.
			ColumnSettingsCollection results = new ColumnSettingsCollection();
			results.Clear();

			int numColumns = grid.VisibleColumns.Count;

			for (int i = 0; i < numColumns; i++) 
			{
				ColumnBase column = grid.VisibleColumns[i];
				if (column.Visible)
				{
					if (!ColumnHelper.IsCustomPropertyColumn(column))
					{
						results.Add(new ColumnSettings() { ColumnKey = column.FieldName, Width = (double)column.Width });
					}
					else if (!skipCustomPropertyColumns)
					{
						ColumnSettings setting = new ColumnSettings();
						setting.ColumnKey = "_Custom";
						setting.CustomPropertyId = ColumnHelper.GetCustomPropertyId(column);
						setting.Width = (double)column.Width;
						results.Add(setting);
					}
				}
			}
			return results;
		}
		#endregion

		#region Request event handlers
		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		//----------------------------------------------------------------------------------
		private void grid_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Moving to another column seals the open new-requirement transaction, so later edits
			// become undo steps of their own.
			if (e.PropertyName == "CurrentColumn")
			{
				finishTransaction();
			}
		}

		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		//----------------------------------------------------------------------------------
		private void grid_SelectedItemChanged(object sender, EventArgs e)
		{
			// Publishes the selection: the active requirement is looked up by facade Id in the
			// project, and the creator gets both the selected id and all selected ids. With no
			// selected facade all three are cleared.
			if ((mView != null) && (Context != null) && Context.Project != null && Creator != null)
			{
				RequirementFacade selectedFacade = grid.SelectedItem as RequirementFacade;
				if (selectedFacade != null)
				{
					ActiveRequirement = Context.Project.Requirements.GetById(selectedFacade.Id);
					Creator.SelectedId = selectedFacade.Id;
					Creator.SelectedIds = getSelectedIds();
				}
				else
				{
					ActiveRequirement = null;
					Creator.SelectedId = null;
					Creator.SelectedIds = null;
				}
			}
			// Any selection change also seals a pending new-item transaction, even when there is
			// no view.
			finishTransaction();
		}

		//----------------------------------------------------------------------------------
		private void showRequirementCount()
		{
			// Example: the view holds 120 requirements and filters leave 40 rows, so the filtered
			// format gets 40 and 120; with no filter both counts are 120 and the unfiltered format
			// is used.
			if (mView == null)
			{
				sepRequirementCount.Label = Properties.Resources.Grid_Status_Empty;
			}
			else
			{
				int filterCount;
				try
				{
					filterCount = grid.Items.Count;
				}
				catch (InvalidOperationException)
				{
					// The grid may still be in the process of updating its group counts,
					// so requeue this method call for a little bit later.
					Dispatcher.BeginInvoke(new ThreadStart(showRequirementCount));
					return;
				}

				if (filterCount == mView.Count)
				{
					sepRequirementCount.Label = String.Format(CultureInfo.CurrentCulture, Properties.Resources.Grid_Status_UnfilteredFormat, mView.Count);
				}
				else
				{
					sepRequirementCount.Label = String.Format(CultureInfo.CurrentCulture, Properties.Resources.Grid_Status_FilteredFormat, filterCount, mView.Count);
				}
			}
		}

		//----------------------------------------------------------------------------------
		private void btnHighlightIncompleteRequirements_Click(object sender, ExecuteRoutedEventArgs e)
		{
			// Flips a shared static setting, so other panes pick it up the next time they bind to
			// a project.
			GridUtility.HighlightIncompleteRequirements = !GridUtility.HighlightIncompleteRequirements;
			grid.HighlightIncomplete = GridUtility.HighlightIncompleteRequirements;
		}

		//----------------------------------------------------------------------------------
		private void newRequirementPane_RequirementSelected(object sender, RequirementSelectedEventArgs e)
		{
			// Picking a requirement in the new-requirement pane moves this grid to the same
			// requirement.
			SelectedItem = e.Requirement;
		}

		//----------------------------------------------------------------------------------
		private void newRequirementPane_QueryAddRequirement(object sender, QueryAddItemEventArgs e)
		{
			if (Context != null && Context.Project != null)
			{
				// Adds with the typed name and without focusing the grid, so typing continues in
				// the new-requirement pane.
				addRequirement(e.Name, false);
			}
		}

		//----------------------------------------------------------------------------------
		protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
		{
			// Leaving the pane ends any open new-requirement transaction before the base handling
			// runs.
			finishTransaction();
			base.OnLostKeyboardFocus(e);
		}

		//----------------------------------------------------------------------------------
		private void finishTransaction()
		{
			// Sealing closes the held transaction to further merges; clearing the field means it
			// is sealed only once.
			if (mNewItemTransaction != null)
			{
				mNewItemTransaction.Seal();
				mNewItemTransaction = null;
			}
		}

		//----------------------------------------------------------------------------------
		private void availableColumnCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Runs when the set of available columns changes. The first pass removes
			// custom-property columns whose definition is gone, remembering the visible ones and
			// their positions; the second re-adds remembered columns whose definition is back.
			// Example: deleting property 7 removes its column at position 3, and undoing the
			// deletion restores it at 3.
			if (Context == null || Context.Project == null)
			{
				return;
			}

			// Walks backwards because removeColumn shrinks grid.Columns during the loop.
			for (int i = grid.Columns.Count - 1; i >= 0; i--)
			{
				ColumnBase col = grid.Columns[i];
				if (ColumnHelper.IsCustomPropertyColumn(col))
				{
					long id = ColumnHelper.GetCustomPropertyId(col);
					if (!Context.Project.CustomPropertyDefinitions.ContainsId(id))
					{
						if (col.Visible)
						{
							if (mAutoRemovedColumns == null)
							{
								mAutoRemovedColumns = new Dictionary<long, RemovedColumnInfo>();
							}
							mAutoRemovedColumns[id] = new RemovedColumnInfo(col, (int)col.VisiblePosition);
						}
						removeColumn(col);
					}
				}
			}
			if (mAutoRemovedColumns != null)
			{
				// Suspend the sort descriptions, because the restoration of columns recreates the sorting behavior
				// in an unsuspendable way.
				performWhileSuspendingGrid(delegate()
				{
					// ItemsSource is detached while columns are added and restored afterward. Ids
					// whose definitions are still missing stay in the dictionary for a later
					// return.
					IEnumerable previousItemSource = grid.ItemsSource;
					grid.ItemsSource = null;

					foreach (var prop in Context.Project.CustomPropertyDefinitions)
					{
						RemovedColumnInfo info;
						if (mAutoRemovedColumns.TryGetValue(prop.Id, out info))
						{
							addColumn(info.Column, info.Index);
							mAutoRemovedColumns.Remove(prop.Id);
						}
					}

					grid.ItemsSource = previousItemSource;
				});
			}
		}
		#endregion

		#region Weak Event handlers
		//----------------------------------------------------------------------------------
		public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			// Single entry point for every weak event. Terminated closes the pane and TitleChanged
			// recomputes the title; true tells the manager the event was handled, and any other
			// manager type gets false.
			if (managerType == typeof(TerminatedEventManager))
			{
				if (Context != null)
				{
					Context.ContentPaneManager.ClosePane(this);
				}
				return true;
			}
			else if (managerType == typeof(TitleChangedEventManager))
			{
				ResetTitle();
				return true;
			}
			else if (managerType == typeof(CollectionChangedEventManager))
			{
				// Collection changes are told apart by sender: mView only affects the count, sort
				// and group descriptions are layout changes, and the remaining senders are
				// auto-filter value lists, which change both. Custom property definitions fall
				// through to nothing here.
				if (sender == mView)
				{
					showRequirementCount();
				}
				else if (Context == null || Context.Project == null || sender != Context.Project.CustomPropertyDefinitions)
				{
					DataGridCollectionView view = grid.ItemsSource as DataGridCollectionView;
					if (view != null && 
						(sender == view.SortDescriptions || sender == view.GroupDescriptions))
					{
						handleGridSetupChanged();
					}
					else
					{
						showRequirementCount();
						handleGridSetupChanged();
					}
				}
				return true;
			}
			return false;
		}
		#endregion

		#region Drag and drop
		//----------------------------------------------------------------------------------
		private void columnMenu_Opened(Object sender, RoutedEventArgs e)
		{
			// Finds which header was right-clicked by hit-testing the header row at the mouse
			// position and walking up the visual tree to the enclosing ColumnManagerCell. Off a
			// cell the field stays null and new columns go at the end.
			mContextMenuColumn = null;
			ContextMenu menu = sender as ContextMenu;
			if (menu != null)
			{
				ColumnManagerRow row = menu.PlacementTarget as ColumnManagerRow;
				Point p = Mouse.GetPosition(row);
				HitTestResult result = VisualTreeHelper.HitTest(row, p);
				if (result != null)
				{
					DependencyObject hit = result.VisualHit;
					ColumnManagerCell cell = hit as ColumnManagerCell;
					while (hit != null && cell == null)
					{
						hit = VisualTreeHelper.GetParent(hit);
						cell = hit as ColumnManagerCell;
					}
					if (cell != null)
					{
						mContextMenuColumn = cell.ParentColumn;
					}
				}
			}
		}

		//----------------------------------------------------------------------------------
		private void columnMenu_Closed(Object sender, RoutedEventArgs e)
		{
			mContextMenuColumn = null;
		}

		//----------------------------------------------------------------------------------
		private void mDragController_QueryBeginDrag(object sender, BeginDragEventArgs e)
		{
			// A drag starts only when there is a current item. The data carries three formats: a
			// requirements image for copying, plain text of the grid's columns for other programs,
			// and the requirement ids with this pane's id for moves.
			if (SelectedItem == null)
			{
				return;
			}

			IList<Requirement> selectedItems = getSelectedItems();
			Requirement[] array = new Requirement[selectedItems.Count];
			IdPair[] idPairs = new IdPair[selectedItems.Count];
			for (int i = 0; i < array.Length; i++)
			{
				idPairs[i] = selectedItems[i].IdPair;
				array[i] = selectedItems[i];
			}

			string text = GridExportUtility.GetText(Context.Project, array, grid.Columns);
			e.Data.SetData(typeof(MemoryDataImage), ClipboardUtility.GetRequirementsImage(array));
			e.Data.SetData(DataFormats.Text, text);
			e.Data.SetData(typeof(DraggedItemsInfo), new DraggedItemsInfo(idPairs, mGridId));
			e.AllowedEffects = DragDropEffects.Copy | DragDropEffects.Move;
		}

		//----------------------------------------------------------------------------------
		private void mDragController_QueryCanDrop(object sender, CanDropEventArgs e)
		{
			// Effects are computed from scratch. Copy needs requirement data and Move needs ids
			// from this application that include REQ entries, both only while the provider accepts
			// new requirements. Effects the base ContentPane supports are added on top, and then
			// no drop indicator is drawn.
			e.SupportedEffects = DragDropEffects.None;
			if (Context != null && Context.Project != null && RequirementProvider != null && RequirementProvider.CanAddRequirement(Context))
			{
				if (e.Data.GetDataPresent(typeof(MemoryDataImage)))
				{
					e.SupportedEffects |= DragDropEffects.Copy;
				}

				if (e.Data.GetDataPresent(typeof(DraggedItemsInfo)))
				{
					DraggedItemsInfo draggedItemsInfo = (DraggedItemsInfo)e.Data.GetData(typeof(DraggedItemsInfo));
					if (draggedItemsInfo.IsFromCurrentApplication && draggedItemsInfo.HasIdType("REQ"))
					{
						e.SupportedEffects |= DragDropEffects.Move;
					}
				}
			}

			DragDropEffects inherited = ContentPane.GetSupportedDropEffects(e.Data);
			if (inherited != DragDropEffects.None)
			{
				e.SupportedEffects |= inherited;
				e.IndicatorType = DropIndicatorType.None;
			}
		}

		//----------------------------------------------------------------------------------
		private void mDragController_Drop(object sender, DropEventArgs e)
		{
			// Copy wins when both flags are set because it is tested first. Requirement data is
			// pasted; anything else goes to the base ContentPane handler, which also receives
			// every drop when this provider does not accept new requirements.
			if (Context != null && Context.Project != null && RequirementProvider != null && RequirementProvider.CanAddRequirement(Context))
			{
				if ((e.Effects & DragDropEffects.Copy) == DragDropEffects.Copy)
				{
					if (e.Data.GetDataPresent(typeof(MemoryDataImage)))
					{
						MemoryDataImage image = (MemoryDataImage)e.Data.GetData(typeof(MemoryDataImage));
						paste(image);
					}
					else
					{
						ContentPane.HandleDrop(e.Data, Window.GetWindow(this) ?? (IInputElement)this);
					}
				}
				else if ((e.Effects & DragDropEffects.Move) == DragDropEffects.Move)
				{
					if (e.Data.GetDataPresent(typeof(DraggedItemsInfo)))
					{
						DraggedItemsInfo draggedItemsInfo = (DraggedItemsInfo)e.Data.GetData(typeof(DraggedItemsInfo));
						// A move onto the same grid is ignored because mGridId matches. Otherwise
						// each existing REQ id whose category differs from SourceCategory is
						// recategorised inside one held transaction. Example: three dragged
						// requirements, one already in the target category, record two actions and
						// select the first moved one.
						if (draggedItemsInfo.IsFromCurrentApplication && draggedItemsInfo.HasIdType("REQ") && draggedItemsInfo.OtherId != mGridId)
						{
							MergableTransactionAction transaction = new MergableTransactionAction(Properties.Resources.FlatGridPane_DropRequirements);
							Context.Controller.ExecuteHold(transaction);
							Requirement firstRequirementMoved = null;
							try
							{
								foreach (IdPair pair in draggedItemsInfo.IdPairs)
								{
									Requirement requirement;
									if (pair.IdType == "REQ" && Context.Project.Requirements.TryGetById(pair.Value, out requirement))
									{
										if (requirement.Category != RequirementProvider.SourceCategory)
										{
											if (firstRequirementMoved == null)
											{
												firstRequirementMoved = requirement;
											}
											Context.Controller.Execute(RequirementPropertyActions.Category(requirement, RequirementProvider.SourceCategory));
										}
									}
								}
							}
							finally
							{
								// If nothing was recategorised, the empty held transaction is
								// undone so no empty step lands in the undo history.
								if (transaction.HasActions)
								{
									Context.Controller.FinishHold();
									if (firstRequirementMoved != null)
									{
										SelectedItem = firstRequirementMoved;
									}
								}
								else
								{
									Context.Controller.Undo();
								}
							}
						}
					}
					else
					{
						ContentPane.HandleDrop(e.Data, Window.GetWindow(this) ?? (IInputElement)this);
					}
				}
			}
			else
			{
				ContentPane.HandleDrop(e.Data, Window.GetWindow(this) ?? (IInputElement)this);
			}
		}
		#endregion

		#region Clipboard
		//----------------------------------------------------------------------------------
		private void paste(MemoryDataImage image)
		{
			// Builds an add action from the image that places new items in the provider's new-item
			// category. A temporary handler records the last requirement reported as added, and
			// finally removes it even if the action throws. Example: pasting three requirements
			// leaves the third selected.
			AddRequirementsFromImageAction action = new AddRequirementsFromImageAction(image);
			if (RequirementProvider != null)
			{
				action.CategoryId = RequirementProvider.NewItemCategoryId;
			}

			Requirement lastAdded = null;
			NotifyCollectionChangedEventHandler handler = delegate(object sender, NotifyCollectionChangedEventArgs e)
			{
				if (e.Action == NotifyCollectionChangedAction.Add)
				{
					lastAdded = (Requirement)e.NewItems[e.NewItems.Count - 1];
				}
			};

			INotifyCollectionChanged requirements = Context.Project.Requirements;
			try
			{
				requirements.CollectionChanged += handler;
				Context.Controller.Execute(action);
			}
			finally
			{
				requirements.CollectionChanged -= handler;
			}

			if (lastAdded != null)
			{
				SelectedItem = lastAdded;
			}
		}
		#endregion

		#region Commands
		//----------------------------------------------------------------------------------
		private bool canAddRequirement(ICommand command, Object parameter)
		{
			// Normal and alternate commands share their cores, and the provider's
			// UseAlternateAddAndRemove flag enables exactly one pair. The alternate pair is bound
			// to the Insert and Delete keys in the XAML.
			return canAddRequirementCore(false);
		}

		//----------------------------------------------------------------------------------
		private bool executeAddRequirement(ICommand command, Object parameter)
		{
			return executeAddRequirementCore(false);
		}

		//----------------------------------------------------------------------------------
		private bool canDelete(ICommand command, Object parameter)
		{
			return canDeleteCore(false);
		}
		
		//----------------------------------------------------------------------------------
		private bool executeDelete(ICommand command, Object parameter)
		{
			return executeDeleteCore(command, false);
		}

		//----------------------------------------------------------------------------------
		private bool canAlternateAddRequirement(ICommand command, Object parameter)
		{
			return canAddRequirementCore(true);
		}

		//----------------------------------------------------------------------------------
		private bool executeAlternateAddRequirement(ICommand command, Object parameter)
		{
			return executeAddRequirementCore(true);
		}

		//----------------------------------------------------------------------------------
		private bool canAlternateRemoveRequirement(ICommand command, Object parameter)
		{
			return canDeleteCore(true);
		}

		//----------------------------------------------------------------------------------
		private bool executeAlternateRemoveRequirement(ICommand command, Object parameter)
		{
			return executeDeleteCore(command, true);
		}

		//----------------------------------------------------------------------------------
		private bool canAddRequirementCore(bool alternate)
		{
			return RequirementProvider != null && RequirementProvider.UseAlternateAddAndRemove == alternate && RequirementProvider.CanAddRequirement(Context);
		}

		//----------------------------------------------------------------------------------
		private bool executeAddRequirementCore(bool alternate)
		{
			if (RequirementProvider == null || RequirementProvider.UseAlternateAddAndRemove != alternate || !RequirementProvider.CanAddRequirement(Context))
			{
				return false;
			}
			
			// The normal command focuses the new row for editing; the alternate one does not.
			addRequirement(null, !alternate);
			
			return true;
		}

		//----------------------------------------------------------------------------------
		private void addRequirement(string name, bool focus)
		{
			// Unless the provider uses alternate add and remove, the addition is wrapped in a held
			// NewRequirementTransactionAction that is either finished or rolled back at the end;
			// alternate providers add without any wrapping here.
			finishTransaction();

			NewRequirementTransactionAction transaction = null;

			if (!RequirementProvider.UseAlternateAddAndRemove)
			{
				transaction = new NewRequirementTransactionAction(Properties.Resources.ProjectCommands_AddRequirement_Name);
				Context.Controller.ExecuteHold(transaction);
			}

			Requirement requirement = RequirementProvider.AddRequirement(Context);
			if (transaction != null)
			{
				bool doFinishHold = false;
				// When the provider added nothing, doFinishHold stays false and the hold is rolled
				// back.
				if (requirement != null && transaction.HasActions)
				{
					RequirementFacade facade = mView.GetFacadeForItem(requirement);
					if (facade != null)
					{
						if (name != null)
						{
							facade.Name = name;
						}
						// Forces a layout pass so the grid's rows reflect the new facade before
						// visibility is checked and its row container is looked up.
						grid.UpdateLayout();

						// Check if the new requirement is shown (a filter may hide it)
						if (grid.Items.Contains(facade))
						{
							grid.CurrentColumn = grid.Columns["Name"];
							grid.CurrentItem = facade;
							if (focus)
							{
								// Focus and BeginEdit are deferred through the dispatcher so they
								// run after the grid has finished reacting to the new item. The
								// transaction is left open in mNewItemTransaction, so the name
								// typed into the cell merges into the same undo step.
								Dispatcher.BeginInvoke(new Action(delegate()
								{
									grid.Focus();

									DataRow row = grid.GetContainerFromItem(facade) as DataRow;
									if (row != null)
									{
										Cell firstCell = row.Cells["Name"];
										if (firstCell != null)
										{
											firstCell.BeginEdit();
										}
									}
								}));

								doFinishHold = true;
								mNewItemTransaction = transaction;
							}
							else
							{
								// Without focus the grid may still grab it, so the previously
								// focused element is remembered for grid_GotKeyboardFocus to
								// restore, and the transaction is sealed right away.
								mPreviousFocusedElement = Keyboard.FocusedElement;
								mPreviousFocusedElementTime = DateTimeOffset.Now;
								grid.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(grid_GotKeyboardFocus);
								transaction.Seal();
								doFinishHold = true;
							}
						}
						else
						{
							// Hidden by a filter: the user edits the new requirement in a
							// properties dialog instead. Cancelling leaves doFinishHold false, so
							// the transaction is rolled back and the requirement disappears.
							RequirementPropertiesDialog dlg = new RequirementPropertiesDialog();
							SetContext(dlg, Context);
							dlg.Requirement = facade;
							if (Context.ShowDialog(dlg) == true)
							{
								DataGridCollectionView view = grid.ItemsSource as DataGridCollectionView;
								if (view != null)
								{
									// Refresh after editing, since a dialog listens to events and can defer refresh
									view.Refresh();

									// Check again if the new requirement fits into the filter
									if (focus)
									{
										// After the refresh, this deferred check selects the new
										// row only if its edited values now pass the filter.
										Dispatcher.BeginInvoke(new Action(delegate()
										{
											grid.UpdateLayout();
											if (grid.Items.Contains(facade))
											{
												grid.CurrentColumn = grid.Columns["Name"];
												grid.CurrentItem = facade;
												grid.Focus();
											}
										}));
									}
									doFinishHold = true;
									mNewItemTransaction = transaction;
								}
								else
								{
									// The handler is subscribed only when no element was
									// remembered yet, since an earlier subscription is still
									// waiting and removes itself after firing once.
									bool isFirstTime = (mPreviousFocusedElement == null);
									mPreviousFocusedElement = Keyboard.FocusedElement;
									mPreviousFocusedElementTime = DateTimeOffset.Now;
									if (isFirstTime)
									{
										grid.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(grid_GotKeyboardFocus);
									}

									transaction.Seal();
									doFinishHold = true;
								}
							}
						}
					}
					else
					{
						// No facade exists for the new requirement: the addition is kept but
						// nothing is selected.
						transaction.Seal();
						doFinishHold = true;
					}
				}

				// FinishHold keeps the held actions as one step; UndoTo rolls everything back to
				// the transaction's start.
				if (doFinishHold)
				{
					Context.Controller.FinishHold();
				}
				else
				{
					Context.Controller.UndoTo(transaction);
				}
			}
		}

		//----------------------------------------------------------------------------------
		private void grid_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			// One-shot handler. Example: if the grid takes focus 200 ms after the add, focus goes
			// back to the remembered element; after one second it stays in the grid. Either way
			// the handler removes itself.
			if (mPreviousFocusedElement != null)
			{
				// This restores focus after a focus takeover that happens just after a requirement is added.

				if (DateTimeOffset.Now - mPreviousFocusedElementTime < TimeSpan.FromMilliseconds(750))
				{
					// Use a copy so as not to reference the pane as we dispatch,
					// which might otherwise result in a leak.
					IInputElement previousFocusedElement = mPreviousFocusedElement;
					Dispatcher.BeginInvoke(new Action(delegate()
					{
						Keyboard.Focus(previousFocusedElement);
					}));
				}

				mPreviousFocusedElement = null;
			}
			grid.GotKeyboardFocus -= new KeyboardFocusChangedEventHandler(grid_GotKeyboardFocus);
		}

		//----------------------------------------------------------------------------------
		private class NewRequirementTransactionAction : NewItemTransaction<Requirement>
		{
			public NewRequirementTransactionAction(string name)
				: base(name)
			{
			}
		}

		//----------------------------------------------------------------------------------
		private bool canDeleteCore(bool alternate)
		{
			// Deletion is allowed only for the command pair matching the provider's mode and only
			// if the provider accepts the current selection.
			return RequirementProvider != null && RequirementProvider.UseAlternateAddAndRemove == alternate && RequirementProvider.CanDeleteRequirements(Context, getSelectedItems());
		}

		//----------------------------------------------------------------------------------
		private bool executeDeleteCore(ICommand command, bool alternate)
		{
			// The selection is captured first, and that same list is checked and deleted inside
			// one transaction named after the command text.
			IList<Requirement> items = getSelectedItems();
			if (RequirementProvider == null || RequirementProvider.UseAlternateAddAndRemove != alternate || !RequirementProvider.CanDeleteRequirements(Context, items))
			{
				return false;
			}

			performTransaction(delegate()
			{
				RequirementProvider.DeleteRequirements(Context, items);
			}, CommandUtility.GetCommandText(command));

			return true;
		}

		//----------------------------------------------------------------------------------
		private bool canDefineRequirement(ICommand command, Object parameter)
		{
			// Enabled when a project is open and the grid's selected item is a requirement facade.
			if (Context.Project == null)
			{
				return false;
			}

			RequirementFacade facade = grid.SelectedItem as RequirementFacade;
			if (facade == null)
			{
				return false;
			}

			return true;
		}

		//----------------------------------------------------------------------------------
		private bool executeDefineRequirement(ICommand command, Object parameter)
		{
			// Opens the section that defines the current requirement. If no section defines it
			// yet, the user picks one, and when that section does not already list the requirement
			// a DefineRequirementInSectionAction records it. A newly defined requirement then
			// becomes the context's defining requirement.
			Section section = null;
			Requirement req = SelectedItem;
			if (req == null)
			{
				return false;
			}

			bool defined = false;
			if (req != null)
			{
				// Flattens every section's defined requirements and keeps the sections listing
				// this id; the first match is used when several sections define it.
				var list = from s in Context.Project.Sections
						   from r in s.DefinedRequirements
						   where r.Id == req.Id
						   select s;

				if (list.Count() > 0)
				{
					section = list.First();
				}

				if (section == null)
				{
					SectionSelectorDialog dlg = new SectionSelectorDialog();
					dlg.Context = Context;
					dlg.DefinedRequirement = req;
					Context.ShowDialog(dlg, CommandUtility.GetCommandText(command), null,
						result =>
						{
							if (result)
							{
								section = dlg.SelectedSection;
								if (section != null && !section.DefinedRequirements.Contains(req))
								{
									var action = new DefineRequirementInSectionAction();
									action.RequirementId = req.Id;
									action.SectionId = section.Id;
									Context.Controller.Execute(action);
									defined = true;
								}

								return true;
							}

							return false;
						});
				}
			}

			if (section != null)
			{
				NavigationUtility.EditSection(Context.ContentPaneManager, section, req);
			}

			if (defined)
			{
				Context.DefiningRequirement = req;
			}

			return true;
		}

		//----------------------------------------------------------------------------------
		[SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId="parameter")]
		[SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId="command")]
		private bool canExpandAll(ICommand command, object parameter)
		{
			return mView != null;
		}

		//----------------------------------------------------------------------------------
		[SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId="parameter")]
		[SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId="command")]
		private bool executeExpandAll(ICommand command, object parameter)
		{
			// Expands or collapses every group at every nesting level; it does nothing when the
			// grid is not grouped.
			if (mView == null ||
				grid.Items.Groups == null)
			{
				return false;
			}
			
			foreach (CollectionViewGroup group in grid.Items.Groups)
			{
				expandCollapseGroup(group, true);
			}

			return true;
		}

		//----------------------------------------------------------------------------------
		[SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId="command")]
		[SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId="parameter")]
		private bool canCollapseAll(ICommand command, object parameter)
		{
			return mView != null;
		}

		//----------------------------------------------------------------------------------
		[SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId="parameter")]
		[SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId="command")]
		private bool executeCollapseAll(ICommand command, object parameter)
		{
			if (mView == null ||
				grid.Items.Groups == null)
			{
				return false;
			}

			foreach (CollectionViewGroup group in grid.Items.Groups)
			{
				expandCollapseGroup(group, false);
			}

			return true;
		}

		//----------------------------------------------------------------------------------
		[SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId="command")]
		private bool canExpandTo(ICommand command, object parameter)
		{
			// Requires a view and an int level as the parameter.
			if (mView == null)
			{
				return false;
			}
			if (!(parameter is int))
			{
				return false;
			}
			
			return true;
		}

		//----------------------------------------------------------------------------------
		[SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId="command")]
		private bool executeExpandTo(ICommand command, object parameter)
		{
			if (mView == null)
			{
				return false;
			}
			if (!(parameter is int))
			{
				return false;
			}

			// Levels count from 1 for the top groups, matching the start value passed to
			// expandCollapseGroupToLevel.
			int level = (int)parameter;
			if (grid.Items.Groups == null)
			{
				return false;
			}

			foreach (CollectionViewGroup group in grid.Items.Groups)
			{
				expandCollapseGroupToLevel(group, level, 1);
			}

			return true;
		}

		//----------------------------------------------------------------------------------
		private void expandCollapseGroup(CollectionViewGroup group, bool expand)
		{
			// Recurses into subgroups first and then sets the group itself, so children are set
			// before their parent.
			if (!group.IsBottomLevel)
			{
				foreach (CollectionViewGroup child in group.Items)
				{
					expandCollapseGroup(child, expand);
				}
			}

			if (expand)
			{
				grid.ExpandGroup(group);
			}
			else
			{
				grid.CollapseGroup(group);
			}
		}

		//----------------------------------------------------------------------------------
		private void expandCollapseGroupToLevel(CollectionViewGroup group, int maxLevel, int level)
		{
			// Example: grouped by three fields with maxLevel 2, top groups (level 1) and their
			// subgroups (level 2) are expanded and the third level is collapsed; maxLevel 0
			// collapses everything.
			if (!group.IsBottomLevel)
			{
				foreach (CollectionViewGroup child in group.Items)
				{
					expandCollapseGroupToLevel(child, maxLevel, level + 1);
				}
			}

			if (level <= maxLevel)
			{
				grid.ExpandGroup(group);
			}
			else
			{
				grid.CollapseGroup(group);
			}
		}

		//----------------------------------------------------------------------------------
		private bool canGoToRequirement(System.Windows.Input.ICommand command, object parameter)
		{
			return Context != null && Context.Project != null;
		}

		//----------------------------------------------------------------------------------
		private bool executeGoToRequirement(System.Windows.Input.ICommand command, object parameter)
		{
			if (Context != null && Context.Project != null)
			{
				// The dialog starts at the current requirement and only offers items in mView. If
				// the chosen requirement is filtered out, the user may clear all filters to reach
				// it; answering No leaves the selection unchanged.
				GoToRequirementDialog dlg = new GoToRequirementDialog();
				Requirement req = SelectedItem;
				if (req != null)
				{
					dlg.Id = req.Id;
				}
				else
				{
					dlg.Id = null;
				}
				
				dlg.SetAllowedItems(mView);
				if (Context.ShowDialog(dlg) == true)
				{
					long? i = dlg.Id;
					if (i != null && Context.Project.Requirements.TryGetById(i.Value, out req))
					{
						var facade = mView.GetFacadeForItem(req);
						if (!grid.Items.Contains(facade))
						{
							if (Context.MessageBox(Properties.Resources.Grid_UnfilterToNavigateToHiddenRequirementPrompt,
								Properties.Resources.DialogTitle, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
							{
								grid.ClearFilters();
							}
							else 
							{
								return true;
							}
						}
						SelectedItem = req;
					}
				}
				return true;
			}
			return false;
		}

		//----------------------------------------------------------------------------------
		private bool canToggleColumnVisibility(ICommand command, object parameter)
		{
			// Besides enabling, this sets the menu item's check mark: checked when a visible
			// column has the prototype's field name. Handled signals that the state was supplied.
			ICheckableCommandParameter checkable = parameter as ICheckableCommandParameter;
			if (checkable != null)
			{
				ColumnPrototype prototype = checkable.Tag as ColumnPrototype;
				if (prototype != null)
				{
					checkable.IsChecked = false;
					foreach (Column column in grid.VisibleColumns)
					{
						if (column.FieldName == prototype.PropertyName)
						{
							checkable.IsChecked = true;
							break;
						}
					}
					checkable.Handled = true;
					return true;
				}
			}

			return false;
		}

		//----------------------------------------------------------------------------------
		private bool executeToggleColumnVisibility(ICommand command, object parameter)
		{
			ICheckableCommandParameter checkable = parameter as ICheckableCommandParameter;
			if (checkable != null)
			{
				ColumnPrototype prototype = checkable.Tag as ColumnPrototype;
				if (prototype != null)
				{
					Column col = null;
					foreach (Column column in grid.VisibleColumns)
					{
						if (column.FieldName == prototype.PropertyName)
						{
							col = column;
							break;
						}
					}
					// A missing column is inserted after the right-clicked column and a present
					// one is removed; either way the layout counts as changed.
					if (col == null)
					{
						// Suspend the sort descriptions, because the restoration of columns recreates the sorting behavior
						// in an unsuspendable way.
						performTransaction(delegate()
						{
							IEnumerable previousItemSource = grid.ItemsSource;
							grid.ItemsSource = null;

							addColumn(ColumnHelper.EnsureColumn(grid, prototype.PropertyName), -1);

							grid.ItemsSource = previousItemSource;
						}, String.Empty);
						checkable.IsChecked = true;
					}
					else
					{
						removeColumn(col);
						checkable.IsChecked = false;
					}
					handleGridSetupChanged();

					checkable.Handled = true;
					return true;
				}
			}
			return false;
		}

		//----------------------------------------------------------------------------------
		private bool canToggleCustomColumnVisibility(ICommand command, object parameter)
		{
			ICheckableCommandParameter checkable = parameter as ICheckableCommandParameter;
			if (checkable != null)
			{
				CustomPropertyDefinition property = checkable.Tag as CustomPropertyDefinition;
				// Only definitions that still belong to the project are offered; a stale tag
				// leaves the command disabled.
				if (property != null && Context.Project.CustomPropertyDefinitions.Contains(property))
				{
					checkable.IsChecked = false;
					foreach (Column column in grid.VisibleColumns)
					{
						if (ColumnHelper.IsCustomPropertyColumn(column, property))
						{
							checkable.IsChecked = true;
							break;
						}
					}
					checkable.Handled = true;
					return true;
				}
			}

			return false;
		}

		//----------------------------------------------------------------------------------
		private bool executeToggleCustomColumnVisibility(ICommand command, object parameter)
		{
			ICheckableCommandParameter checkable = parameter as ICheckableCommandParameter;
			if (checkable != null)
			{
				CustomPropertyDefinition property = checkable.Tag as CustomPropertyDefinition;
				if (property != null  && Context.Project.CustomPropertyDefinitions.Contains(property))
				{
					Column column = null;
					foreach (Column col in grid.VisibleColumns)
					{
						if (ColumnHelper.IsCustomPropertyColumn(col, property))
						{
							column = col;
							break;
						}
					}
					// Same toggle as for built-in columns, with columns matched by custom property
					// instead of field name; the column collection handler reports the layout
					// change.
					if (column != null)
					{
						removeColumn(column);
						checkable.IsChecked = false;
					}
					else
					{
						column = ColumnHelper.EnsureColumn(grid, property);
						
						// Suspend the sort descriptions, because the restoration of columns recreates the sorting behavior
						// in an unsuspendable way.
						performTransaction(delegate()
						{
							IEnumerable previousItemSource = grid.ItemsSource;
							grid.ItemsSource = null;

							addColumn(column, -1);

							grid.ItemsSource = previousItemSource;
						}, String.Empty);
						
						checkable.IsChecked = true;
					}

					checkable.Handled = true;
					return true;
				}
			}

			return false;
		}

		//----------------------------------------------------------------------------------
		private void addColumn(ColumnBase column, int index)
		{
			// Index -1 means after the right-clicked column, or at the end when there is none.
			// Widths are reset to 100 for custom-property columns and to the table default for
			// built-in ones.
			if (index == -1)
			{
				if (mContextMenuColumn != null)
				{
					index = grid.VisibleColumns.IndexOf(mContextMenuColumn) + 1;
				}
				else
				{
					index = grid.VisibleColumns.Count;
				}
			}
			
			if (ColumnHelper.IsCustomPropertyColumn(column))
			{
				column.Width = new ColumnWidth(100);
			}
			else
			{
				column.Width = new ColumnWidth(ColumnHelper.ColumnTable[column.FieldName].DefaultWidth);
			}

			// Visible positions are renumbered from a snapshot in which the new column is expected
			// last. Example: visible A, B, C with index 1 give A 0, new column 1, B 2, C 3.
			grid.Columns.Add(column);

			ColumnBase[] visibleColumns = grid.VisibleColumns.ToArray();
			for (int i = 0; i < grid.VisibleColumns.Count; i++)
			{
				if (i < index)
				{
					visibleColumns[i].VisiblePosition = i;
				}
				else if (i == index)
				{
					column.VisiblePosition = i;
				}
				else
				{
					visibleColumns[i - 1].VisiblePosition = i;
				}
			}
		}

		//----------------------------------------------------------------------------------
		private void removeColumn(ColumnBase column)
		{
			// Parks the removed column at int.MaxValue, then renumbers the rest without gaps.
			// Example: removing B from A, B, C, D gives A 0, C 1, D 2.
			grid.Columns.Remove(column);
			column.VisiblePosition = int.MaxValue;
			for (int i = 0, count = grid.VisibleColumns.Count; i < count; i++)
			{
				grid.VisibleColumns[i].VisiblePosition = i;
			}
		}

		//----------------------------------------------------------------------------------
		private bool canSaveGridSetup(ICommand command, Object parameter)
		{
			// Saving needs settings, a provider that supports grid views and an unsaved, named
			// layout.
			return Context != null && Context.ProjectSettings != null && RequirementProvider != null && RequirementProvider.SupportsGridViews && IsGridSetupChanged;
		}

		//----------------------------------------------------------------------------------
		private bool executeSaveGridSetup(ICommand command, Object parameter)
		{
			if (Context != null && Context.ProjectSettings != null && RequirementProvider != null && RequirementProvider.SupportsGridViews)
			{
				// Search for existing setup
				GridSetup setup = null;
				// Setup names match case-insensitively; the loop does not stop at a hit, so when
				// several match the last one is used.
				foreach (GridSetup setupIter in Context.DirectProjectSettings.GridSetups)
				{
					if (String.Compare(setupIter.Name, GridSetupName, StringComparison.OrdinalIgnoreCase) == 0)
					{
						setup = setupIter;
					}
				}

				if (setup != null)
				{
					// Given a grid setup name that already exists in the grid setup list

					// Check if the grid setup name has been changed from the one currently loaded
					if (String.Compare(GridSetupName, mOriginalGridSetupName, StringComparison.OrdinalIgnoreCase) != 0)
					{
						// Example: setup Review is loaded, the user types Draft, and Draft already
						// exists, so saving asks before overwriting Draft. Saving again under the
						// loaded name asks nothing.
						if (Context.MessageBox(String.Format(CultureInfo.CurrentCulture, Properties.Resources.SaveGridSetup_OverwritePromptFormat, setup.Name),
							Properties.Resources.DialogTitle,
							MessageBoxButton.YesNo) == MessageBoxResult.No)
						{
							return false;
						}
					}

					// Save the change to the existing grid setup
					setup.ReadFromGrid(grid, Context);
				}
				else
				{
					// Given a grid setup name that does not already exist in the setup list

					// Create a new grid setup
					GridSetup setupNew = new GridSetup();
					setupNew.Name = GridSetupName;
					setupNew.ReadFromGrid(grid, Context);
					Context.DirectProjectSettings.GridSetups.Add(setupNew);
				}

				// Marks the project dirty so the new or changed setup is stored, records the saved
				// name as the loaded one and clears the changed state.
				Context.ForceDirty();
				mOriginalGridSetupName = GridSetupName;
				mIsGridSetupChangedInternal = false;
				resetIsGridSetupChanged();
				return true;
			}
			return false;
		}

		//----------------------------------------------------------------------------------
		private bool canSelectGridSetup(ICommand command, Object parameter)
		{
			CheckableCommandParameter options = parameter as CheckableCommandParameter;
			return Context != null && Context.ProjectSettings != null && RequirementProvider != null && RequirementProvider.SupportsGridViews && options != null && options.Tag is GridSetup;
		}

		//----------------------------------------------------------------------------------
		private bool executeSelectGridSetup(ICommand command, Object parameter)
		{
			// Applies the setup chosen in the ribbon combo box with last-used updates suppressed,
			// records it as loaded and unchanged, then stores the resulting layout as the
			// last-used setup once.
			CheckableCommandParameter options = parameter as CheckableCommandParameter;
			GridSetup setup = options != null ? options.Tag as GridSetup : null;
			if (Context != null && Context.ProjectSettings != null && RequirementProvider != null && RequirementProvider.SupportsGridViews && setup != null)
			{
				try
				{
					mIsApplyingGridSetup = true;
					setup.ApplyToGrid(grid, Context, false);
				}
				finally
				{
					mIsApplyingGridSetup = false;
				}
				mOriginalGridSetupName = setup.Name;
				GridSetupName = setup.Name;
				mIsGridSetupChangedInternal = false;
				resetIsGridSetupChanged();
				updateLastGridSetup();
				return true;
			}
			return false;
		}

		//----------------------------------------------------------------------------------
		private bool canCut(ICommand command, Object parameter)
		{
			// Cut is copy followed by delete; the short-circuit && means a failed copy skips the
			// delete.
			return canCopy(command, parameter) && canDelete(command, parameter);
		}

		//----------------------------------------------------------------------------------
		private bool executeCut(ICommand command, Object parameter)
		{
			return executeCopy(command, parameter) && executeDelete(command, parameter);
		}

		//----------------------------------------------------------------------------------
		private bool canCopy(ICommand command, Object parameter)
		{
			if (SelectedItem == null)
			{
				return false;
			}

			return true;
		}

		//----------------------------------------------------------------------------------
		private bool executeCopy(ICommand command, Object parameter)
		{
			// Puts the selected requirements on the clipboard in two formats: a MemoryDataImage
			// that paste and drop turn back into requirements, and text of the grid's columns for
			// other programs.
			Requirement item = SelectedItem;
			if (item == null)
			{
				return false;
			}

			IList<Requirement> selectedItems = getSelectedItems();
			Requirement[] array = new Requirement[selectedItems.Count];
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = selectedItems[i];
			}

			string text = GridExportUtility.GetText(Context.Project, array, grid.Columns);

			DataObject dataObject = new DataObject();
			dataObject.SetData(typeof(MemoryDataImage), ClipboardUtility.GetRequirementsImage(array));
			dataObject.SetData(DataFormats.Text, text);
			Clipboard.SetDataObject(dataObject);

			return true;
		}

		//----------------------------------------------------------------------------------
		private bool canPaste(ICommand command, Object parameter)
		{
			// Enabled only when the clipboard holds requirement data.
			IDataObject dataObject = Clipboard.GetDataObject();
			return Context != null &&
				Context.Project != null &&
				dataObject.GetDataPresent(typeof(MemoryDataImage));
		}

		//----------------------------------------------------------------------------------
		private bool executePaste(ICommand command, Object parameter)
		{
			if (Context != null && Context.Project != null)
			{
				IDataObject dataObject = Clipboard.GetDataObject();
				if (dataObject.GetDataPresent(typeof(MemoryDataImage)))
				{
					MemoryDataImage image = (MemoryDataImage)dataObject.GetData(typeof(MemoryDataImage));
					paste(image);
					return true;
				}
			}
			return false;
		}
		#endregion

		#region Report
		//--------------------------------------------------------------------------------------
		private bool canGenerateRequirementReport(ICommand command, Object parameter)
		{
			return ((Context != null) && (Context.Project != null) && 
				(RequirementProvider != null));
		}

		//----------------------------------------------------------------------------------
		private bool executeGenerateRequirementReport(ICommand command, Object parameter)
		{
			// Grouping fields are entered first, so a visible column that is also grouped stays
			// out of the column list and appears only as group headers. Example: grouped by
			// Category with visible Name, Category and Priority gives report columns Name and
			// Priority.
			int vl = grid.VisibleColumns.Count;
			List<RequirementReportColumn> visibleColumns = new List<RequirementReportColumn>(vl);
			
			Dictionary<string, RequirementReportColumn> columnTable = new Dictionary<string, RequirementReportColumn>(vl, StringComparer.Ordinal);
			
			foreach (GroupLevelDescription groupDescription in grid.GroupLevelDescriptions)
			{
				string fieldName = groupDescription.FieldName;
				columnTable.Add(fieldName, createReportColumn(fieldName));
			}
			
			for (int i = 0; i < vl; i++)
			{
				ColumnBase column = grid.VisibleColumns[i];
				RequirementReportColumn reportColumn;

				if (!columnTable.TryGetValue(column.FieldName, out reportColumn))
				{
					reportColumn = createReportColumn(column.FieldName);
					columnTable.Add(column.FieldName, reportColumn);
					if (column.Visible)
					{
						visibleColumns.Add(reportColumn);
					}
				}
			}

			Context.ContentPaneManager.ShowPane(new RequirementReportPaneCreator(visibleColumns, getReportItems(columnTable)));
			return true;
		}

		//--------------------------------------------------------------------------------------
		private bool canGenerateComparisonRequirementReport(System.Windows.Input.ICommand command, object parameter)
		{
			// A comparison report needs at least one snapshot to compare against.
			return Context != null && Context.Project != null && RequirementProvider != null && Context.Project.Snapshots.Count > 0;
		}

		//----------------------------------------------------------------------------------
		private bool executeGenerateComparisonRequirementReport(System.Windows.Input.ICommand command, object parameter)
		{
			if (Context != null && Context.Project != null && RequirementProvider != null && Context.Project.Snapshots.Count > 0)
			{
				// The user picks a snapshot; cancelling or picking none shows nothing. Columns are
				// built as in executeGenerateRequirementReport and the snapshot id is passed to
				// the report.
				ComparisonDialog dlg = new ComparisonDialog(Context, null, false);
				if (Context.ShowDialog(dlg) == true && dlg.ComparisonSnapshot != null)
				{
					int l = grid.VisibleColumns.Count;
					List<RequirementReportColumn> visibleColumns = new List<RequirementReportColumn>(l);
					Dictionary<string, RequirementReportColumn> columnTable = new Dictionary<string, RequirementReportColumn>(l, StringComparer.Ordinal);

					foreach (GroupLevelDescription groupDescription in grid.GroupLevelDescriptions)
					{
						string fieldName = groupDescription.FieldName;
						columnTable.Add(fieldName, createReportColumn(fieldName));
					}

					for (int i = 0; i < l; i++)
					{
						ColumnBase column = grid.VisibleColumns[i];
						RequirementReportColumn reportColumn;

						if (!columnTable.TryGetValue(column.FieldName, out reportColumn))
						{
							reportColumn = createReportColumn(column.FieldName);
							columnTable.Add(column.FieldName, reportColumn);
							if (column.Visible)
							{
								visibleColumns.Add(reportColumn);
							}
						}
					}

					Context.ContentPaneManager.ShowPane(new ComparisonRequirementReportPaneCreator(visibleColumns, getReportItems(columnTable), dlg.ComparisonSnapshot.Id));
					return true;
				}
			}
			return false;
		}

		//----------------------------------------------------------------------------------
		private bool canRequirementReportOptions(ICommand command, Object parameter)
		{
			return ((Context != null) && (Context.Project != null) && (Context.SpecOptions != null));
		}

		//----------------------------------------------------------------------------------
		private bool executeRequirementReportOptions(ICommand command, Object parameter)
		{
			if (Context != null && Context.Project != null && Context.SpecOptions != null)
			{
				Context.ShowDialog(new RequirementReportOptionsDialog(Context));
				return true;
			}
			return false;
		}

		//----------------------------------------------------------------------------------
		private bool canExportToExcel(ICommand command, Object parameter)
		{
			// Export is always offered.
			return true;
		}

		//----------------------------------------------------------------------------------
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private bool executeExportToExcel(ICommand command, Object parameter)
		{
			//create the dialog
			SaveFileDialog dlg = new SaveFileDialog();
			// Default extension xml, and the grid writes its export to the chosen file.
			dlg.DefaultExt = "xml";
			dlg.Filter = Properties.Resources.Grid_ExportFilter;

			if (Context.ShowDialog(dlg) == true)
			{
				// Call the Export Method
				try
				{
					grid.ExportToExcel(dlg.FileName);
				}
				catch (Exception ex)
				{
					// Failures become a message box, except out-of-memory, thread-abort and
					// stack-overflow exceptions, which are rethrown.
					if (ex is OutOfMemoryException || ex is System.Threading.ThreadAbortException || ex is StackOverflowException)
					{
						throw;
					}
					Context.MessageBox(String.Format(CultureInfo.CurrentCulture, Properties.Resources.Grid_ExportErrorFormat, ex.Message),
						Properties.Resources.DialogTitle,
						MessageBoxButton.OK);
				}

				try
				{
					// Opens the file with the program associated with its type. This runs whether
					// or not the export succeeded, and a missing program or file is ignored.
					System.Diagnostics.Process.Start(dlg.FileName);
				}
				catch (System.ComponentModel.Win32Exception)
				{
					// If it cannot find an app, it will just silently fail.
				}
				catch (System.IO.FileNotFoundException)
				{
					// If the file cannot be found, it will just silently fail.
				}

			}

			return true;
		}

		//----------------------------------------------------------------------------------
		private RequirementReportColumn createReportColumn(string fieldName)
		{
			// Built-in fields come from ColumnHelper's table; custom-property field names carry a
			// property id, which is resolved against the project's definitions.
			if (!ColumnHelper.IsCustomPropertyColumn(fieldName))
			{
				return new RequirementReportColumn(ColumnHelper.ColumnTable[fieldName]);
			}
			else
			{
				return new RequirementReportColumn(Context.Project.CustomPropertyDefinitions.GetById(ColumnHelper.GetCustomPropertyId(fieldName)));
			}
		}

		//----------------------------------------------------------------------------------
		private IEnumerable<RequirementReportItem> getReportItems(Dictionary<string, RequirementReportColumn> columnTable)
		{
			// Returns report items in grid order. With groups, every grouping field first gets a
			// column entry, since getGroupedReportItems looks columns up by field name, and the
			// result is nested. Without groups each row facade becomes an item for its project
			// requirement; without a view the result is empty.
			DataGridCollectionView gridView = grid.ItemsSource as DataGridCollectionView;
			if (gridView != null)
			{
				if (!(gridView.Groups == null || gridView.Groups.Count == 0))
				{
					var defaultPropertyTable = new Dictionary<string, PropertyDescriptor>(StringComparer.Ordinal);
					foreach (PropertyDescriptor property in GridRequirementFacade.GetDefaultProperties(null))
					{
						defaultPropertyTable.Add(property.Name, property);
					}
					// First determine which descriptions are already included
					foreach (GroupLevelDescription groupDescription in grid.GroupLevelDescriptions)
					{
						RequirementReportColumn column;
						if (!columnTable.TryGetValue(groupDescription.FieldName, out column))
						{
							if (!ColumnHelper.IsCustomPropertyColumn(groupDescription.FieldName))
							{
								column = new RequirementReportColumn(ColumnHelper.ColumnTable[groupDescription.FieldName]);
							}
							else
							{
								column = new RequirementReportColumn(Context.Project.CustomPropertyDefinitions.GetById(ColumnHelper.GetCustomPropertyId(groupDescription.FieldName)));
							}
							columnTable.Add(groupDescription.FieldName, column);
						}
					}
					return getGroupedReportItems(columnTable, defaultPropertyTable, gridView.Groups, gridView.GroupDescriptions, 0);
				}
				// The array is sized to the view's count and rows are read by index in view order.
				RequirementReportItem[] itemList = new RequirementReportItem[gridView.Count];
				IList gridCollection = gridView;
				for (int i = 0; i < itemList.Length; i++)
				{
					RequirementFacade facade = gridCollection[i] as RequirementFacade;
					if (facade != null)
					{
						itemList[i] = new RequirementReportItem(Context.Project.Requirements.GetById(facade.Id));
					}
				}
				return itemList;
			}
			return new RequirementReportItem[0];
		}

		//----------------------------------------------------------------------------------
		private IEnumerable<RequirementReportItem> getGroupedReportItems(Dictionary<string, RequirementReportColumn> columnTable, Dictionary<string, PropertyDescriptor> propertyTable, ReadOnlyCollection<Object> itemOrGroupList, IList<GroupDescription> groupDescriptions, int level)
		{
			// Lazy recursive iterator. At each grouping level every group yields a header item
			// whose children are the next level; at the last level the rows yield requirement
			// items. Example: grouping by Category then Status gives Category headers holding
			// Status headers holding requirements.
			if (level < groupDescriptions.Count)
			{
				foreach (object itemOrGroup in itemOrGroupList)
				{
					CollectionViewGroup group = itemOrGroup as CollectionViewGroup;
					if (group != null)
					{
						// The group value text comes from the first row under the group, formatted
						// as that column would display it; an empty group gets an empty value.
						string propertyName = grid.GroupLevelDescriptions[level].FieldName;

						GridRequirementFacade facade = getFirstGroupItem(group);
						string strValue;
						if (facade != null)
						{
						RequirementReportColumn column = columnTable[propertyName];
							if (column.Prototype != null)
							{
								strValue = ColumnHelper.GetColumnDisplayText(facade, column.Prototype);
							}
							else
							{
								strValue = ColumnHelper.GetColumnDisplayText(facade, column.CustomProperty);
							}
						}
						else
						{
							strValue = String.Empty;
						}

						// The header combines the custom property's name or the built-in column
						// title with the value through the group header format.
						if (ColumnHelper.IsCustomPropertyColumn(propertyName))
						{
							CustomPropertyDefinition customProperty = Context.Project.CustomPropertyDefinitions.GetById(ColumnHelper.GetCustomPropertyId(propertyName));
							yield return new RequirementReportItem(String.Format(CultureInfo.CurrentCulture, Properties.Resources.RequirementReport_GroupHeaderFormat, customProperty.Name, strValue),
								getGroupedReportItems(columnTable, propertyTable, group.Items, groupDescriptions, level + 1));
						}
						else
						{
							yield return new RequirementReportItem(String.Format(CultureInfo.CurrentCulture, Properties.Resources.RequirementReport_GroupHeaderFormat, ColumnHelper.ColumnTable[propertyName].Title, strValue),
								getGroupedReportItems(columnTable, propertyTable, group.Items, groupDescriptions, level + 1));
						}
					}
				}
			}
			else
			{
				foreach(object itemOrGroup in itemOrGroupList)
				{
					RequirementFacade facade = itemOrGroup as RequirementFacade;
					if (facade != null)
					{
						yield return new RequirementReportItem(Context.Project.Requirements.GetById(facade.Id));
					}
				}
			}
		}

		//----------------------------------------------------------------------------------
		private static GridRequirementFacade getFirstGroupItem(CollectionViewGroup group)
		{
			// Follows the first child down to the bottom level and returns its first row, or null
			// when a group on the way is empty or that row is not a GridRequirementFacade.
			if (group.Items.Count > 0)
			{
				while (group != null && !group.IsBottomLevel)
				{
					group = group.Items[0] as CollectionViewGroup;
				}
				if (group != null && group.Items.Count > 0)
				{
					GridRequirementFacade facade = group.Items[0] as GridRequirementFacade;
					if (facade != null)
					{
						return facade;
					}
				}
			}
			return null;
		}
		#endregion

		//----------------------------------------------------------------------------------
		private bool canClearFilters(ICommand command, object parameter)
		{
			if (Context.Project != null)
			{
				return true;
			}
			return false;
		}

		//----------------------------------------------------------------------------------
		private bool executeClearFilters(ICommand command, object parameter)
		{
			if (Context.Project != null)
			{
				// Clears every filter on the grid at once.
				grid.ClearFilters();
				return true;
			}
			return false;
		}

		//----------------------------------------------------------------------------------
		private bool canToggleAutoFilterAndOr(ICommand command, object parameter)
		{
			// Also sets the toggle's check mark, where checked means OR mode.
			if (Context.Project != null)
			{
				CheckableCommandParameter options = parameter as CheckableCommandParameter;
				if (options != null)
				{
					options.IsChecked = (Settings.Default.FlatGrid_ToggleAutoFilterAndOr == AutoFilterMode.Or);
					options.Handled = true;
				}

				return true;
			}

			return false;
		}

		//----------------------------------------------------------------------------------
		private bool executeToggleAutoFilterAndOr(ICommand command, Object paramter)
		{
			if (Context.Project != null)
			{
				// Only the user setting changes here; the binding set up in rebindView passes it
				// to OnAutoFilterModeChanged, which updates the view.
				if (Settings.Default.FlatGrid_ToggleAutoFilterAndOr == AutoFilterMode.And)
				{
					Settings.Default.FlatGrid_ToggleAutoFilterAndOr = AutoFilterMode.Or;
				}
				else
				{
					Settings.Default.FlatGrid_ToggleAutoFilterAndOr = AutoFilterMode.And;
				}

				return true;
			}
			return false;
		}

		//----------------------------------------------------------------------------------
		private bool canSelectCategory(ICommand command, Object parameter)
		{
			return ((Context.Project != null) && (SelectedItem != null));
		}

		//----------------------------------------------------------------------------------
		private bool executeSelectCategory(ICommand command, Object parameter)
		{
			// Preselects the category of the first selected requirement, then on OK creates one
			// category action per selected requirement and runs them as a single undo step. A null
			// category from the dialog clears the category.
			if (Context.Project == null)
			{
				return false;
			}
			List<ISystemAction> actions = new List<ISystemAction>();
			IList<Requirement> facadeList = getSelectedItems();
			Category category = null;
			bool first = false;

			// The loop only takes the first item's category; first also records that the list was
			// non-empty.
			foreach (Requirement facade in facadeList)
			{
				if (!first)
				{
					category = facade.Category;
					first = true;
				}
			}

			if (facadeList.Count > 0)
			{
				SelectCategoryDialog dlg = new SelectCategoryDialog(Context);
				if (first)
				{
					dlg.Category = category;
				}
				if (Context.ShowDialog(dlg) == true)
				{
					Category c;
					if (dlg.Category == null)
					{
						c = null;
					}
					else
					{
						c = dlg.Category;
					}

					foreach (Requirement item in facadeList)
					{
						actions.Add(RequirementPropertyActions.Category(item, c));
					}
					performTransaction(actions, CommandUtility.GetCommandText(command));
				}

				return true;
			}

			return false;
		}

		//----------------------------------------------------------------------------------
		private IList<Requirement> getSelectedItems()
		{
			// Maps each selected facade to its requirement through mView in selection order; mView
			// must exist and every selected item must be a RequirementFacade.
			Requirement[] result = new Requirement[grid.SelectedItems.Count];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = mView.GetItemForFacade((RequirementFacade)grid.SelectedItems[i]);
			}
			return result;
		}

		//----------------------------------------------------------------------------------
		private long[] getSelectedIds()
		{
			// Same as getSelectedItems, but reads ids straight from the facades without going
			// through mView.
			long[] result = new long[grid.SelectedItems.Count];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = ((RequirementFacade)grid.SelectedItems[i]).Id;
			}
			return result;
		}

		//----------------------------------------------------------------------------------
		private long? getNewItemCategoryId()
		{
			// Null without a provider, otherwise the category id the provider assigns to new
			// items.
			if (RequirementProvider != null)
			{
				return RequirementProvider.NewItemCategoryId;
			}
			return null;
		}

		//----------------------------------------------------------------------------------
		private void performWhileSuspendingGrid(Action callback)
		{
			// The current requirement (grid.CurrentItem) and its selection state is agnostic to the sort descriptions,
			// so we're going to restore this ourselves after re-setting the item source.

			// So, determine the list of selected items.
			var selectedItems = new List<Requirement>(grid.SelectedItems.Count);

			// And determine which one is current, to be reset afterwards.
			Requirement currentItem = null;

			// The selection is captured as requirements rather than facades so it can be mapped
			// back to facades after the callback replaces ItemsSource or changes data.
			foreach (RequirementFacade facade in grid.SelectedItems)
			{
				if (facade != grid.CurrentItem)
				{
					selectedItems.Add(mView.GetItemForFacade(facade));
				}
				else
				{
					currentItem = mView.GetItemForFacade(facade);
				}
			}

			// The old selected index is the fallback when the current item is gone afterward.
			int index = grid.SelectedIndex;

			if (callback != null)
			{
				callback();
			}

			grid.SelectedItems.Clear();
			grid.SelectedItem = null;
			// If the old current requirement is still in the view it becomes current and selected
			// again, and the other selected requirements still in the project are re-added.
			if (currentItem != null && itemIsInList(currentItem))
			{
				grid.SelectedItem = mView.GetFacadeForItem(currentItem);
				grid.CurrentItem = grid.SelectedItem;

				foreach (Requirement item in selectedItems)
				{
					if (itemIsInProject(item))
					{
						grid.SelectedItems.Add(mView.GetFacadeForItem(item));
					}
				}
			}
			else if (index != -1)
			{
				// Otherwise the row just above the old position is selected. Example: the current
				// row at index 5 was deleted, so index 4 is selected; index 0 stays 0.
				if (index > 0)
				{
					--index;
				}

				int visibleItemsCount;
				try
				{
					// Items.Count may throw while groups rebuild; -1 then skips the fallback
					// selection.
					visibleItemsCount = grid.Items.Count;
				}
				catch (InvalidOperationException)
				{
					visibleItemsCount = -1;
				}

				if (visibleItemsCount >= 0 && index < grid.Items.Count)
				{
					object currentItemFacade = grid.Items[index];
					grid.SelectedItem = currentItemFacade;
					grid.CurrentItem = grid.SelectedItem;
					grid.SelectedItems.Clear();
					grid.SelectedItems.Add(grid.CurrentItem);
				}
			}

			if (grid.CurrentItem != null)
			{
				// The restored current row is scrolled into view.
				grid.BringItemIntoView(grid.CurrentItem);
			}
		}

		//----------------------------------------------------------------------------------
		private void performTransaction(Action transactionCallback, string transactionName)
		{
			// Runs the callback inside a held mergeable transaction while the selection is
			// preserved. If actions were recorded the transaction is sealed and finished as one
			// undo step; otherwise it is rolled back to its start.
			performWhileSuspendingGrid(delegate()
			{
				MergableTransactionAction transaction = new MergableTransactionAction(transactionName);
				Context.Controller.ExecuteHold(transaction);

				transactionCallback();

				if (transaction.HasActions)
				{
					transaction.Seal();
					Context.Controller.FinishHold();
				}
				else
				{
					Context.Controller.UndoTo(transaction);
				}
			});
		}

		//----------------------------------------------------------------------------------
		private void performTransaction(ICollection<ISystemAction> actionList, string transactionName)
		{
			// Executes the prepared actions in order within one transaction.
			performTransaction(delegate()
					{
						foreach (ISystemAction action in actionList)
						{
							Context.Controller.Execute(action);
						}
					}, transactionName);
		}

		//----------------------------------------------------------------------------------
		internal void SelectItem(Requirement requirement)
		{
			// Lets other code select a requirement in this grid; without a view it does nothing.
			if (mView != null)
			{
				grid.SelectedItem = mView.GetFacadeForItem(requirement);
			}
		}

		//----------------------------------------------------------------------------------
		internal void AddSelectedItem(Requirement requirement)
		{
			// Adds a requirement to the existing selection instead of replacing it.
			if (mView != null)
			{
				grid.SelectedItems.Add(mView.GetFacadeForItem(requirement));
			}
		}

		//----------------------------------------------------------------------------------
		private bool itemIsInList(Requirement selectedItem)
		{
			// Linear scan of mView by Id, so the cost grows with the number of requirements.
			foreach (RequirementFacade facade in mView)
			{
				if (facade.Id == selectedItem.Id)
				{
					return true;
				}
			}
			return false;
		}

		//----------------------------------------------------------------------------------
		private bool itemIsInProject(Requirement item)
		{
			// With no project nothing counts as present; otherwise membership is checked by Id.
			if (Context.Project == null)
			{
				return false;
			}
			return Context.Project.Requirements.ContainsId(item.Id);
		}
	}
}
