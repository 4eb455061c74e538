/*
 * Stand-in for the Xceed DataGrid views and their parts: TableView (fixed column count, fixed
 * header templates), TableflowView, the scroll viewer and items host the grid template uses, and the
 * row selector at the start of each row.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.DataGrid.Views
{
	/// <summary>How a tableflow view stretches its columns into spare width.</summary>
	public enum ColumnStretchMode
	{
		None
	}

	/// <summary>The base of grid views.</summary>
	public abstract class ViewBase : DependencyObject
	{
		private readonly ObservableCollection<DataTemplate> mFixedHeaders = new ObservableCollection<DataTemplate>();

		/// <summary>
		/// Templates of the rows shown above the data (each usually a ColumnManagerRow or a subclass);
		/// with none, the grid shows a plain ColumnManagerRow.
		/// </summary>
		public ObservableCollection<DataTemplate> FixedHeaders
		{
			get { return mFixedHeaders; }
		}
	}

	/// <summary>A view that shows the items as table rows.</summary>
	public class TableView : ViewBase
	{
		public static readonly DependencyProperty FixedColumnCountProperty = DependencyProperty.Register(
			"FixedColumnCount", typeof(int), typeof(TableView), new FrameworkPropertyMetadata(0), v => (int)v >= 0);

		public static readonly DependencyProperty ShowFixedColumnSplitterProperty = DependencyProperty.Register(
			"ShowFixedColumnSplitter", typeof(bool), typeof(TableView), new FrameworkPropertyMetadata(true));

		/// <summary>How many leading columns stay in place while the grid scrolls sideways.</summary>
		public int FixedColumnCount
		{
			get { return (int)GetValue(FixedColumnCountProperty); }
			set { SetValue(FixedColumnCountProperty, value); }
		}

		public bool ShowFixedColumnSplitter
		{
			get { return (bool)GetValue(ShowFixedColumnSplitterProperty); }
			set { SetValue(ShowFixedColumnSplitterProperty, value); }
		}
	}

	/// <summary>A table view whose star-width columns share the spare width.</summary>
	public class TableflowView : TableView
	{
		public static readonly DependencyProperty ColumnStretchModeProperty = DependencyProperty.Register(
			"ColumnStretchMode", typeof(ColumnStretchMode), typeof(TableflowView), new FrameworkPropertyMetadata(ColumnStretchMode.None));

		public TableflowView()
		{
		}

		public ColumnStretchMode ColumnStretchMode
		{
			get { return (ColumnStretchMode)GetValue(ColumnStretchModeProperty); }
			set { SetValue(ColumnStretchModeProperty, value); }
		}
	}

	/// <summary>The scroll viewer around the rows of a table view.</summary>
	public class TableViewScrollViewer : ScrollViewer
	{
	}

	/// <summary>The panel that lays out the rows of a tableflow view.</summary>
	public class TableflowViewItemsHost : VirtualizingStackPanel
	{
	}

	/// <summary>The gutter at the start of a row, where a row is picked up or dropped.</summary>
	public class RowSelector : ContentControl
	{
		static RowSelector()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(RowSelector), new FrameworkPropertyMetadata(typeof(RowSelector)));
			FocusableProperty.OverrideMetadata(typeof(RowSelector), new FrameworkPropertyMetadata(false));
		}

		public RowSelector()
		{
			Width = DataGridControl.RowSelectorWidth;
			Background = SystemColorsBrushes.Control;
			BorderBrush = SystemColorsBrushes.ControlDark;
			BorderThickness = new Thickness(0, 0, 1, 1);
			Template = createTemplate();
		}

		private static ControlTemplate createTemplate()
		{
			ControlTemplate template = new ControlTemplate(typeof(RowSelector));
			FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
			border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
			border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
			border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
			template.VisualTree = border;
			return template;
		}
	}

	internal static class SystemColorsBrushes
	{
		public static System.Windows.Media.Brush Control
		{
			get { return SystemColors.ControlBrush; }
		}

		public static System.Windows.Media.Brush ControlDark
		{
			get { return SystemColors.ControlDarkBrush; }
		}
	}
}
