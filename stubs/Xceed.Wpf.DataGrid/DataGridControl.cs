/*
 * Stand-in for the Xceed DataGridControl: a plain WPF grid. It shows the items of its source in
 * rows with one cell per visible column (in visible-position order, star widths sharing the spare
 * width, the first FixedColumnCount columns kept in place when scrolling sideways), selects rows
 * (single, multiple or extended), keeps a current item and column, edits cells (F2, typing, click
 * on the current cell, double click), sorts on header clicks, groups (group area and group headers
 * that expand and collapse), filters through its DataGridCollectionView, and raises the selection
 * change of its SelectedItem property and PropertyChanged for its CurrentColumn. Also EditTriggers,
 * ItemScrollingBehavior, DataGridException and the Licenser, which accepts no key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Xceed.Wpf.DataGrid.Views;
using ViewBase = Xceed.Wpf.DataGrid.Views.ViewBase;

namespace Xceed.Wpf.DataGrid
{
	/// <summary>What starts the editing of a cell.</summary>
	[Flags]
	public enum EditTriggers
	{
		/// <summary>
		/// Xceed's enumeration also has None, SingleClick, CellIsCurrent and RowIsCurrent, which
		/// this stub leaves out, so only the three triggers shown can be set or tested.
		/// </summary>
		BeginEditCommand = 1,
		ClickOnCurrentCell = 2,
		ActivationGesture = 16
	}

	/// <summary>When the rows follow the scroll bar.</summary>
	public enum ItemScrollingBehavior
	{
		/// <summary>
		/// Xceed's enumeration also has Immediate, which this stub leaves out.
		/// </summary>
		Deferred
	}

	/// <summary>An error of the grid, such as ending an edit whose value is not valid.</summary>
	public class DataGridException : Exception
	{
		public DataGridException(string message)
			: base(message)
		{
		}
	}

	/// <summary>The licence key of the grid. No key is accepted: the grid stays unlicensed.</summary>
	public static class Licenser
	{
		private static string sLicenseKey;

		public static string LicenseKey
		{
			get { return sLicenseKey; }
			set { sLicenseKey = value; }
		}
	}

	/// <summary>A grid of items.</summary>
	public partial class DataGridControl : ItemsControl, INotifyPropertyChanged
	{
		internal const double RowSelectorWidth = 14;

		public static readonly DependencyProperty ViewProperty = DependencyProperty.Register(
			"View", typeof(ViewBase), typeof(DataGridControl), new FrameworkPropertyMetadata(null, onViewChanged));

		public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
			"SelectedItem", typeof(object), typeof(DataGridControl),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, onSelectedItemChanged));

		public static readonly DependencyProperty CurrentItemProperty = DependencyProperty.Register(
			"CurrentItem", typeof(object), typeof(DataGridControl),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, onCurrentChanged));

		public static readonly DependencyProperty CurrentColumnProperty = DependencyProperty.Register(
			"CurrentColumn", typeof(ColumnBase), typeof(DataGridControl), new FrameworkPropertyMetadata(null, onCurrentChanged));

		public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register(
			"SelectionMode", typeof(SelectionMode), typeof(DataGridControl), new FrameworkPropertyMetadata(SelectionMode.Extended));

		public static readonly DependencyProperty AutoCreateColumnsProperty = DependencyProperty.Register(
			"AutoCreateColumns", typeof(bool), typeof(DataGridControl), new FrameworkPropertyMetadata(true));

		private readonly ColumnCollection mColumns;
		private readonly ReadOnlyColumnCollection mVisibleColumns = new ReadOnlyColumnCollection();
		private readonly ObservableCollection<object> mSelectedItems = new ObservableCollection<object>();
		private readonly List<Row> mRows = new List<Row>();
		private readonly List<GroupHeaderControl> mGroupHeaders = new List<GroupHeaderControl>();
		private readonly HashSet<CollectionViewGroup> mCollapsedGroups = new HashSet<CollectionViewGroup>();
		private readonly TranslateTransform mFixedTransform = new TranslateTransform();
		private readonly TranslateTransform mHeaderTransform = new TranslateTransform();
		private ICollectionView mWatchedView;
		private TableViewScrollViewer mScrollViewer;
		private StackPanel mFixedHeadersHost;
		private GroupByControl mGroupBy;
		private DataCell mEditedCell;
		private object mAnchorItem;
		private bool mUpdatingSelection;
		private bool mLayoutPending;

		/// <summary>Raised when the current column changes.</summary>
		public event PropertyChangedEventHandler PropertyChanged;

		static DataGridControl()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(DataGridControl), new FrameworkPropertyMetadata(typeof(DataGridControl)));
			TemplateProperty.OverrideMetadata(typeof(DataGridControl), new FrameworkPropertyMetadata(createTemplate()));
			ItemsPanelProperty.OverrideMetadata(typeof(DataGridControl), new FrameworkPropertyMetadata(createItemsPanel()));
			FocusableProperty.OverrideMetadata(typeof(DataGridControl), new FrameworkPropertyMetadata(true));
		}

		public DataGridControl()
		{
			mColumns = new ColumnCollection(this);
			mColumns.CollectionChanged += (s, e) => OnColumnLayoutChanged();
			mSelectedItems.CollectionChanged += selectedItems_CollectionChanged;
			GroupStyle.Add(createGroupStyle());
			VirtualizingPanel.SetIsVirtualizingWhenGrouping(this, true);
			View = new TableflowView();
			EditTriggers = EditTriggers.BeginEditCommand | EditTriggers.ClickOnCurrentCell | EditTriggers.ActivationGesture;
			BorderBrush = SystemColors.ControlDarkBrush;
			BorderThickness = new Thickness(1);
			Background = SystemColors.WindowBrush;
			SizeChanged += (s, e) => updateColumnWidths();
		}

		#region Templates

		private static ControlTemplate createTemplate()
		{
			ControlTemplate template = new ControlTemplate(typeof(DataGridControl));
			FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
			border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
			border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
			border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
			FrameworkElementFactory dock = new FrameworkElementFactory(typeof(DockPanel));
			dock.SetValue(DockPanel.LastChildFillProperty, true);

			FrameworkElementFactory groupBy = new FrameworkElementFactory(typeof(GroupByControl), "PART_GroupBy");
			groupBy.SetValue(DockPanel.DockProperty, Dock.Top);
			dock.AppendChild(groupBy);

			FrameworkElementFactory headerClip = new FrameworkElementFactory(typeof(Border));
			headerClip.SetValue(DockPanel.DockProperty, Dock.Top);
			headerClip.SetValue(UIElement.ClipToBoundsProperty, true);
			FrameworkElementFactory headers = new FrameworkElementFactory(typeof(StackPanel), "PART_FixedHeaders");
			headerClip.AppendChild(headers);
			dock.AppendChild(headerClip);

			FrameworkElementFactory scroll = new FrameworkElementFactory(typeof(TableViewScrollViewer), "PART_ScrollViewer");
			scroll.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
			scroll.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
			scroll.SetValue(ScrollViewer.CanContentScrollProperty, true);
			scroll.SetValue(UIElement.FocusableProperty, false);
			scroll.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
			dock.AppendChild(scroll);

			border.AppendChild(dock);
			template.VisualTree = border;
			template.Seal();
			return template;
		}

		private static ItemsPanelTemplate createItemsPanel()
		{
			ItemsPanelTemplate template = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(TableflowViewItemsHost)));
			template.Seal();
			return template;
		}

		private static GroupStyle createGroupStyle()
		{
			ControlTemplate template = new ControlTemplate(typeof(GroupItem));
			FrameworkElementFactory dock = new FrameworkElementFactory(typeof(DockPanel));
			FrameworkElementFactory header = new FrameworkElementFactory(typeof(GroupHeaderControl));
			header.SetValue(DockPanel.DockProperty, Dock.Top);
			dock.AppendChild(header);
			dock.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter), "PART_Items"));
			template.VisualTree = dock;

			Style style = new Style(typeof(GroupItem));
			style.Setters.Add(new Setter(Control.TemplateProperty, template));
			GroupStyle group = new GroupStyle();
			group.ContainerStyle = style;
			group.Panel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(VirtualizingStackPanel)));
			return group;
		}

		public override void OnApplyTemplate()
		{
			if (mScrollViewer != null)
				mScrollViewer.ScrollChanged -= scrollViewer_ScrollChanged;
			base.OnApplyTemplate();
			mScrollViewer = GetTemplateChild("PART_ScrollViewer") as TableViewScrollViewer;
			mFixedHeadersHost = GetTemplateChild("PART_FixedHeaders") as StackPanel;
			mGroupBy = GetTemplateChild("PART_GroupBy") as GroupByControl;
			if (mScrollViewer != null)
				mScrollViewer.ScrollChanged += scrollViewer_ScrollChanged;
			if (mFixedHeadersHost != null)
				mFixedHeadersHost.RenderTransform = mHeaderTransform;
			rebuildFixedHeaders();
			updateGroupBy();
			updateColumnWidths();
		}

		private void scrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			mHeaderTransform.X = -mScrollViewer.HorizontalOffset;
			mFixedTransform.X = mScrollViewer.HorizontalOffset;
			if (e.ViewportWidthChange != 0)
				updateColumnWidths();
		}

		/// <summary>Puts the header rows of the view (a plain ColumnManagerRow by default) above the data.</summary>
		private void rebuildFixedHeaders()
		{
			if (mFixedHeadersHost == null)
				return;
			foreach (Row old in mFixedHeadersHost.Children.OfType<Row>())
				unregisterRow(old);
			mFixedHeadersHost.Children.Clear();
			ViewBase view = View;
			List<FrameworkElement> headers = new List<FrameworkElement>();
			if (view != null)
			{
				foreach (DataTemplate template in view.FixedHeaders)
				{
					FrameworkElement element = template.LoadContent() as FrameworkElement;
					if (element != null)
						headers.Add(element);
				}
			}
			if (headers.Count == 0)
				headers.Add(new ColumnManagerRow());
			foreach (FrameworkElement header in headers)
			{
				Row row = header as Row;
				if (row != null)
					registerRow(row);
				mFixedHeadersHost.Children.Add(header);
			}
		}

		#endregion

		#region Properties

		public ColumnCollection Columns
		{
			get { return mColumns; }
		}

		/// <summary>The visible columns in visible-position order.</summary>
		public ReadOnlyColumnCollection VisibleColumns
		{
			get { return mVisibleColumns; }
		}

		public ViewBase View
		{
			get { return (ViewBase)GetValue(ViewProperty); }
			set { SetValue(ViewProperty, value); }
		}

		public object SelectedItem
		{
			get { return GetValue(SelectedItemProperty); }
			set { SetValue(SelectedItemProperty, value); }
		}

		/// <summary>The selected items, in the order they were selected.</summary>
		public IList SelectedItems
		{
			get { return mSelectedItems; }
		}

		/// <summary>The position of the selected item among the items, or -1.</summary>
		public int SelectedIndex
		{
			// Read-only here: the index is worked out from SelectedItem on each read, so it cannot
			// be set. Xceed's grid lets SelectedIndex be set to select an item.
			get { return SelectedItem != null ? Items.IndexOf(SelectedItem) : -1; }
		}

		public object CurrentItem
		{
			get { return GetValue(CurrentItemProperty); }
			set { SetValue(CurrentItemProperty, value); }
		}

		public ColumnBase CurrentColumn
		{
			get { return (ColumnBase)GetValue(CurrentColumnProperty); }
			set { SetValue(CurrentColumnProperty, value); }
		}

		public SelectionMode SelectionMode
		{
			get { return (SelectionMode)GetValue(SelectionModeProperty); }
			set { SetValue(SelectionModeProperty, value); }
		}

		public bool AutoCreateColumns
		{
			get { return (bool)GetValue(AutoCreateColumnsProperty); }
			set { SetValue(AutoCreateColumnsProperty, value); }
		}

		public EditTriggers EditTriggers { get; set; }

		/// <summary>
		/// The value is only stored and never read by this stub, so rows follow the scroll bar at
		/// once whatever it holds. In Xceed's grid, Deferred holds the rows back until the scroll
		/// thumb is let go.
		/// </summary>
		public ItemScrollingBehavior ItemScrollingBehavior { get; set; }

		/// <summary>Whether a cell is being edited.</summary>
		public bool IsBeingEdited
		{
			get { return mEditedCell != null; }
		}

		/// <summary>Whether the cell being edited holds a value that fails validation.</summary>
		public bool HasValidationError
		{
			get { return mEditedCell != null && mEditedCell.HasValidationError; }
		}

		/// <summary>The grouping levels of the items, outermost first.</summary>
		public GroupLevelDescriptionCollection GroupLevelDescriptions
		{
			get
			{
				List<GroupLevelDescription> levels = new List<GroupLevelDescription>();
				ICollectionView view = CollectionView;
				if (view != null && view.GroupDescriptions != null)
				{
					foreach (GroupDescription description in view.GroupDescriptions)
					{
						PropertyGroupDescription property = description as PropertyGroupDescription;
						string fieldName = property != null ? property.PropertyName : null;
						ColumnBase column = fieldName != null ? mColumns[fieldName] : null;
						levels.Add(new GroupLevelDescription(description, fieldName, column != null ? column.Title : fieldName));
					}
				}
				return new GroupLevelDescriptionCollection(levels);
			}
		}

		internal ICollectionView CollectionView
		{
			get
			{
				if (ItemsSource == null)
					return Items;
				return ItemsSource as ICollectionView ?? CollectionViewSource.GetDefaultView(ItemsSource);
			}
		}

		internal int FixedColumnCount
		{
			get
			{
				TableView view = View as TableView;
				return view != null ? view.FixedColumnCount : 0;
			}
		}

		internal TranslateTransform FixedTransform
		{
			get { return mFixedTransform; }
		}

		internal DataCell EditedCell
		{
			get { return mEditedCell; }
		}

		internal List<GroupHeaderControl> GroupHeaders
		{
			get { return mGroupHeaders; }
		}

		#endregion

		#region Containers

		/// <summary>The grid a visual belongs to, or null.</summary>
		public static DataGridControl GetParentDataGridControl(DependencyObject element)
		{
			for (DependencyObject current = element; current != null;
				current = (current is Visual || current is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(current) : null) ?? LogicalTreeHelper.GetParent(current))
			{
				DataGridControl grid = current as DataGridControl;
				if (grid != null)
					return grid;
				Row row = current as Row;
				if (row != null && row.DataGridControl != null)
					return row.DataGridControl;
			}
			return null;
		}

		protected override bool IsItemItsOwnContainerOverride(object item)
		{
			return item is DataRow;
		}

		protected override DependencyObject GetContainerForItemOverride()
		{
			return new DataRow();
		}

		protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
		{
			base.PrepareContainerForItemOverride(element, item);
			DataRow row = element as DataRow;
			if (row != null)
			{
				registerRow(row);
				row.IsSelected = mSelectedItems.Contains(item);
				row.RefreshCells();
				foreach (Cell cell in row.Cells)
					row.PrepareCell(cell, cell.ParentColumn);
			}
		}

		protected override void ClearContainerForItemOverride(DependencyObject element, object item)
		{
			DataRow row = element as DataRow;
			if (row != null)
			{
				row.ReleaseCells();
				unregisterRow(row);
			}
			base.ClearContainerForItemOverride(element, item);
		}

		private void registerRow(Row row)
		{
			row.DataGridControl = this;
			if (!mRows.Contains(row))
				mRows.Add(row);
		}

		private void unregisterRow(Row row)
		{
			mRows.Remove(row);
		}

		/// <summary>The row showing the item, or null when it isn't realized.</summary>
		public DependencyObject GetContainerFromItem(object item)
		{
			foreach (Row row in mRows)
			{
				if (row is DataRow && Equals(row.DataContext, item))
					return row;
			}
			return ItemContainerGenerator.ContainerFromItem(item);
		}

		/// <summary>The item a row shows, or null.</summary>
		public object GetItemFromContainer(DependencyObject container)
		{
			DataRow row = container as DataRow;
			if (row != null && mRows.Contains(row))
				return row.DataContext;
			object item = ItemContainerGenerator.ItemFromContainer(container);
			return item == DependencyProperty.UnsetValue ? null : item;
		}

		/// <summary>Scrolls until the item's row is shown.</summary>
		public void BringItemIntoView(object item)
		{
			if (item == null)
				return;
			FrameworkElement container = GetContainerFromItem(item) as FrameworkElement;
			if (container == null && !IsGrouping)
			{
				TableflowViewItemsHost host = findItemsHost(this);
				int index = Items.IndexOf(item);
				if (host != null && index >= 0)
				{
					host.BringIndexIntoViewPublic(index);
					container = GetContainerFromItem(item) as FrameworkElement;
				}
			}
			if (container != null)
				container.BringIntoView();
		}

		private static TableflowViewItemsHost findItemsHost(DependencyObject parent)
		{
			int count = VisualTreeHelper.GetChildrenCount(parent);
			for (int i = 0; i < count; i++)
			{
				DependencyObject child = VisualTreeHelper.GetChild(parent, i);
				TableflowViewItemsHost host = child as TableflowViewItemsHost ?? findItemsHost(child);
				if (host != null)
					return host;
			}
			return null;
		}

		#endregion

		#region Columns

		/// <summary>Works out the visible columns and their widths and refreshes the rows.</summary>
		internal void OnColumnLayoutChanged()
		{
			if (mLayoutPending)
				return;
			mLayoutPending = true;
			Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
			{
				mLayoutPending = false;
				applyColumnLayout();
			}));
			// The visible columns are read right after a change by the callers, so they are
			// brought up to date at once; rows and widths follow at render time.
			mVisibleColumns.Update(orderedVisibleColumns());
		}

		private IEnumerable<ColumnBase> orderedVisibleColumns()
		{
			return mColumns.Select((c, i) => new { Column = c, Index = i })
				.Where(x => x.Column.Visible)
				.OrderBy(x => x.Column.VisiblePosition)
				.ThenBy(x => x.Index)
				.Select(x => x.Column);
		}

		private void applyColumnLayout()
		{
			mVisibleColumns.Update(orderedVisibleColumns());
			if (CurrentColumn != null && !mColumns.Contains(CurrentColumn))
				CurrentColumn = null;
			updateColumnWidths();
			foreach (Row row in mRows.ToList())
				row.RefreshCells();
			foreach (ColumnManagerCell header in mRows.OfType<ColumnManagerRow>().SelectMany(r => r.Cells).OfType<ColumnManagerCell>())
				header.UpdateSortGlyph();
			updateGroupBy();
		}

		/// <summary>Pixel columns take their width; star columns share what is left of the viewport.</summary>
		private void updateColumnWidths()
		{
			double available = (mScrollViewer != null && mScrollViewer.ViewportWidth > 0 ? mScrollViewer.ViewportWidth : ActualWidth) - RowSelectorWidth;
			double used = 0, stars = 0;
			foreach (ColumnBase column in mVisibleColumns)
			{
				if (column.Width.UnitType == ColumnWidthUnitType.Star)
					stars += column.Width.Value;
				else
					used += Math.Max(column.MinWidth, column.Width.Value);
			}
			double left = Math.Max(0, available - used);
			foreach (ColumnBase column in mVisibleColumns)
			{
				double width = column.Width.UnitType == ColumnWidthUnitType.Star
					? (stars > 0 ? left * column.Width.Value / stars : 0)
					: column.Width.Value;
				column.ActualWidth = Math.Max(column.MinWidth, width);
			}
		}

		/// <summary>Sorts by the column, replacing the sort or (with <paramref name="add"/>) adding to it.</summary>
		internal void SortBy(ColumnBase column, bool add)
		{
			ICollectionView view = CollectionView;
			if (view == null || !view.CanSort || string.IsNullOrEmpty(column.FieldName))
				return;
			try
			{
				EndEdit();
			}
			catch (DataGridException)
			{
				return;
			}
			ListSortDirection direction = ListSortDirection.Ascending;
			int existing = -1;
			for (int i = 0; i < view.SortDescriptions.Count; i++)
			{
				if (view.SortDescriptions[i].PropertyName == column.FieldName)
				{
					existing = i;
					direction = view.SortDescriptions[i].Direction == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
				}
			}
			using (view.DeferRefresh())
			{
				if (!add)
					view.SortDescriptions.Clear();
				else if (existing >= 0)
					view.SortDescriptions.RemoveAt(existing);
				view.SortDescriptions.Add(new SortDescription(column.FieldName, direction));
			}
			foreach (ColumnManagerCell header in mRows.OfType<ColumnManagerRow>().SelectMany(r => r.Cells).OfType<ColumnManagerCell>())
				header.UpdateSortGlyph();
		}

		/// <summary>
		/// A header dragged and let go: over the group area it groups by the column; over another
		/// header it moves the column to that header's place.
		/// </summary>
		internal void OnColumnDropped(ColumnBase column, MouseEventArgs e)
		{
			if (mGroupBy != null)
			{
				Point point = e.GetPosition(mGroupBy);
				if (point.X >= 0 && point.Y >= 0 && point.X < mGroupBy.ActualWidth && point.Y < mGroupBy.ActualHeight)
				{
					groupBy(column);
					return;
				}
			}
			foreach (ColumnManagerRow row in mRows.OfType<ColumnManagerRow>())
			{
				foreach (Cell cell in row.Cells)
				{
					Point point = e.GetPosition(cell);
					if (point.X >= 0 && point.Y >= 0 && point.X < cell.ActualWidth && point.Y < cell.ActualHeight && cell.ParentColumn != column)
					{
						List<ColumnBase> order = mVisibleColumns.ToList();
						int target = order.IndexOf(cell.ParentColumn);
						order.Remove(column);
						order.Insert(Math.Min(target, order.Count), column);
						for (int i = 0; i < order.Count; i++)
							order[i].VisiblePosition = i;
						return;
					}
				}
			}
		}

		private void groupBy(ColumnBase column)
		{
			ICollectionView view = CollectionView;
			if (view == null || !view.CanGroup || string.IsNullOrEmpty(column.FieldName))
				return;
			if (view.GroupDescriptions.OfType<PropertyGroupDescription>().Any(g => g.PropertyName == column.FieldName))
				return;
			GroupDescription description = column.GroupDescription;
			if (description == null)
				description = new DataGridGroupDescription(column.FieldName) { GroupConfiguration = column.GroupConfiguration };
			view.GroupDescriptions.Add(description);
		}

		private void updateGroupBy()
		{
			if (mGroupBy != null)
				mGroupBy.Update(this);
		}

		#endregion

		#region Items source

		protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
		{
			try
			{
				EndEdit();
			}
			catch (DataGridException)
			{
				CancelEdit();
			}
			base.OnItemsSourceChanged(oldValue, newValue);
			watchView();
			mCollapsedGroups.Clear();
			mSelectedItems.Clear();
			CurrentItem = null;
			if (AutoCreateColumns && mColumns.Count == 0 && newValue != null)
				createColumns(newValue);
			updateGroupBy();
			// Header cells look at the new view's filterable properties once the grid has set them up.
			OnColumnLayoutChanged();
		}

		private void watchView()
		{
			if (mWatchedView != null)
			{
				((INotifyCollectionChanged)mWatchedView.GroupDescriptions).CollectionChanged -= groupDescriptions_CollectionChanged;
				((INotifyCollectionChanged)mWatchedView.SortDescriptions).CollectionChanged -= sortDescriptions_CollectionChanged;
			}
			mWatchedView = ItemsSource != null ? CollectionView : null;
			if (mWatchedView != null)
			{
				if (mWatchedView.GroupDescriptions != null)
					((INotifyCollectionChanged)mWatchedView.GroupDescriptions).CollectionChanged += groupDescriptions_CollectionChanged;
				((INotifyCollectionChanged)mWatchedView.SortDescriptions).CollectionChanged += sortDescriptions_CollectionChanged;
			}
		}

		private void groupDescriptions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			updateGroupBy();
		}

		private void sortDescriptions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			foreach (ColumnManagerCell header in mRows.OfType<ColumnManagerRow>().SelectMany(r => r.Cells).OfType<ColumnManagerCell>())
				header.UpdateSortGlyph();
		}

		private void createColumns(IEnumerable source)
		{
			DataGridCollectionView view = source as DataGridCollectionView;
			IEnumerable<PropertyDescriptor> properties;
			if (view != null)
			{
				properties = view.ItemProperties.Select(p => p.Descriptor);
			}
			else
			{
				object first = source.Cast<object>().FirstOrDefault();
				properties = first != null ? TypeDescriptor.GetProperties(first).Cast<PropertyDescriptor>() : Enumerable.Empty<PropertyDescriptor>();
			}
			foreach (PropertyDescriptor property in properties)
				mColumns.Add(new Column { FieldName = property.Name, Title = property.DisplayName, ReadOnly = property.IsReadOnly });
		}

		protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
		{
			base.OnItemsChanged(e);
			if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Reset || e.Action == NotifyCollectionChangedAction.Replace)
			{
				foreach (object item in mSelectedItems.ToList())
				{
					if (!Items.Contains(item))
						mSelectedItems.Remove(item);
				}
			}
		}

		#endregion

		#region Groups

		internal bool IsGroupExpanded(CollectionViewGroup group)
		{
			return !mCollapsedGroups.Contains(group);
		}

		public void ExpandGroup(CollectionViewGroup group)
		{
			if (group != null && mCollapsedGroups.Remove(group))
				updateGroupHeaders();
		}

		public void CollapseGroup(CollectionViewGroup group)
		{
			if (group != null && mCollapsedGroups.Add(group))
				updateGroupHeaders();
		}

		private void updateGroupHeaders()
		{
			foreach (GroupHeaderControl header in mGroupHeaders.ToList())
				header.Update();
		}

		#endregion

		#region Selection and current cell

		private static void onViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			DataGridControl grid = (DataGridControl)d;
			ViewBase oldView = e.OldValue as ViewBase;
			if (oldView != null)
			{
				oldView.FixedHeaders.CollectionChanged -= grid.fixedHeaders_CollectionChanged;
				DependencyPropertyDescriptor.FromProperty(TableView.FixedColumnCountProperty, typeof(TableView)).RemoveValueChanged(oldView, grid.view_FixedColumnCountChanged);
			}
			ViewBase newView = e.NewValue as ViewBase;
			if (newView != null)
			{
				newView.FixedHeaders.CollectionChanged += grid.fixedHeaders_CollectionChanged;
				if (newView is TableView)
					DependencyPropertyDescriptor.FromProperty(TableView.FixedColumnCountProperty, typeof(TableView)).AddValueChanged(newView, grid.view_FixedColumnCountChanged);
			}
			grid.rebuildFixedHeaders();
			grid.OnColumnLayoutChanged();
		}

		private void fixedHeaders_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			rebuildFixedHeaders();
		}

		private void view_FixedColumnCountChanged(object sender, EventArgs e)
		{
			OnColumnLayoutChanged();
		}

		private static void onSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			DataGridControl grid = (DataGridControl)d;
			if (grid.mUpdatingSelection)
				return;
			grid.mUpdatingSelection = true;
			try
			{
				if (e.NewValue == null)
				{
					grid.mSelectedItems.Clear();
				}
				else if (!grid.mSelectedItems.Contains(e.NewValue))
				{
					grid.mSelectedItems.Clear();
					grid.mSelectedItems.Add(e.NewValue);
				}
			}
			finally
			{
				grid.mUpdatingSelection = false;
			}
			grid.updateRowSelection();
		}

		private void selectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			updateRowSelection();
			if (mUpdatingSelection)
				return;
			mUpdatingSelection = true;
			try
			{
				object first = mSelectedItems.Count > 0 ? mSelectedItems[0] : null;
				if (!mSelectedItems.Contains(SelectedItem) || (SelectedItem == null && first != null))
					SelectedItem = first;
			}
			finally
			{
				mUpdatingSelection = false;
			}
		}

		private void updateRowSelection()
		{
			foreach (DataRow row in mRows.OfType<DataRow>())
				row.IsSelected = mSelectedItems.Contains(row.DataContext);
		}

		private static void onCurrentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			DataGridControl grid = (DataGridControl)d;
			if (e.Property == CurrentItemProperty && grid.mEditedCell != null && !Equals(grid.mEditedCell.ParentRow.DataContext, e.NewValue))
			{
				try
				{
					grid.EndEdit();
				}
				catch (DataGridException)
				{
					grid.CancelEdit();
				}
			}
			object item = grid.CurrentItem;
			ColumnBase column = grid.CurrentColumn;
			foreach (DataRow row in grid.mRows.OfType<DataRow>())
			{
				bool isCurrentRow = item != null && Equals(row.DataContext, item);
				foreach (DataCell cell in row.Cells.OfType<DataCell>())
					cell.IsCurrent = isCurrentRow && cell.ParentColumn == column;
			}
			if (e.Property == CurrentColumnProperty && grid.PropertyChanged != null)
				grid.PropertyChanged(grid, new PropertyChangedEventArgs("CurrentColumn"));
		}

		/// <summary>A click on a cell: it becomes current and its row is selected as the mode and keys say.</summary>
		internal void OnCellClicked(DataCell cell, ModifierKeys modifiers)
		{
			object item = cell.ParentRow.DataContext;
			try
			{
				EndEdit();
			}
			catch (DataGridException)
			{
				return;
			}
			CurrentColumn = cell.ParentColumn;
			CurrentItem = item;
			select(item, modifiers);
			if (!IsKeyboardFocusWithin || Keyboard.FocusedElement is TextBox)
				Focus();
		}

		private void select(object item, ModifierKeys modifiers)
		{
			bool control = (modifiers & ModifierKeys.Control) != 0;
			bool shift = (modifiers & ModifierKeys.Shift) != 0;
			SelectionMode mode = SelectionMode;
			if (mode == SelectionMode.Single || (!control && !shift && mode == SelectionMode.Extended))
			{
				mSelectedItems.Clear();
				mSelectedItems.Add(item);
				mAnchorItem = item;
			}
			else if (mode == SelectionMode.Multiple || (control && !shift))
			{
				if (mSelectedItems.Contains(item))
					mSelectedItems.Remove(item);
				else
					mSelectedItems.Add(item);
				mAnchorItem = item;
			}
			else
			{
				int from = mAnchorItem != null ? Items.IndexOf(mAnchorItem) : -1;
				int to = Items.IndexOf(item);
				if (from < 0)
					from = to;
				if (!control)
					mSelectedItems.Clear();
				for (int i = Math.Min(from, to); i <= Math.Max(from, to) && i >= 0; i++)
				{
					if (!mSelectedItems.Contains(Items[i]))
						mSelectedItems.Add(Items[i]);
				}
			}
		}

		#endregion

		#region Editing

		internal void OnCellEditStarted(DataCell cell)
		{
			mEditedCell = cell;
		}

		internal void OnCellEditEnded(DataCell cell)
		{
			if (mEditedCell == cell)
				mEditedCell = null;
		}

		/// <summary>Ends the editing of the edited cell. A value that fails validation throws DataGridException.</summary>
		public void EndEdit()
		{
			if (mEditedCell != null)
				mEditedCell.EndEdit();
		}

		/// <summary>Ends the editing of the edited cell and puts its value back.</summary>
		public void CancelEdit()
		{
			if (mEditedCell != null)
				mEditedCell.CancelEdit();
		}

		/// <summary>Starts editing the current cell.</summary>
		public void BeginEdit()
		{
			DataCell cell = currentCell();
			if (cell != null)
				cell.BeginEdit();
		}

		private DataCell currentCell()
		{
			if (CurrentItem == null)
				return null;
			DataRow row = GetContainerFromItem(CurrentItem) as DataRow;
			if (row == null)
				return null;
			ColumnBase column = CurrentColumn ?? (mVisibleColumns.Count > 0 ? mVisibleColumns[0] : null);
			return column != null ? row.Cells[column] as DataCell : null;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.Handled)
				return;
			if (mEditedCell != null)
			{
				if (e.Key == Key.Escape)
				{
					CancelEdit();
					Focus();
					e.Handled = true;
				}
				else if (e.Key == Key.Enter)
				{
					try
					{
						EndEdit();
						Focus();
					}
					catch (DataGridException)
					{
					}
					e.Handled = true;
				}
				return;
			}

			switch (e.Key)
			{
				case Key.F2:
					if ((EditTriggers & EditTriggers.BeginEditCommand) != 0)
					{
						BeginEdit();
						e.Handled = true;
					}
					break;
				case Key.Up:
				case Key.Down:
				case Key.PageUp:
				case Key.PageDown:
				case Key.Home:
				case Key.End:
					moveCurrent(e.Key);
					e.Handled = true;
					break;
				case Key.Left:
				case Key.Right:
					int index = CurrentColumn != null ? mVisibleColumns.IndexOf(CurrentColumn) : -1;
					index = Math.Max(0, Math.Min(mVisibleColumns.Count - 1, index + (e.Key == Key.Left ? -1 : 1)));
					if (mVisibleColumns.Count > 0)
						CurrentColumn = mVisibleColumns[index];
					e.Handled = true;
					break;
			}
		}

		private void moveCurrent(Key key)
		{
			if (Items.Count == 0)
				return;
			int index = CurrentItem != null ? Items.IndexOf(CurrentItem) : -1;
			int page = Math.Max(1, mScrollViewer != null ? (int)mScrollViewer.ViewportHeight - 1 : 10);
			switch (key)
			{
				case Key.Up: index = index - 1; break;
				case Key.Down: index = index + 1; break;
				case Key.PageUp: index = index - page; break;
				case Key.PageDown: index = index + page; break;
				case Key.Home: index = 0; break;
				case Key.End: index = Items.Count - 1; break;
			}
			index = Math.Max(0, Math.Min(Items.Count - 1, index));
			object item = Items[index];
			if (item is CollectionViewGroup)
				return;
			CurrentItem = item;
			if (CurrentColumn == null && mVisibleColumns.Count > 0)
				CurrentColumn = mVisibleColumns[0];
			select(item, Keyboard.Modifiers);
			BringItemIntoView(item);
		}

		/// <summary>Typing on the current cell starts editing it with the typed text (activation gesture).</summary>
		protected override void OnTextInput(TextCompositionEventArgs e)
		{
			base.OnTextInput(e);
			if (e.Handled || mEditedCell != null || (EditTriggers & EditTriggers.ActivationGesture) == 0 || string.IsNullOrEmpty(e.Text) || char.IsControl(e.Text[0]))
				return;
			DataCell cell = currentCell();
			if (cell == null)
				return;
			cell.BeginEdit();
			if (!cell.IsBeingEdited)
				return;
			string text = e.Text;
			e.Handled = true;
			Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
			{
				TextBox box = DataCell.findChild<TextBox>(cell);
				if (box != null)
				{
					box.Text = text;
					box.CaretIndex = text.Length;
				}
			}));
		}

		#endregion
	}
}
