/*
 * Stand-in for the Xceed DataGrid rows and cells: Row, DataRow (one item, a cell per visible
 * column), ColumnManagerRow (the header: a ColumnManagerCell per column that sorts on click, moves
 * the column when dragged, resizes it at its right edge and groups by it when dropped on the group
 * area), Cell, DataCell (shows the item's value through the column's binding and template, edits it
 * through the column's editor) and ColumnManagerCell. Also the group header shown above each group.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
	/// <summary>The cells of a row, found by column or field name.</summary>
	public class CellCollection : IEnumerable<Cell>
	{
		private readonly List<Cell> mCells = new List<Cell>();

		internal List<Cell> List
		{
			get { return mCells; }
		}

		/// <summary>The cell of the column with the field name, or null.</summary>
		public Cell this[string fieldName]
		{
			get { return mCells.FirstOrDefault(c => c.ParentColumn != null && c.ParentColumn.FieldName == fieldName); }
		}

		public Cell this[ColumnBase column]
		{
			get { return mCells.FirstOrDefault(c => c.ParentColumn == column); }
		}

		public IEnumerator<Cell> GetEnumerator()
		{
			return mCells.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>A row of a grid: a row selector and one cell per visible column.</summary>
	public abstract class Row : Control
	{
		private readonly CellCollection mCells = new CellCollection();
		private StackPanel mHost;
		private RowSelector mSelector;

		static Row()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(Row), new FrameworkPropertyMetadata(typeof(Row)));
			FocusableProperty.OverrideMetadata(typeof(Row), new FrameworkPropertyMetadata(false));
			TemplateProperty.OverrideMetadata(typeof(Row), new FrameworkPropertyMetadata(createTemplate()));
		}

		private static ControlTemplate createTemplate()
		{
			ControlTemplate template = new ControlTemplate(typeof(Row));
			FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
			border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
			FrameworkElementFactory panel = new FrameworkElementFactory(typeof(StackPanel), "PART_CellsHost");
			panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
			border.AppendChild(panel);
			template.VisualTree = border;
			template.Seal();
			return template;
		}

		public CellCollection Cells
		{
			get { return mCells; }
		}

		/// <summary>The grid the row belongs to.</summary>
		public DataGridControl DataGridControl { get; internal set; }

		/// <summary>Whether a cell of the row is being edited.</summary>
		public bool IsBeingEdited
		{
			get { return mCells.List.OfType<DataCell>().Any(c => c.IsBeingEdited); }
		}

		/// <summary>Makes the cell of a column.</summary>
		protected abstract Cell CreateCell(ColumnBase column);

		internal abstract void PrepareCell(Cell cell, ColumnBase column);

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			mHost = GetTemplateChild("PART_CellsHost") as StackPanel;
			RefreshCells();
		}

		/// <summary>Rebuilds the cells for the grid's visible columns.</summary>
		internal void RefreshCells()
		{
			if (mHost == null)
				return;
			DataGridControl grid = DataGridControl;
			ColumnBase[] columns = grid != null ? grid.VisibleColumns.ToArray() : new ColumnBase[0];
			List<Cell> old = mCells.List.ToList();
			if (old.Select(c => c.ParentColumn).SequenceEqual(columns) && mHost.Children.Count == columns.Length + 1)
			{
				updateFixed(grid);
				return;
			}
			mHost.Children.Clear();
			mCells.List.Clear();
			if (mSelector == null)
				mSelector = new RowSelector();
			mHost.Children.Add(mSelector);
			foreach (ColumnBase column in columns)
			{
				Cell cell = old.FirstOrDefault(c => c.ParentColumn == column) ?? CreateCell(column);
				cell.ParentColumn = column;
				cell.ParentRow = this;
				BindingOperations.SetBinding(cell, WidthProperty, new Binding("ActualWidth") { Source = column });
				PrepareCell(cell, column);
				mCells.List.Add(cell);
				mHost.Children.Add(cell);
			}
			foreach (Cell removed in old.Except(mCells.List))
				removed.Release();
			updateFixed(grid);
		}

		/// <summary>Keeps the row selector and the fixed columns in place when the grid scrolls sideways.</summary>
		private void updateFixed(DataGridControl grid)
		{
			if (grid == null || mSelector == null)
				return;
			int fixedCount = grid.FixedColumnCount;
			mSelector.RenderTransform = grid.FixedTransform;
			Panel.SetZIndex(mSelector, 2);
			for (int i = 0; i < mCells.List.Count; i++)
			{
				Cell cell = mCells.List[i];
				bool isFixed = i < fixedCount;
				cell.RenderTransform = isFixed ? grid.FixedTransform : Transform.Identity;
				Panel.SetZIndex(cell, isFixed ? 1 : 0);
				// Fixed data cells take the row's (opaque) background so the cells scrolled under them
				// don't show through.
				if (cell is DataCell)
				{
					if (isFixed)
						BindingOperations.SetBinding(cell, BackgroundProperty, new Binding("Background") { Source = this });
					else
						BindingOperations.ClearBinding(cell, BackgroundProperty);
				}
			}
		}

		internal void ReleaseCells()
		{
			foreach (Cell cell in mCells.List)
				cell.Release();
			mCells.List.Clear();
			if (mHost != null)
				mHost.Children.Clear();
		}
	}

	/// <summary>The row of one item.</summary>
	public class DataRow : Row
	{
		public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
			"IsSelected", typeof(bool), typeof(DataRow), new FrameworkPropertyMetadata(false, onIsSelectedChanged));

		public DataRow()
		{
			Background = SystemColors.WindowBrush;
		}

		public bool IsSelected
		{
			get { return (bool)GetValue(IsSelectedProperty); }
			internal set { SetValue(IsSelectedProperty, value); }
		}

		protected override Cell CreateCell(ColumnBase column)
		{
			return new DataCell();
		}

		internal override void PrepareCell(Cell cell, ColumnBase column)
		{
			DataCell dataCell = cell as DataCell;
			if (dataCell != null)
				dataCell.Prepare(DataContext);
		}

		private static void onIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			DataRow row = (DataRow)d;
			if ((bool)e.NewValue)
			{
				row.Background = SystemColors.HighlightBrush;
				row.Foreground = SystemColors.HighlightTextBrush;
			}
			else
			{
				row.Background = SystemColors.WindowBrush;
				row.ClearValue(ForegroundProperty);
			}
		}
	}

	/// <summary>The header row: one ColumnManagerCell per visible column.</summary>
	public class ColumnManagerRow : Row
	{
		public ColumnManagerRow()
		{
			Background = SystemColors.ControlBrush;
		}

		protected override Cell CreateCell(ColumnBase column)
		{
			return new ColumnManagerCell();
		}

		internal override void PrepareCell(Cell cell, ColumnBase column)
		{
			BindingOperations.SetBinding(cell, ContentControl.ContentProperty, new Binding("Title") { Source = column });
			ColumnManagerCell header = cell as ColumnManagerCell;
			if (header != null)
				header.UpdateSortGlyph();
		}
	}

	/// <summary>A cell of a row.</summary>
	public abstract class Cell : ContentControl
	{
		static Cell()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(Cell), new FrameworkPropertyMetadata(typeof(Cell)));
			TemplateProperty.OverrideMetadata(typeof(Cell), new FrameworkPropertyMetadata(createTemplate()));
			FocusableProperty.OverrideMetadata(typeof(Cell), new FrameworkPropertyMetadata(false));
		}

		protected Cell()
		{
			BorderBrush = SystemColors.ControlLightBrush;
			BorderThickness = new Thickness(0, 0, 1, 1);
			Padding = new Thickness(2, 1, 2, 1);
			VerticalContentAlignment = VerticalAlignment.Center;
		}

		private static ControlTemplate createTemplate()
		{
			ControlTemplate template = new ControlTemplate(typeof(Cell));
			FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border), "PART_Border");
			border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
			border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
			border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
			border.SetValue(Border.PaddingProperty, new TemplateBindingExtension(PaddingProperty));
			border.SetValue(UIElement.ClipToBoundsProperty, true);
			FrameworkElementFactory content = new FrameworkElementFactory(typeof(ContentPresenter));
			content.SetValue(ContentPresenter.VerticalAlignmentProperty, new TemplateBindingExtension(VerticalContentAlignmentProperty));
			content.SetValue(ContentPresenter.HorizontalAlignmentProperty, new TemplateBindingExtension(HorizontalContentAlignmentProperty));
			border.AppendChild(content);
			template.VisualTree = border;
			template.Seal();
			return template;
		}

		/// <summary>The column of the cell.</summary>
		public ColumnBase ParentColumn { get; internal set; }

		/// <summary>The row of the cell.</summary>
		public Row ParentRow { get; internal set; }

		/// <summary>Starts editing the cell; the base does nothing.</summary>
		public virtual void BeginEdit()
		{
		}

		internal virtual void Release()
		{
			BindingOperations.ClearAllBindings(this);
			ParentRow = null;
		}
	}

	/// <summary>A cell showing one value of an item.</summary>
	public class DataCell : Cell
	{
		/// <summary>
		/// ReadOnly, IsBeingEdited, HasValidationError, EndEdit and CancelEdit are declared here on
		/// DataCell in this stub, so a ColumnManagerCell has none of them, and the base
		/// Cell.BeginEdit is empty; in Xceed's grid these members belong to Cell itself.
		/// </summary>
		public static readonly DependencyProperty ReadOnlyProperty = DependencyProperty.Register(
			"ReadOnly", typeof(bool), typeof(DataCell), new FrameworkPropertyMetadata(false));

		public static readonly DependencyProperty IsCurrentProperty = DependencyProperty.Register(
			"IsCurrent", typeof(bool), typeof(DataCell), new FrameworkPropertyMetadata(false, onIsCurrentChanged));

		private bool mIsBeingEdited;
		private bool mShowsEditor;
		private object mOriginalValue;

		public bool ReadOnly
		{
			get { return (bool)GetValue(ReadOnlyProperty); }
			set { SetValue(ReadOnlyProperty, value); }
		}

		/// <summary>Whether the cell is the grid's current cell.</summary>
		public bool IsCurrent
		{
			get { return (bool)GetValue(IsCurrentProperty); }
			internal set { SetValue(IsCurrentProperty, value); }
		}

		/// <summary>Whether the cell shows its editor for a change of value.</summary>
		public bool IsBeingEdited
		{
			get { return mIsBeingEdited; }
		}

		/// <summary>Whether the value doesn't pass the binding's validation.</summary>
		public bool HasValidationError
		{
			get { return Validation.GetHasError(this); }
		}

		internal void Prepare(object item)
		{
			ColumnBase column = ParentColumn;
			BindingOperations.SetBinding(this, ContentProperty, column.CreateCellBinding(item));
			showDisplay();
			DataGridControl grid = ParentRow != null ? ParentRow.DataGridControl : null;
			IsCurrent = grid != null && Equals(grid.CurrentItem, item) && grid.CurrentColumn == column;
		}

		/// <summary>Whether the value can't be changed here: cell, column or binding forbid it.</summary>
		internal bool IsEffectivelyReadOnly
		{
			get
			{
				if (ReadOnly || ParentColumn == null || ParentColumn.ReadOnly)
					return true;
				BindingExpression expression = BindingOperations.GetBindingExpression(this, ContentProperty);
				return expression == null || expression.ParentBinding.Mode != BindingMode.TwoWay;
			}
		}

		private DataTemplate editTemplate
		{
			get
			{
				CellEditor editor = ParentColumn != null ? ParentColumn.CellEditor : null;
				return editor != null && editor.EditTemplate != null ? editor.EditTemplate : CellEditor.DefaultEditTemplate;
			}
		}

		private void showDisplay()
		{
			mShowsEditor = false;
			ContentTemplate = ParentColumn != null ? ParentColumn.CellContentTemplate : null;
		}

		private void showEditor()
		{
			mShowsEditor = true;
			ContentTemplate = editTemplate;
		}

		/// <summary>Shows the column's editor on the cell's value.</summary>
		public override void BeginEdit()
		{
			if (mIsBeingEdited || IsEffectivelyReadOnly)
				return;
			DataGridControl grid = ParentRow != null ? ParentRow.DataGridControl : null;
			if (grid != null)
			{
				try
				{
					grid.EndEdit();
				}
				catch (DataGridException)
				{
					return;
				}
				if (grid.EditedCell != null)
					return;
			}
			mOriginalValue = Content;
			mIsBeingEdited = true;
			showEditor();
			if (grid != null)
				grid.OnCellEditStarted(this);
			Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(focusEditor));
		}

		private void focusEditor()
		{
			if (!mIsBeingEdited)
				return;
			UpdateLayout();
			TextBox box = findChild<TextBox>(this);
			if (box != null)
			{
				box.Focus();
				box.SelectAll();
			}
			else
			{
				MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
			}
		}

		/// <summary>Leaves editing, keeping the value. A value that fails validation throws DataGridException.</summary>
		public void EndEdit()
		{
			if (!mIsBeingEdited)
				return;
			BindingExpression expression = BindingOperations.GetBindingExpression(this, ContentProperty);
			if (expression != null)
				expression.UpdateSource();
			if (HasValidationError)
				throw new DataGridException("The value of the cell is not valid.");
			leaveEdit();
		}

		/// <summary>Leaves editing and puts the value back as it was.</summary>
		public void CancelEdit()
		{
			if (!mIsBeingEdited)
				return;
			SetCurrentValue(ContentProperty, mOriginalValue);
			BindingExpression expression = BindingOperations.GetBindingExpression(this, ContentProperty);
			if (expression != null)
			{
				expression.UpdateSource();
				expression.UpdateTarget();
			}
			leaveEdit();
		}

		private void leaveEdit()
		{
			mIsBeingEdited = false;
			mOriginalValue = null;
			showDisplay();
			DataGridControl grid = ParentRow != null ? ParentRow.DataGridControl : null;
			if (grid != null)
				grid.OnCellEditEnded(this);
		}

		protected override void OnMouseEnter(MouseEventArgs e)
		{
			base.OnMouseEnter(e);
			if (!mIsBeingEdited && ParentColumn != null && (ParentColumn.CellEditorDisplayConditions & CellEditorDisplayConditions.MouseOverCell) != 0 && !IsEffectivelyReadOnly)
				showEditor();
		}

		protected override void OnMouseLeave(MouseEventArgs e)
		{
			base.OnMouseLeave(e);
			if (!mIsBeingEdited && mShowsEditor && !IsKeyboardFocusWithin)
				showDisplay();
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);
			DataGridControl grid = ParentRow != null ? ParentRow.DataGridControl : null;
			if (grid == null || e.Handled || mIsBeingEdited)
				return;
			bool wasCurrent = IsCurrent;
			grid.OnCellClicked(this, Keyboard.Modifiers);
			if (e.ClickCount == 1 && wasCurrent && Keyboard.Modifiers == ModifierKeys.None && (grid.EditTriggers & EditTriggers.ClickOnCurrentCell) != 0)
				BeginEdit();
			else if (e.ClickCount == 2 && (grid.EditTriggers & (EditTriggers.ActivationGesture | EditTriggers.ClickOnCurrentCell)) != 0)
				BeginEdit();
			e.Handled = mShowsEditor == false;
		}

		internal override void Release()
		{
			if (mIsBeingEdited)
			{
				mIsBeingEdited = false;
				DataGridControl grid = ParentRow != null ? ParentRow.DataGridControl : null;
				if (grid != null)
					grid.OnCellEditEnded(this);
			}
			base.Release();
		}

		private static void onIsCurrentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			DataCell cell = (DataCell)d;
			if ((bool)e.NewValue)
				cell.BorderBrush = SystemColors.HighlightBrush;
			else
				cell.BorderBrush = SystemColors.ControlLightBrush;
			cell.BorderThickness = (bool)e.NewValue ? new Thickness(1) : new Thickness(0, 0, 1, 1);
		}

		internal static T findChild<T>(DependencyObject parent) where T : DependencyObject
		{
			int count = VisualTreeHelper.GetChildrenCount(parent);
			for (int i = 0; i < count; i++)
			{
				DependencyObject child = VisualTreeHelper.GetChild(parent, i);
				T found = child as T ?? findChild<T>(child);
				if (found != null)
					return found;
			}
			return null;
		}
	}

	/// <summary>
	/// A header cell: shows the column title and sort direction; a click sorts by the column (with
	/// Shift, adds it to the sort), a drag moves it (dropped on the group area, groups by it) and a
	/// drag at its right edge resizes it.
	/// </summary>
	public class ColumnManagerCell : Cell
	{
		private const double ResizeMargin = 4;

		private TextBlock mSortGlyph;
		private ToggleButton mFilterButton;
		private Point mDownPoint;
		private bool mPressed;
		private bool mCanDrag;
		private bool mResizing;
		private double mStartWidth;
		private bool mIsBeingDragged;

		static ColumnManagerCell()
		{
			TemplateProperty.OverrideMetadata(typeof(ColumnManagerCell), new FrameworkPropertyMetadata(createTemplate()));
		}

		public ColumnManagerCell()
		{
			Background = SystemColors.ControlBrush;
			BorderBrush = SystemColors.ControlDarkBrush;
			FontWeight = FontWeights.SemiBold;
		}

		private static ControlTemplate createTemplate()
		{
			ControlTemplate template = new ControlTemplate(typeof(ColumnManagerCell));
			FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
			border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
			border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
			border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
			border.SetValue(Border.PaddingProperty, new TemplateBindingExtension(PaddingProperty));
			border.SetValue(UIElement.ClipToBoundsProperty, true);
			FrameworkElementFactory dock = new FrameworkElementFactory(typeof(DockPanel));
			FrameworkElementFactory filter = new FrameworkElementFactory(typeof(ToggleButton), "PART_FilterButton");
			filter.SetValue(DockPanel.DockProperty, Dock.Right);
			filter.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
			filter.SetValue(UIElement.FocusableProperty, false);
			filter.SetValue(Control.PaddingProperty, new Thickness(2, 0, 2, 0));
			filter.SetValue(FrameworkElement.MarginProperty, new Thickness(2, 0, 0, 0));
			dock.AppendChild(filter);
			FrameworkElementFactory glyph = new FrameworkElementFactory(typeof(TextBlock), "PART_SortGlyph");
			glyph.SetValue(DockPanel.DockProperty, Dock.Right);
			glyph.SetValue(FrameworkElement.MarginProperty, new Thickness(2, 0, 0, 0));
			dock.AppendChild(glyph);
			FrameworkElementFactory content = new FrameworkElementFactory(typeof(ContentPresenter));
			content.SetValue(ContentPresenter.VerticalAlignmentProperty, VerticalAlignment.Center);
			dock.AppendChild(content);
			border.AppendChild(dock);
			template.VisualTree = border;
			template.Seal();
			return template;
		}

		/// <summary>Whether the user is dragging the header to move its column.</summary>
		public bool IsBeingDragged
		{
			get { return mIsBeingDragged; }
		}

		public override void OnApplyTemplate()
		{
			if (mFilterButton != null)
				mFilterButton.Click -= filterButton_Click;
			base.OnApplyTemplate();
			mSortGlyph = GetTemplateChild("PART_SortGlyph") as TextBlock;
			mFilterButton = GetTemplateChild("PART_FilterButton") as ToggleButton;
			if (mFilterButton != null)
				mFilterButton.Click += filterButton_Click;
			UpdateSortGlyph();
		}

		/// <summary>The view and item property the column filters on, when its distinct values are offered.</summary>
		private DataGridItemPropertyBase filterProperty(out DataGridCollectionView view)
		{
			DataGridControl grid = ParentRow != null ? ParentRow.DataGridControl : null;
			view = grid != null ? grid.ItemsSource as DataGridCollectionView : null;
			if (view == null || ParentColumn == null || string.IsNullOrEmpty(ParentColumn.FieldName))
				return null;
			DataGridItemPropertyBase property = view.ItemProperties[ParentColumn.FieldName];
			return property != null && property.CalculateDistinctValues && view.AutoFilterValues.ContainsKey(property.Name) ? property : null;
		}

		/// <summary>Shows the filter button for a filterable column; it reads "\u25BC" while a filter is set.</summary>
		private void updateFilterButton()
		{
			if (mFilterButton == null)
				return;
			DataGridCollectionView view;
			DataGridItemPropertyBase property = filterProperty(out view);
			mFilterButton.Visibility = property != null ? Visibility.Visible : Visibility.Collapsed;
			bool active = property != null && view.AutoFilterValues[property.Name].Count > 0;
			mFilterButton.Content = active ? "\u25BC" : "\u25BF";
		}

		/// <summary>Opens the list of the column's distinct values; the checked ones are the filter.</summary>
		private void filterButton_Click(object sender, RoutedEventArgs e)
		{
			DataGridCollectionView view;
			DataGridItemPropertyBase property = filterProperty(out view);
			if (property == null)
				return;
			System.Collections.IList values = view.AutoFilterValues[property.Name];
			StackPanel panel = new StackPanel { Margin = new Thickness(4) };
			Popup popup = new Popup { PlacementTarget = this, Placement = PlacementMode.Bottom, StaysOpen = false };
			Button all = new Button { Content = "(All)", HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(0, 0, 0, 4), Padding = new Thickness(4, 0, 4, 0) };
			all.Click += delegate
			{
				values.Clear();
				popup.IsOpen = false;
			};
			panel.Children.Add(all);
			foreach (object value in property.DistinctValues)
			{
				object item = value;
				CheckBox box = new CheckBox { Content = item == null || item as string == string.Empty ? "(Empty)" : item, IsChecked = values.Contains(item) };
				box.Checked += delegate { if (!values.Contains(item)) values.Add(item); };
				box.Unchecked += delegate { values.Remove(item); };
				panel.Children.Add(box);
			}
			popup.Child = new Border
			{
				Background = SystemColors.WindowBrush,
				BorderBrush = SystemColors.ControlDarkBrush,
				BorderThickness = new Thickness(1),
				Child = new ScrollViewer { MaxHeight = 300, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Content = panel }
			};
			popup.Closed += delegate
			{
				mFilterButton.IsChecked = false;
				updateFilterButton();
			};
			popup.IsOpen = true;
		}

		internal void UpdateSortGlyph()
		{
			if (mSortGlyph == null)
				return;
			DataGridControl grid = ParentRow != null ? ParentRow.DataGridControl : null;
			ICollectionView view = grid != null ? grid.CollectionView : null;
			string glyph = string.Empty;
			if (view != null && ParentColumn != null)
			{
				foreach (SortDescription sort in view.SortDescriptions)
				{
					if (sort.PropertyName == ParentColumn.FieldName)
						glyph = sort.Direction == ListSortDirection.Ascending ? "\u25B2" : "\u25BC";
				}
			}
			mSortGlyph.Text = glyph;
			updateFilterButton();
		}

		private bool isOverResizeEdge(Point point)
		{
			return point.X >= ActualWidth - ResizeMargin;
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			mDownPoint = e.GetPosition(this);
			mPressed = true;
			mCanDrag = !e.Handled;
			base.OnMouseLeftButtonDown(e);
			if (mCanDrag && ParentColumn != null && isOverResizeEdge(mDownPoint))
			{
				mResizing = true;
				mStartWidth = ActualWidth;
			}
			CaptureMouse();
			e.Handled = true;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			Point point = e.GetPosition(this);
			Cursor = mResizing || isOverResizeEdge(point) ? Cursors.SizeWE : null;
			if (!mPressed || e.LeftButton != MouseButtonState.Pressed)
				return;
			if (mResizing)
			{
				ParentColumn.Width = Math.Max(ParentColumn.MinWidth, mStartWidth + point.X - mDownPoint.X);
				return;
			}
			if (mCanDrag && !mIsBeingDragged && (Math.Abs(point.X - mDownPoint.X) > SystemParameters.MinimumHorizontalDragDistance
				|| Math.Abs(point.Y - mDownPoint.Y) > SystemParameters.MinimumVerticalDragDistance))
			{
				mIsBeingDragged = true;
				Opacity = 0.6;
			}
		}

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonUp(e);
			bool pressed = mPressed;
			bool dragged = mIsBeingDragged;
			bool resized = mResizing;
			mPressed = mResizing = mIsBeingDragged = false;
			Opacity = 1;
			if (IsMouseCaptured)
				ReleaseMouseCapture();
			DataGridControl grid = ParentRow != null ? ParentRow.DataGridControl : null;
			if (!pressed || grid == null || ParentColumn == null || resized)
				return;
			if (dragged)
				grid.OnColumnDropped(ParentColumn, e);
			else
				grid.SortBy(ParentColumn, (Keyboard.Modifiers & ModifierKeys.Shift) != 0);
			e.Handled = true;
		}

		protected override void OnLostMouseCapture(MouseEventArgs e)
		{
			base.OnLostMouseCapture(e);
			mPressed = mResizing = mIsBeingDragged = false;
			Opacity = 1;
		}
	}

	/// <summary>The header of a group: expands and collapses it and shows its value and size.</summary>
	public class GroupHeaderControl : ContentControl
	{
		private ToggleButton mToggle;

		public GroupHeaderControl()
		{
			Focusable = false;
			Padding = new Thickness(2);
			Background = SystemColors.ControlLightBrush;
			Loaded += (s, e) => Update();
			Unloaded += (s, e) =>
			{
				DataGridControl grid = findGrid();
				if (grid != null)
					grid.GroupHeaders.Remove(this);
			};
		}

		internal CollectionViewGroup Group
		{
			get { return DataContext as CollectionViewGroup; }
		}

		private DataGridControl findGrid()
		{
			for (DependencyObject current = this; current != null; current = VisualTreeHelper.GetParent(current))
			{
				if (current is DataGridControl)
					return (DataGridControl)current;
			}
			return null;
		}

		/// <summary>Shows the group's value and applies its expanded state.</summary>
		internal void Update()
		{
			DataGridControl grid = findGrid();
			CollectionViewGroup group = Group;
			if (grid == null || group == null)
				return;
			if (!grid.GroupHeaders.Contains(this))
				grid.GroupHeaders.Add(this);

			int level = -1;
			for (DependencyObject current = this; current != null && current != grid; current = VisualTreeHelper.GetParent(current))
			{
				if (current is GroupItem)
					level++;
			}
			GroupLevelDescriptionCollection levels = grid.GroupLevelDescriptions;
			GroupLevelDescription description = level >= 0 && level < levels.Count ? levels[level] : null;
			ColumnBase column = description != null ? grid.Columns[description.FieldName] : null;

			bool expanded = grid.IsGroupExpanded(group);
			StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
			mToggle = new ToggleButton { Content = expanded ? "\u2212" : "+", Width = 16, Height = 16, Padding = new Thickness(0), Margin = new Thickness(level * 12, 0, 4, 0), IsChecked = expanded, Focusable = false };
			mToggle.Click += (s, e) =>
			{
				if (grid.IsGroupExpanded(group))
					grid.CollapseGroup(group);
				else
					grid.ExpandGroup(group);
			};
			panel.Children.Add(mToggle);
			if (description != null && description.Title != null)
				panel.Children.Add(new TextBlock { Text = description.Title + ": ", VerticalAlignment = VerticalAlignment.Center });
			panel.Children.Add(new ContentPresenter { Content = group.Name, ContentTemplate = column != null ? column.GroupValueTemplate : null, VerticalAlignment = VerticalAlignment.Center });
			panel.Children.Add(new TextBlock { Text = " (" + group.ItemCount + ")", VerticalAlignment = VerticalAlignment.Center });
			Content = panel;

			GroupItem item = TemplatedParent as GroupItem;
			if (item != null)
			{
				FrameworkElement items = item.Template.FindName("PART_Items", item) as FrameworkElement;
				if (items != null)
					items.Visibility = expanded ? Visibility.Visible : Visibility.Collapsed;
			}
		}
	}

	/// <summary>The area above the headers that lists the grouping levels; a header dropped on it groups by its column.</summary>
	public class GroupByControl : ContentControl
	{
		private readonly WrapPanel mPanel = new WrapPanel();

		public GroupByControl()
		{
			Focusable = false;
			MinHeight = 24;
			Padding = new Thickness(4, 2, 4, 2);
			Background = SystemColors.ControlLightBrush;
			Content = mPanel;
		}

		internal void Update(DataGridControl grid)
		{
			mPanel.Children.Clear();
			ICollectionView view = grid.CollectionView;
			if (view == null || view.GroupDescriptions == null)
				return;
			if (view.GroupDescriptions.Count == 0)
				mPanel.Children.Add(new TextBlock { Text = "Drag a column header here to group by that column.", Foreground = SystemColors.GrayTextBrush, VerticalAlignment = VerticalAlignment.Center });
			foreach (GroupLevelDescription level in grid.GroupLevelDescriptions)
			{
				GroupDescription description = level.GroupDescription;
				Button button = new Button { Content = (level.Title ?? level.FieldName) + "  \u00D7", Margin = new Thickness(0, 0, 4, 0), Padding = new Thickness(4, 0, 4, 0), Focusable = false };
				button.Click += (s, e) => view.GroupDescriptions.Remove(description);
				mPanel.Children.Add(button);
			}
		}
	}
}
