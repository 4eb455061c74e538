/*
 * A list box that lays each row out side by side, with one text cell per import column. Above the
 * rows sit a header of column controls and names, and an overlay row of radio buttons for picking
 * one column. SetColumns passes columns to setColumns, deferring until Loaded because the template
 * parts it fills exist only then; setColumns rebuilds the headers, the buttons and the item
 * template in code. Every cell, name and button is sized from the ActualWidth of its column's
 * control, which keeps the rows aligned. The buttons write SelectedColumnIndex, which is clamped
 * and then mapped to SelectedColumn, and three scrollers keep their horizontal offsets in step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using ActiproSoftware.Windows.Controls;
using ActiproSoftware.Windows.Controls.Ribbon;
using ActiproSoftware.Windows.Controls.Ribbon.UI;
using Ralbevio.LannoRex.Dna.UI.Properties;


namespace Ralbevio.LannoRex.Dna.UI.Importing
{
	/// <summary>
	/// Shows imported data by column and allows users to select the column for importing.
	/// </summary>
	public partial class ImportColumnListBox : ListBox
	{
		#region SelectedColumnIndex Property

		/// <summary>
		/// Identifies the SelectedColumnIndex dependency property.
		/// </summary>
		public static readonly DependencyProperty SelectedColumnIndexProperty = DependencyProperty.Register("SelectedColumnIndex", typeof(int), typeof(ImportColumnListBox), new FrameworkPropertyMetadata(-1, OnSelectedColumnIndexChanged, OnCoerceSelectedColumnIndex));


		/// <summary>
		/// Gets or sets the index of the selected column, or -1 if no column is selected.
		/// </summary>
		public int SelectedColumnIndex
		{
			get
			{
				return (int)this.GetValue(SelectedColumnIndexProperty);
			}
			set
			{
				this.SetValue(SelectedColumnIndexProperty, value);
			}
		}


		#region ButtonToggleConverter Class

		/// <summary>
		/// Turns the shared index into each button's checked state: button i is checked only when
		/// the index equals i. Checking it writes i back, and unchecking writes -1. For example,
		/// with index 2, button 2 shows checked and buttons 0 and 1 show unchecked.
		/// </summary>
		[ValueConversion(typeof(int), typeof(bool))]
		private class ButtonToggleConverter : IValueConverter
		{
			public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			{
				int n1 = (int)value;
				int n2 = (int)parameter;
				return (n1 == n2);
			}


			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			{
				int n1 = (int)parameter;
				bool b = (bool)value;
				return (b ? n1 : -1);
			}
		}

		#endregion


		/// <summary>
		/// One stateless instance serves every radio button; the column index travels as each
		/// binding's ConverterParameter.
		/// </summary>
		private static ButtonToggleConverter mButtonToggleConverter = new ButtonToggleConverter();


		/// <summary>
		/// Runs after coercion, so the index is -1 or a valid position in Columns.
		/// </summary>
		private static void OnSelectedColumnIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var listBox = (ImportColumnListBox)d;
			if (listBox.SelectedColumnIndex != -1)
				listBox.SelectedColumn = listBox.Columns[listBox.SelectedColumnIndex];
			else
				listBox.SelectedColumn = null;
		}


		/// <summary>
		/// Clamps into -1..Count-1. With three columns, 5 becomes 2 and -7 becomes -1; with no
		/// columns every value becomes -1. The clamp uses the Columns count at the moment of
		/// setting.
		/// </summary>
		private static object OnCoerceSelectedColumnIndex(DependencyObject d, object baseValue)
		{
			var listBox = (ImportColumnListBox)d;

			int count = listBox.Columns.Count;
			return Math.Min(count - 1, Math.Max(-1, (int)baseValue));
		}

		#endregion


		#region SelectedColumn Property

		/// <summary>
		/// Identifies the <see cref="SelectedColumn"/> dependency property key.
		/// </summary>
		private static readonly DependencyPropertyKey SelectedColumnPropertyKey = DependencyProperty.RegisterReadOnly("SelectedColumn", typeof(ImportColumn), typeof(ImportColumnListBox), new FrameworkPropertyMetadata(null));

		/// <summary>
		/// Identifies the <see cref="SelectedColumn"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty SelectedColumnProperty = SelectedColumnPropertyKey.DependencyProperty;


		/// <summary>
		/// Gets the selected column, or <b>null</b> if no column is selected.
		/// </summary>
		public ImportColumn SelectedColumn
		{
			get
			{
				return (ImportColumn)this.GetValue(SelectedColumnProperty);
			}
			private set
			{
				this.SetValue(SelectedColumnPropertyKey, value);
			}
		}


		/// <summary>
		/// Builds the Actipro screen tip body for a column's radio button from four bound values:
		/// the filter's data type, whether the column type uses value mappings, the mapping count
		/// and the raw column name.
		/// </summary>
		private class ButtonToolTipConverter : IMultiValueConverter
		{
			public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
			{
				// Any other number of values leaves the target unchanged.
				if ((values != null) && (values.Length == 4))
				{
					// Read the information that defines the tool tip
					var dataType = (values[0] as ImportColumnFilterType?) ?? ImportColumnFilterType.None;
					var usesValueMappings = (values[1] as bool?) ?? false;
					var valueMappings = (values[2] as int?) ?? 0;
					var rawName = (values[3] as string) ?? string.Empty;

					// Build the description span
					Span description = new Span();

					// Line 1: Header
					description.Inlines.Add(new Italic(new Run(string.Format(CultureInfo.CurrentCulture, Properties.Resources.Import_ColumnDescription_OriginalNameFormat, rawName))));

					// Line 2: Filtered?
					if (dataType != ImportColumnFilterType.None)
					{
						description.Inlines.Add(new Run(Properties.Resources.Import_ColumnDescription_FilteredLine));
					}

					// Line 3: Converted?
					if (usesValueMappings && (valueMappings > 0))
					{
						description.Inlines.Add(new Run(Properties.Resources.Import_ColumnDescription_ConvertedLine));
					}

					// Return the description
					return description;
				}

				return Binding.DoNothing;
			}


			public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
			{
				throw new NotSupportedException();
			}
		}


		#endregion


		#region Fields

		/// <summary>
		/// Lists passed to SetColumns before the control loaded. They are held until OnLoaded
		/// applies them, then cleared.
		/// </summary>
		private IList<ImportColumn> mPendingColumns;
		private IList<string> mPendingColumnNames;
		private ObservableCollection<ImportColumn> mColumns;
		private ReadOnlyObservableCollection<ImportColumn> mReadOnlyColumns;

		#endregion


		#region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="ImportColumnListBox"/> class.
		/// </summary>
		public ImportColumnListBox()
		{
			this.InitializeComponent();
			mColumns = new ObservableCollection<ImportColumn>();
			// Columns exposes a read-only wrapper over mColumns, so only setColumns changes the
			// list.
			mReadOnlyColumns = new ReadOnlyObservableCollection<ImportColumn>(mColumns);
		}

		#endregion


		#region Properties

		/// <summary>
		/// Gets the columns shown in the list box.
		/// </summary>
		public ReadOnlyObservableCollection<ImportColumn> Columns
		{
			get
			{
				return mReadOnlyColumns;
			}
		}

		#endregion


		#region Methods

		/// <summary>
		/// Sets the columns and their names.
		/// </summary>
		public void SetColumns(IList<ImportColumn> columns, IList<string> columnNames)
		{
			// Before loading, the template parts do not exist yet, so the lists are kept and
			// applied on Loaded. Repeated calls before loading keep only the last lists, and the
			// extra handlers find nothing pending.
			if (!this.IsLoaded)
			{
				// Cache the columns to be used when the control is actually loaded in the UI
				mPendingColumns = columns;
				mPendingColumnNames = columnNames;
				this.Loaded += OnLoaded;
			}
			else
				this.setColumns(columns, columnNames);
		}

		#endregion


		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// Unsubscribes first, so the handler runs once per deferral even if the control is
			// loaded again later.
			this.Loaded -= OnLoaded;
			if (mPendingColumns != null)
			{
				this.setColumns(mPendingColumns, mPendingColumnNames);
				mPendingColumns = null;
				mPendingColumnNames = null;
			}
		}


		/// <summary>
		/// Rebuilds everything for the given columns. columns and columnNames are read by the same
		/// index, so columnNames needs at least as many entries as columns.
		/// </summary>
		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		private void setColumns(IList<ImportColumn> columns, IList<string> columnNames)
		{
			if (columns == null)
				throw new ArgumentNullException("columns");
			if (columnNames == null)
				throw new ArgumentNullException("columnNames");

			// Create the converter
			var valueConverter = new ButtonToolTipConverter();

			// Grab the void column area
			Grid columnPanel = this.Template.FindName("columnPanel", this) as Grid;
			Grid columnNamePanel = this.Template.FindName("columnNamePanel", this) as Grid;
			// Grab the row area
			Grid visibleGrid = this.Template.FindName("visibleGrid", this) as Grid;
			Grid globalGrid = this.Template.FindName("globalGrid", this) as Grid;
			// Grab the overlay area
			Grid overlayGrid = this.Template.FindName("overlayGrid", this) as Grid;
			// If the template has not produced these parts, nothing is rebuilt, but the selection
			// below is still reset.
			if ((columnPanel != null) && (visibleGrid != null) && (globalGrid != null) && (overlayGrid != null))
			{
				// Clear the headers
				columnPanel.ColumnDefinitions.Clear();
				columnPanel.Children.Clear();
				overlayGrid.ColumnDefinitions.Clear();
				overlayGrid.Children.Clear();
				columnNamePanel.ColumnDefinitions.Clear();
				columnNamePanel.Children.Clear();

				// Create the item template
				FrameworkElementFactory rootElementFactory = new FrameworkElementFactory(typeof(PixelSnapper));
				FrameworkElementFactory stackPanelElementFactory = new FrameworkElementFactory(typeof(StackPanel));
				stackPanelElementFactory.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
				stackPanelElementFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 2, 0, 2));
				rootElementFactory.AppendChild(stackPanelElementFactory);

				// Update each column definition
				mColumns.Clear();
				for (int i = 0; i < columns.Count; i++)
				{
					// Create a column for the total grid
					ColumnDefinition columnDefinition1 = new ColumnDefinition();
					// A default GridLength is Auto, so this column takes the width its column
					// control wants. Every other element in column i binds to that control's
					// ActualWidth.
					columnDefinition1.Width = new GridLength();
					columnPanel.ColumnDefinitions.Add(columnDefinition1);

					// Add the column to represent the same column
					UserControl columnControl = new UserControl();
					Grid.SetColumn(columnControl, i);
					columnControl.Content = columns[i];
					columnPanel.Children.Add(columnControl);
					ColumnDefinition columnNameDefinition = new ColumnDefinition();
					// The name column follows the control's width rather than its own text, so a
					// long name is trimmed with an ellipsis instead of widening the column.
					columnNameDefinition.SetBinding(ColumnDefinition.WidthProperty, new Binding("ActualWidth") { Source = columnControl });
					columnNamePanel.ColumnDefinitions.Add(columnNameDefinition);

					// Add the header
					TextBlock columnName = new TextBlock();
					columnName.Text = columnNames[i];
					columnName.TextTrimming = TextTrimming.CharacterEllipsis;
					columnName.Margin = new Thickness(2, 0, 2, 0);
					Grid.SetColumn(columnName, i);
					columnNamePanel.Children.Add(columnName);

					// Add the item's column
					FrameworkElementFactory textBlockElementFactory = new FrameworkElementFactory(typeof(TextBlock));
					// Binds to the row item's indexer; for example, column 3 shows item[3]. The
					// invariant culture keeps the digits in the path plain.
					textBlockElementFactory.SetBinding(TextBlock.TextProperty, new Binding("[" + i.ToString(CultureInfo.InvariantCulture) + "]"));
					textBlockElementFactory.SetBinding(FrameworkElement.WidthProperty, new Binding("ActualWidth") { Source = columnControl });
					textBlockElementFactory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
					stackPanelElementFactory.AppendChild(textBlockElementFactory);

					// Add the overlay column
					ColumnDefinition columnDefinition2 = new ColumnDefinition();
					columnDefinition2.SetBinding(ColumnDefinition.WidthProperty, new Binding("ActualWidth") { Source = columnControl });
					overlayGrid.ColumnDefinitions.Add(columnDefinition2);

					// Add the radio button
					RadioButton radioButton = new RadioButton();
					Grid.SetColumn(radioButton, i);
					radioButton.Opacity = 0.50;
					// A two-way binding to this control through ButtonToggleConverter with
					// parameter i, so clicking a button sets SelectedColumnIndex to its column.
					// The buttons share the overlay grid as parent, which makes them one radio
					// group.
					Binding radioButtonIsCheckedBinding = new Binding("SelectedColumnIndex");
					radioButtonIsCheckedBinding.Converter = mButtonToggleConverter;
					radioButtonIsCheckedBinding.ConverterParameter = i;
					radioButtonIsCheckedBinding.Source = this;
					radioButtonIsCheckedBinding.Mode = BindingMode.TwoWay;
					radioButton.SetBinding(ToggleButton.IsCheckedProperty, radioButtonIsCheckedBinding);

					// Set bindings required for the flyout description
					var descriptionBinding = new MultiBinding();
					descriptionBinding.Converter = valueConverter;
					descriptionBinding.Bindings.Add(new Binding("Filter.DataType") { Source = columns[i] });
					descriptionBinding.Bindings.Add(new Binding("ColumnType.UsesValueMappings") { Source = columns[i] });
					descriptionBinding.Bindings.Add(new Binding("ValueMappings.Count") { Source = columns[i] });
					descriptionBinding.Bindings.Add(new Binding() { Source = columnNames[i] });
					radioButton.SetBinding(ScreenTipService.ScreenTipDescriptionProperty, descriptionBinding);

					// Set bindings required for the flyout header
					var headerBinding = new MultiBinding();
					// The header text comes from the converter resource declared in the XAML.
					headerBinding.Converter = (IMultiValueConverter)this.Resources["ImportColumnToStringConverter"];
					headerBinding.Bindings.Add(new Binding("ColumnType") { Source = columns[i] });
					headerBinding.Bindings.Add(new Binding("CustomPropertyName") { Source = columns[i] });
					radioButton.SetBinding(ScreenTipService.ScreenTipHeaderProperty, headerBinding);

					// Add the radio button
					overlayGrid.Children.Add(radioButton);

					// Keep track of the column
					mColumns.Add(columns[i]);
				}

				// Update the item template
				DataTemplate itemTemplate = new DataTemplate(typeof(ImportedDataItem));
				itemTemplate.VisualTree = rootElementFactory;
				itemTemplate.Seal();
				this.ItemTemplate = itemTemplate;
			}

			// Select nothing
			this.SelectedColumnIndex = -1;
		}


		/// <summary>
		/// The scrollers' Tags form a ring: header to overlay to items and back to header.
		/// Whichever scroller moved pushes its horizontal offset to the next two in the ring, so
		/// all three match. The follow-on events from the other two carry the same offset, so the
		/// offsets stop changing after one round. Only the items scroller shows a horizontal bar;
		/// the other two follow it.
		/// </summary>
		private void scroller_ScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			ScrollViewer source = e.Source as ScrollViewer;
			if (source != null)
			{
				ScrollViewer scrollViewer = source.Tag as ScrollViewer;
				if (scrollViewer != null)
				{
					scrollViewer.ScrollToHorizontalOffset(source.HorizontalOffset);
					ScrollViewer scrollViewer2 = scrollViewer.Tag as ScrollViewer;
					if (scrollViewer2 != null)
						scrollViewer2.ScrollToHorizontalOffset(source.HorizontalOffset);
				}
			}
		}
	}
}
