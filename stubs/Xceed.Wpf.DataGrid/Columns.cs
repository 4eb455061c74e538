/*
 * Stand-in for the Xceed DataGrid column model: ColumnBase and Column (field name, title, width,
 * visible position, templates, editor, read-only flag, grouping), ColumnWidth, the column
 * collections of the grid, CellEditor, DataGridBindingInfo, and the grouping descriptions
 * (DataGridGroupDescription, GroupConfiguration, GroupLevelDescription).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Xceed.Wpf.DataGrid
{
	/// <summary>Unit of a column width.</summary>
	public enum ColumnWidthUnitType
	{
		Pixel,
		Star
	}

	/// <summary>A column width in pixels, or a share (star) of the width left by the others.</summary>
	public struct ColumnWidth
	{
		private readonly double mValue;
		private readonly ColumnWidthUnitType mUnitType;

		public ColumnWidth(double pixels)
			: this(pixels, ColumnWidthUnitType.Pixel)
		{
		}

		public ColumnWidth(int pixels)
			: this(pixels, ColumnWidthUnitType.Pixel)
		{
		}

		public ColumnWidth(double value, ColumnWidthUnitType unitType)
		{
			if (double.IsNaN(value) || value < 0)
				throw new ArgumentOutOfRangeException("value");
			mValue = value;
			mUnitType = unitType;
		}

		public double Value
		{
			get { return mValue; }
		}

		public ColumnWidthUnitType UnitType
		{
			get { return mUnitType; }
		}

		public static implicit operator ColumnWidth(double pixels)
		{
			return new ColumnWidth(pixels);
		}

		public static implicit operator double(ColumnWidth width)
		{
			return width.mValue;
		}

		public override bool Equals(object obj)
		{
			return obj is ColumnWidth && mValue == ((ColumnWidth)obj).mValue && mUnitType == ((ColumnWidth)obj).mUnitType;
		}

		public override int GetHashCode()
		{
			return mValue.GetHashCode() ^ (int)mUnitType;
		}
	}

	/// <summary>When a cell shows its editor.</summary>
	[Flags]
	public enum CellEditorDisplayConditions
	{
		None = 0,
		MouseOverCell = 2
	}

	/// <summary>The editor of a column's cells: the template shown while a cell is edited.</summary>
	public class CellEditor : DependencyObject
	{
		public static readonly DependencyProperty EditTemplateProperty = DependencyProperty.Register(
			"EditTemplate", typeof(DataTemplate), typeof(CellEditor), new FrameworkPropertyMetadata(null));

		public DataTemplate EditTemplate
		{
			get { return (DataTemplate)GetValue(EditTemplateProperty); }
			set { SetValue(EditTemplateProperty, value); }
		}

		/// <summary>The editor used when a column names none: a text box on the cell's value.</summary>
		internal static DataTemplate DefaultEditTemplate
		{
			get
			{
				if (sDefaultTemplate == null)
				{
					FrameworkElementFactory box = new FrameworkElementFactory(typeof(System.Windows.Controls.TextBox));
					Binding binding = new Binding();
					binding.Path = new PropertyPath(System.Windows.Controls.ContentControl.ContentProperty);
					binding.RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(Cell), 1);
					binding.Mode = BindingMode.TwoWay;
					binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
					box.SetBinding(System.Windows.Controls.TextBox.TextProperty, binding);
					box.SetValue(System.Windows.Controls.Control.BorderThicknessProperty, new Thickness(0));
					box.SetValue(System.Windows.Controls.Control.PaddingProperty, new Thickness(0));
					DataTemplate template = new DataTemplate();
					template.VisualTree = box;
					template.Seal();
					sDefaultTemplate = template;
				}
				return sDefaultTemplate;
			}
		}

		private static DataTemplate sDefaultTemplate;
	}

	/// <summary>How a column's cells bind to the item: path, converter and read-only flag.</summary>
	public class DataGridBindingInfo
	{
		public DataGridBindingInfo()
		{
		}

		public PropertyPath Path { get; set; }
		public IValueConverter Converter { get; set; }
		public object ConverterParameter { get; set; }
		public bool ReadOnly { get; set; }
	}

	/// <summary>Settings of the groups made from a column.</summary>
	public class GroupConfiguration : DependencyObject
	{
	}

	/// <summary>Groups the items of a grid by the value of one property.</summary>
	public class DataGridGroupDescription : PropertyGroupDescription
	{
		public DataGridGroupDescription(string propertyName)
			: base(propertyName)
		{
		}

		public GroupConfiguration GroupConfiguration { get; set; }
	}

	/// <summary>One grouping level of a grid, as shown to the user.</summary>
	public class GroupLevelDescription
	{
		internal GroupLevelDescription(GroupDescription description, string fieldName, object title)
		{
			GroupDescription = description;
			FieldName = fieldName;
			Title = title;
		}

		public GroupDescription GroupDescription { get; private set; }
		public string FieldName { get; private set; }
		public object Title { get; private set; }
	}

	/// <summary>The grouping levels of a grid, outermost first.</summary>
	public class GroupLevelDescriptionCollection : ReadOnlyCollection<GroupLevelDescription>
	{
		internal GroupLevelDescriptionCollection(IList<GroupLevelDescription> list)
			: base(list)
		{
		}
	}

	/// <summary>A column of a grid.</summary>
	public abstract class ColumnBase : DependencyObject
	{
		/// <summary>The position used by columns whose position was never set.</summary>
		internal const int UnsetPosition = int.MaxValue;

		public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
			"Title", typeof(object), typeof(ColumnBase), new FrameworkPropertyMetadata(null, onLayoutPropertyChanged));

		public static readonly DependencyProperty WidthProperty = DependencyProperty.Register(
			"Width", typeof(ColumnWidth), typeof(ColumnBase), new FrameworkPropertyMetadata(new ColumnWidth(125.0), onLayoutPropertyChanged));

		public static readonly DependencyProperty MinWidthProperty = DependencyProperty.Register(
			"MinWidth", typeof(double), typeof(ColumnBase), new FrameworkPropertyMetadata(20.0, onLayoutPropertyChanged));

		public static readonly DependencyProperty ActualWidthProperty = DependencyProperty.Register(
			"ActualWidth", typeof(double), typeof(ColumnBase), new FrameworkPropertyMetadata(125.0));

		public static readonly DependencyProperty VisiblePositionProperty = DependencyProperty.Register(
			"VisiblePosition", typeof(int), typeof(ColumnBase), new FrameworkPropertyMetadata(UnsetPosition, onLayoutPropertyChanged));

		public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(
			"Visible", typeof(bool), typeof(ColumnBase), new FrameworkPropertyMetadata(true, onLayoutPropertyChanged));

		public static readonly DependencyProperty ReadOnlyProperty = DependencyProperty.Register(
			"ReadOnly", typeof(bool), typeof(ColumnBase), new FrameworkPropertyMetadata(false));

		public static readonly DependencyProperty CellContentTemplateProperty = DependencyProperty.Register(
			"CellContentTemplate", typeof(DataTemplate), typeof(ColumnBase), new FrameworkPropertyMetadata(null, onLayoutPropertyChanged));

		public static readonly DependencyProperty GroupValueTemplateProperty = DependencyProperty.Register(
			"GroupValueTemplate", typeof(DataTemplate), typeof(ColumnBase), new FrameworkPropertyMetadata(null));

		public static readonly DependencyProperty CellEditorProperty = DependencyProperty.Register(
			"CellEditor", typeof(CellEditor), typeof(ColumnBase), new FrameworkPropertyMetadata(null));

		public static readonly DependencyProperty CellEditorDisplayConditionsProperty = DependencyProperty.Register(
			"CellEditorDisplayConditions", typeof(CellEditorDisplayConditions), typeof(ColumnBase), new FrameworkPropertyMetadata(CellEditorDisplayConditions.None));

		public static readonly DependencyProperty AutoFilterControlStyleProperty = DependencyProperty.Register(
			"AutoFilterControlStyle", typeof(Style), typeof(ColumnBase), new FrameworkPropertyMetadata(null));

		/// <summary>The name of the item property the column shows.</summary>
		public string FieldName { get; set; }

		public object Title
		{
			get { return GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}

		public ColumnWidth Width
		{
			get { return (ColumnWidth)GetValue(WidthProperty); }
			set { SetValue(WidthProperty, value); }
		}

		public double MinWidth
		{
			get { return (double)GetValue(MinWidthProperty); }
			set { SetValue(MinWidthProperty, value); }
		}

		/// <summary>The width the column is drawn with, worked out by the grid.</summary>
		public double ActualWidth
		{
			get { return (double)GetValue(ActualWidthProperty); }
			internal set { SetValue(ActualWidthProperty, value); }
		}

		public int VisiblePosition
		{
			get { return (int)GetValue(VisiblePositionProperty); }
			set { SetValue(VisiblePositionProperty, value); }
		}

		public bool Visible
		{
			get { return (bool)GetValue(VisibleProperty); }
			set { SetValue(VisibleProperty, value); }
		}

		public bool ReadOnly
		{
			get { return (bool)GetValue(ReadOnlyProperty); }
			set { SetValue(ReadOnlyProperty, value); }
		}

		public DataTemplate CellContentTemplate
		{
			get { return (DataTemplate)GetValue(CellContentTemplateProperty); }
			set { SetValue(CellContentTemplateProperty, value); }
		}

		public DataTemplate GroupValueTemplate
		{
			get { return (DataTemplate)GetValue(GroupValueTemplateProperty); }
			set { SetValue(GroupValueTemplateProperty, value); }
		}

		public CellEditor CellEditor
		{
			get { return (CellEditor)GetValue(CellEditorProperty); }
			set { SetValue(CellEditorProperty, value); }
		}

		public CellEditorDisplayConditions CellEditorDisplayConditions
		{
			get { return (CellEditorDisplayConditions)GetValue(CellEditorDisplayConditionsProperty); }
			set { SetValue(CellEditorDisplayConditionsProperty, value); }
		}

		public Style AutoFilterControlStyle
		{
			get { return (Style)GetValue(AutoFilterControlStyleProperty); }
			set { SetValue(AutoFilterControlStyleProperty, value); }
		}

		/// <summary>How the column's items are grouped; null groups by the field value.</summary>
		public GroupDescription GroupDescription { get; set; }

		/// <summary>Settings of the groups made from this column.</summary>
		public GroupConfiguration GroupConfiguration { get; set; }

		/// <summary>The grid the column belongs to, or null.</summary>
		public DataGridControl DataGridControl { get; internal set; }

		/// <summary>The binding of a cell of this column to its item.</summary>
		internal abstract BindingBase CreateCellBinding(object item);

		private static void onLayoutPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ColumnBase column = (ColumnBase)d;
			if (column.DataGridControl != null)
				column.DataGridControl.OnColumnLayoutChanged();
		}
	}

	/// <summary>A column bound to one property of the items.</summary>
	public class Column : ColumnBase
	{
		public Column()
		{
		}

		/// <summary>The binding of the cells to the item; null binds to FieldName.</summary>
		public DataGridBindingInfo DisplayMemberBindingInfo { get; set; }

		internal override BindingBase CreateCellBinding(object item)
		{
			DataGridBindingInfo info = DisplayMemberBindingInfo;
			PropertyPath path = info != null && info.Path != null ? info.Path : new PropertyPath(FieldName ?? string.Empty);
			Binding binding = new Binding();
			binding.Path = path;
			binding.Source = item;
			if (info != null)
			{
				binding.Converter = info.Converter;
				binding.ConverterParameter = info.ConverterParameter;
			}
			bool readOnly = (info != null && info.ReadOnly) || isReadOnlyProperty(item, path.Path);
			binding.Mode = readOnly ? BindingMode.OneWay : BindingMode.TwoWay;
			binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
			binding.ValidatesOnExceptions = true;
			binding.NotifyOnValidationError = true;
			return binding;
		}

		/// <summary>
		/// Whether the property a simple path names can't be written (a two-way binding to it
		/// would fail). Paths with dots or indexers are left to the binding.
		/// </summary>
		private static bool isReadOnlyProperty(object item, string path)
		{
			if (item == null || string.IsNullOrEmpty(path) || path.IndexOfAny(new[] { '.', '[', '(' }) >= 0)
				return string.IsNullOrEmpty(path);
			PropertyDescriptor property = TypeDescriptor.GetProperties(item)[path];
			return property == null || property.IsReadOnly;
		}
	}

	/// <summary>The columns of a grid; also found by field name.</summary>
	public class ColumnCollection : ObservableCollection<ColumnBase>
	{
		private readonly DataGridControl mOwner;

		internal ColumnCollection(DataGridControl owner)
		{
			mOwner = owner;
		}

		/// <summary>The column with the field name, or null.</summary>
		public ColumnBase this[string fieldName]
		{
			get { return this.FirstOrDefault(c => c.FieldName == fieldName); }
		}

		protected override void InsertItem(int index, ColumnBase item)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			if (item.DataGridControl != null && item.DataGridControl != mOwner)
				throw new InvalidOperationException("The column already belongs to another grid.");
			item.DataGridControl = mOwner;
			if (item.ReadLocalValue(ColumnBase.VisiblePositionProperty) == DependencyProperty.UnsetValue)
				item.VisiblePosition = Count;
			base.InsertItem(index, item);
		}

		protected override void RemoveItem(int index)
		{
			this[index].DataGridControl = null;
			base.RemoveItem(index);
		}

		protected override void SetItem(int index, ColumnBase item)
		{
			this[index].DataGridControl = null;
			item.DataGridControl = mOwner;
			base.SetItem(index, item);
		}

		protected override void ClearItems()
		{
			foreach (ColumnBase column in this)
				column.DataGridControl = null;
			base.ClearItems();
		}
	}

	/// <summary>The visible columns of a grid in their visible order.</summary>
	public class ReadOnlyColumnCollection : IEnumerable<ColumnBase>
	{
		private readonly List<ColumnBase> mColumns = new List<ColumnBase>();

		public int Count
		{
			get { return mColumns.Count; }
		}

		public ColumnBase this[int index]
		{
			get { return mColumns[index]; }
		}

		public int IndexOf(ColumnBase column)
		{
			return mColumns.IndexOf(column);
		}

		public ColumnBase[] ToArray()
		{
			return mColumns.ToArray();
		}

		internal void Update(IEnumerable<ColumnBase> columns)
		{
			List<ColumnBase> list = columns.ToList();
			mColumns.Clear();
			mColumns.AddRange(list);
		}

		public IEnumerator<ColumnBase> GetEnumerator()
		{
			return mColumns.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
