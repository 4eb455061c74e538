/*
 * Supplies the grid columns for requirement properties and turns requirement values into display
 * text. A lazily built table of column prototypes comes from the resources of one hidden
 * ColumnHelper instance. EnsureColumn turns a prototype, or a custom property definition, into a
 * Column that is created once per grid and cached in that grid's resources under a ColumnKey.
 * AddSavedColumnsToGrid resolves saved settings to those cached columns and places them. A custom
 * property column is one whose field name is "_Custom" followed by the property ID. Instance
 * handlers read, write, serialize and deserialize the Name and Category values, and a click
 * handler opens a category picker for the clicked row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Xceed.Wpf.DataGrid;
using Ralbevio.LannoRex.Dna.Actions;
using Ralbevio.LannoRex.Dna.UI.Converters;
using Ralbevio.LannoRex.Dna.UI.Properties;
using System.Reflection;
using System.Xml;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives;

namespace Ralbevio.LannoRex.Dna.UI {
	/// <summary>
	/// Provides methods and properties for working with columns in a grid control of requirements.
	/// </summary>
	partial class ColumnHelper : UserControl {
		/// <summary>
		/// InitializeComponent loads the XAML resources that initializeColumns scans for prototypes
		/// and that EnsureColumn later searches with FindResource.
		/// </summary>
		private ColumnHelper() {
			InitializeComponent();
		}

		/// <summary>
		/// Gets the table, which contains all predefined column prototypes, indexed by their property name.
		/// </summary>
		public static Dictionary<string, ColumnPrototype> ColumnTable {
			// The first null test avoids taking the lock once the table exists. The second test,
			// inside the lock, lets only the first of several racing threads build the table.
			get {
				if (mColumns == null) {
					lock (mLock) {
						if (mColumns == null) {
							initializeColumns();
						}
					}
				}
				Contract.Assert(mColumns != null);
				return mColumns;
			}
		}

		/// <summary>
		/// Determines whether a column represents a custom property.
		/// </summary>
		/// <param name="column">The column to test.</param>
		/// <returns><lang keyword="cs">true</lang> if <paramref name="column"/> represents a custom property; otherwise, <lang keyword="cs">false</lang>.</returns>
		/// <exception cref="ArgumentNullException">column is <see langword="null"/>.</exception>
		public static bool IsCustomPropertyColumn(ColumnBase column) {
			if (column == null) {
				throw new ArgumentNullException("column");
			}
			Contract.EndContractBlock();

			return IsCustomPropertyColumn(column.FieldName);
		}

		/// <summary>
		/// Determines whether a column represents a custom property.
		/// </summary>
		/// <param name="fieldName">The <see cref="ColumnBase.FieldName"/> of the column.</param>
		/// <returns><lang keyword="cs">true</lang> if the column represents a custom property; otherwise, <lang keyword="cs">false</lang>.</returns>
		/// <exception cref="ArgumentNullException">fieldName is <see langword="null"/>.</exception>
		public static bool IsCustomPropertyColumn(string fieldName) {
			if (fieldName == null) {
				throw new ArgumentNullException("fieldName");
			}
			Contract.EndContractBlock();

			// This is an ordinal, case-sensitive prefix test, so "_Custom42" matches and
			// "_custom42" does not. Exactly "_Custom" also matches here, but GetCustomPropertyId
			// throws FormatException for it because there are no digits to parse.
			return fieldName.StartsWith("_Custom", StringComparison.Ordinal);
		}

		/// <summary>
		/// Determines whether a specific column represents a specific custom property.
		/// </summary>
		/// <param name="column">The column to test.</param>
		/// <param name="customProperty">The custom property to test.</param>
		/// <returns><lang keyword="cs">true</lang> if column represents customProperty; otherwise, <lang keyword="cs">false</lang>.</returns>
		public static bool IsCustomPropertyColumn(Column column, CustomPropertyDefinition customProperty) {
			// This compares against the name that CustomPropertyDescriptor.GetPropertyName builds,
			// which is the same name EnsureColumn gives a custom column as its FieldName.
			return column.FieldName == CustomPropertyDescriptor.GetPropertyName(customProperty);
		}

		/// <summary>
		/// Gets the ID of the custom property represented by a specific column.
		/// </summary>
		/// <param name="column">The column to examine.</param>
		/// <returns>The ID of the custom property represented by column.</returns>
		/// <exception cref="ArgumentNullException">column is <see langword="null"/>.</exception>
		/// <exception cref="FormatException">column does not represent a custom property.</exception>
		public static long GetCustomPropertyId(ColumnBase column) {
			if (column == null) {
				throw new ArgumentNullException("column");
			}
			Contract.EndContractBlock();

			return GetCustomPropertyId(column.FieldName);
		}

		/// <summary>
		/// Gets the ID of the custom property represented by a specific column.
		/// </summary>
		/// <param name="fieldName">The <see cref="ColumnBase.FieldName"/> of the column to examine.</param>
		/// <returns>The ID of the custom property represented by column.</returns>
		/// <exception cref="ArgumentNullException">fieldName is <see langword="null"/>.</exception>
		/// <exception cref="FormatException">column does not represent a custom property.</exception>
		public static long GetCustomPropertyId(string fieldName) {
			if (fieldName == null) {
				throw new ArgumentNullException("fieldName");
			}
			Contract.EndContractBlock();

			if (IsCustomPropertyColumn(fieldName)) {
				// NumberStyles.None accepts only digits: "_Custom42" gives 42, while "_Custom-1"
				// or "_Custom 42" throw FormatException. A digit run larger than long.MaxValue
				// throws OverflowException.
				return long.Parse(fieldName.Substring("_Custom".Length), NumberStyles.None, CultureInfo.InvariantCulture);
			}
			// Names without the custom prefix also end in FormatException, so callers test
			// IsCustomPropertyColumn first or catch the exception.
			throw new FormatException();
		}

		/// <summary>
		/// Converts the value of a specific column of a requirement to its equivalent string representation.
		/// </summary>
		/// <param name="requirement">The requirement to extract the value from.</param>
		/// <param name="column">A column prototype, which defines the requirement property and value formatting.</param>
		/// <returns>The string representation of the value of the column for the specified requirement.</returns>
		public static string GetColumnDisplayText(IRequirementInfo requirement, ColumnPrototype column) {
			// The raw value comes from the prototype's GetValue event or, failing that, from
			// reflection.
			Object value = GetColumnValue(requirement, column);
			IValueConverter converter = column.DisplayConverter;
			if (converter != null) {
				// The display converter may return something other than a string, so its result
				// still goes through the simple converter below. That converter turns null into an
				// empty string.
				value = converter.Convert(value, typeof(String), column.DisplayConverterParameter, CultureInfo.CurrentCulture);
			}
			return (String)mSimpleConverter.Convert(value, typeof(String), null, CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Converts the value of a specific custom property of a requirement to its equivalent string representation.
		/// </summary>
		/// <param name="requirement">The requirement to extract the value from.</param>
		/// <param name="property">The custom property of which to display the value.</param>
		/// <returns>The string representation of the value of the custom property for the specified requirement.</returns>
		public static string GetColumnDisplayText(IRequirementInfo requirement, ICustomPropertyInfo property) {
			// Doubles use the same converter and number format that EnsureColumn puts on double
			// custom columns, so this text matches what the grid shows. Every other type, bool
			// included, falls back to ToString or IFormattable formatting.
			if (property.PropertyValueType == typeof(double)) {
				return (String)mDoubleToStringConverter.Convert(requirement.GetCustomProperty(property), typeof(String), Properties.Resources.CustomProperty_NumberFormat, CultureInfo.CurrentCulture);
			} else {
				return (string)mSimpleConverter.Convert(requirement.GetCustomProperty(property), typeof(string), null, CultureInfo.CurrentCulture);
			}
		}

		/// <summary>
		/// Gets the value of a specific requirement's property.
		/// </summary>
		/// <param name="requirement">The requirement to extract the value from.</param>
		/// <param name="column">A column prototype, which defines the requirement property.</param>
		/// <returns>The value of the specified property of <paramref name="requirement"/>.</returns>
		/// <exception cref="ArgumentNullException">
		///		<para><paramref name="requirement"/> is <see langword="null"/>.</para>
		///		<para>-or-</para>
		///		<para><paramref name="column"/> is <see langword="null"/>.</para>
		/// </exception>
		/// <exception cref="ArgumentException"><paramref name="requirement"/> does not have a property that satisfies the conditions specified by <paramref name="column"/>.</exception>
		/// <exception cref="TargetException">The property has to be get from an object that does not match the target type.</exception>
		/// <exception cref="MethodAccessException">The caller does not have permission to access the property.</exception>
		/// <exception cref="TargetInvocationException">An error occurred while retrieving the property value.</exception>
		public static object GetColumnValue(IRequirementInfo requirement, ColumnPrototype column) {
			if (requirement == null) {
				throw new ArgumentNullException("requirement");
			}
			if (column == null) {
				throw new ArgumentNullException("column");
			}
			Contract.EndContractBlock();

			// Guard value
			RequirementGetPropertyEventArgs valueArgs = new RequirementGetPropertyEventArgs(requirement);
			// Handlers attached to the prototype can supply the value and skip reflection. For
			// example, _Name_GetValue reads Name directly, and _Category_GetValue wraps the
			// category.
			column.RaiseGetValue(valueArgs);
			if (valueArgs.IsHandled) {
				Contract.Assert(!column.PropertyType.IsValueType || valueArgs.Value != null, "Handled event should not have null value if targetting value type.");
				if (valueArgs.Value != null) {
					Contract.Assert(column.PropertyType.IsAssignableFrom(valueArgs.Value.GetType()));
				}
				// A handled value is returned as is, even when it is null. The asserts above only
				// check that it fits column.PropertyType and do not change the result.
				return valueArgs.Value;
			}

			// The lookup uses the runtime type of the requirement, so a public instance property
			// of the concrete class is found even if IRequirementInfo does not declare it.
			PropertyInfo property = requirement.GetType().GetProperty(column.PropertyName, BindingFlags.Instance | BindingFlags.Public);
			Contract.Assert(property != null, "Requirement is missing a property defined by a column.");
			Contract.Assert(column.PropertyType.IsAssignableFrom(property.PropertyType));
			return property.GetValue(requirement, null);
		}

		/// <summary>
		/// Adds columns from a column settings collection to a grid.
		/// </summary>
		/// <param name="grid">The grid to receive the columns. Its resource dictionary is extended lazily on-demand.</param>
		/// <param name="project">The project for which to get custom property definitions. May be <see langword="null"/>.</param>
		/// <param name="savedColumns">The columns to add to grid.</param>
		public static void AddSavedColumnsToGrid(DataGridControl grid, Project project, ColumnSettingsCollection savedColumns) {
			// VisiblePosition comes from the index into savedColumns, so skipped settings leave
			// gaps. With three settings where the second is skipped, the columns get positions 0
			// and 2.
			int offset = 0;
			for (int index = 0; index < savedColumns.Count; index++) {
				ColumnSettings savedColumn = savedColumns[index];
				double defaultWidth = DefaultCustomPropertyColumnWidth;
				Column column = null;

				// A saved custom column is identified by the key "_Custom" plus a separate
				// CustomPropertyId, not by the "_Custom42"-style field name.
				if (savedColumn.ColumnKey == "_Custom") {
					// Skip custom properties that the project does not define.
					CustomPropertyDefinition customProperty;
					// With a null project, every custom setting is skipped. A setting is also
					// skipped when its ID is no longer among the project's definitions.
					if (project != null && project.CustomPropertyDefinitions.TryGetById(savedColumn.CustomPropertyId, out customProperty)) {
						column = ColumnHelper.EnsureColumn(grid, customProperty);
						defaultWidth = DefaultCustomPropertyColumnWidth;
					} else {
						continue;
					}
				} else {
					ColumnPrototype prototype;
					// The null test is needed because Dictionary.TryGetValue throws
					// ArgumentNullException for a null key.
					if (savedColumn.ColumnKey != null && ColumnHelper.ColumnTable.TryGetValue(savedColumn.ColumnKey, out prototype)) {
						column = ColumnHelper.EnsureColumn(grid, savedColumn.ColumnKey);
						defaultWidth = prototype.DefaultWidth;
					} else {
						// Column key not matched; ignore this setting.
						continue;
					}
				}

				if (column != null) {
					double width = savedColumn.Width;
					// A saved width of 0 means "use the default". For example, a custom column
					// saved with width 0 comes back at 100, and a predefined one comes back at its
					// prototype's DefaultWidth.
					if (width == 0) {
						width = defaultWidth;
					}
					column.Width = width;
					grid.Columns.Add(column);
					// EnsureColumn hands back the same Column object that is cached in the grid's
					// resources, so any Visible value it carried before is reset here.
					column.Visible = true; // Force visualization...
					column.VisiblePosition = index + offset;
				}
			}
		}

		/// <summary>
		/// Gets the cached column for a specific column prototype.
		/// </summary>
		/// <param name="grid">The grid control with its resource dictionary to extend.</param>
		/// <param name="propertyName">The name of the property for which to get the column.</param>
		/// <returns>A shared column definition that has a resource key of <paramref name="propertyName"/>, stored in the resources of <paramref name="grid"/>.</returns>
		public static Column EnsureColumn(DataGridControl grid, string propertyName) {
			// Wrapping the name in ColumnKey keeps these entries from matching plain string keys
			// in the grid's resources. ColumnKey.Equals only accepts another ColumnKey.
			ColumnKey columnKey = new ColumnKey(propertyName);

			Column column = (Column)grid.Resources[columnKey];
			if (column == null) {
				// The indexer throws KeyNotFoundException for names not in ColumnTable, custom
				// field names included. Custom columns must use the other overload.
				ColumnPrototype prototype = ColumnTable[propertyName];
				column = createColumn(grid, prototype);
				// From now on, every call for this name on this grid returns this one instance, so
				// width and visibility changes made through it are shared.
				grid.Resources.Add(columnKey, column);
			}

			return column;
		}

		/// <summary>
		/// Gets the cached column for a specific custom property.
		/// </summary>
		/// <param name="grid">The grid control with its resource dictionary to extend.</param>
		/// <param name="customProperty">The custom property for which to get the column.</param>
		/// <returns>A shared column definition that has a resource key of <paramref name="customProperty"/> combined with the property type, stored in the resources of <paramref name="grid"/>.</returns>
		public static Column EnsureColumn(DataGridControl grid, CustomPropertyDefinition customProperty) {
			// This is the same "_Custom"-prefixed name that GetCustomPropertyId parses back into
			// the ID.
			string propertyName = CustomPropertyDescriptor.GetPropertyName(customProperty);
			ColumnKey columnKey = new ColumnKey(propertyName);

			Column column = (Column)grid.Resources[columnKey];
			if (column == null) {
				// This prototype is built on demand and never added to ColumnTable. For that
				// reason, ResetWidth uses DefaultCustomPropertyColumnWidth for custom columns
				// instead of a table lookup.
				ColumnPrototype prototype = new ColumnPrototype() {
					DefaultWidth = DefaultCustomPropertyColumnWidth,
					PropertyName = propertyName,
					PropertyType = customProperty.PropertyValueType,
					Title = customProperty.Name
				};
				// Doubles get the shared number formatting. Bools get no converter because they
				// receive BooleanColumnTemplate below, and createColumn builds a
				// ConvertedCellTemplate only when no template is set. All other types are shown
				// through the simple string converter.
				if (customProperty.PropertyValueType == typeof(double)) {
					prototype.DisplayConverter = mDoubleToStringConverter;
					prototype.DisplayConverterParameter = Properties.Resources.CustomProperty_NumberFormat;
				} else if (customProperty.PropertyValueType == typeof(bool)) {
					prototype.DisplayConverter = null;
				} else {
					prototype.DisplayConverter = mSimpleConverter;
				}
				if (customProperty.PropertyValueType == typeof(string)) {
					// The resources are looked up on the shared instance created by
					// initializeColumns, whose XAML defines them.
					prototype.CellEditor = (CellEditor)mControl.FindResource("SpellCheckableTextEditor");
				} else if (customProperty.PropertyValueType == typeof(bool)) {
					prototype.CellContentTemplate = (DataTemplate)mControl.FindResource("BooleanColumnTemplate");
					prototype.AutoFilterControlStyle = (Style)mControl.FindResource("BooleanAutoFilterControl");
					prototype.FilterStyle = ColumnFilterStyle.DistinctValue;
					prototype.EditorDisplayConditions = CellEditorDisplayConditions.MouseOverCell;
				}

				column = createColumn(grid, prototype);

				// We need to allow the binding to overwrite the initial value.
				column.ClearValue(ColumnBase.TitleProperty);
				// Binding to the definition itself, instead of copying Name once, lets the header
				// follow later changes to Name that the definition reports.
				System.Windows.Data.Binding binding = new System.Windows.Data.Binding("Name");
				binding.Source = customProperty;
				BindingOperations.SetBinding(column, ColumnBase.TitleProperty, binding);

				grid.Resources.Add(columnKey, column);
			}

			return column;
		}

		/// <summary>
		/// Resets the width of a specific column.
		/// </summary>
		/// <param name="column">The column to modify.</param>
		public static void ResetWidth(Column column) {
			// A null column throws ArgumentNullException. A non-custom field name missing from
			// ColumnTable throws KeyNotFoundException.
			if (IsCustomPropertyColumn(column)) {
				column.Width = DefaultCustomPropertyColumnWidth;
			} else {
				column.Width = ColumnTable[column.FieldName].DefaultWidth;
			}
		}

		[SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "grid")]
		private static Column createColumn(DataGridControl grid, ColumnPrototype prototype) {
			Column column = new Column();
			if (prototype.CellContentTemplate != null) {
				column.CellContentTemplate = prototype.CellContentTemplate;
			}
			if (prototype.AutoFilterControlStyle != null) {
				column.AutoFilterControlStyle = prototype.AutoFilterControlStyle;
			}
			column.CellEditor = prototype.CellEditor;
			
			// The cell binds to the property named by the prototype. If
			// UseDisplayConverterForEditing is set, the converter sits in this binding, so the
			// editor also works on converted values. Otherwise the raw value is bound, and
			// conversion happens only for display.
			DataGridBindingInfo bindingInfo = new DataGridBindingInfo();
			bindingInfo.Path = new PropertyPath(prototype.PropertyName);
			bindingInfo.ReadOnly = prototype.IsReadOnly;
			if (prototype.UseDisplayConverterForEditing) {
				bindingInfo.Converter = prototype.DisplayConverter;
				bindingInfo.ConverterParameter = prototype.DisplayConverterParameter;
			}
			column.DisplayMemberBindingInfo = bindingInfo;
				
			column.FieldName = prototype.PropertyName;
			// Group headers show the group value through the same display converter as the cells.
			column.GroupValueTemplate = createGroupValueTemplate(prototype);
			column.CellEditorDisplayConditions = prototype.EditorDisplayConditions;
			// A prototype that converts only for display and has no template of its own gets
			// ConvertedCellTemplate. Its cells then show formatted text while the editor edits the
			// raw value.
			if (!prototype.UseDisplayConverterForEditing && prototype.CellContentTemplate == null) {
				column.CellContentTemplate = new ConvertedCellTemplate(prototype);
			}
			column.ReadOnly = prototype.IsReadOnly;
			column.Title = prototype.Title;
			// This width is only the prototype default. AddSavedColumnsToGrid overwrites it with
			// the saved width.
			column.Width = prototype.DefaultWidth;

			return column;
		}

		private static DataTemplate createGroupValueTemplate(ColumnPrototype prototype) {
			DataTemplate template = new DataTemplate();
			if (prototype.PropertyType != typeof(Object)) {
				template.DataType = prototype.PropertyType;
			}

			FrameworkElementFactory factory = new FrameworkElementFactory(typeof(TextBlock));

			// A binding without a path takes the template's data context, which is the group value
			// itself, and passes it through the prototype's converter.
			Binding binding = new Binding();
			binding.Converter = prototype.DisplayConverter;
			binding.ConverterParameter = prototype.DisplayConverterParameter;
			factory.SetBinding(TextBlock.TextProperty, binding);

			template.VisualTree = factory;
			// Sealing makes the template read-only before it is handed to the column.
			template.Seal();
			return template;
		}
		
		private static void initializeColumns() {
			// The instance is kept in mColumns' companion field mControl so that later
			// FindResource calls in EnsureColumn search the same resource set.
			mControl = new ColumnHelper();
			mColumns = new Dictionary<string, ColumnPrototype>();
			// Only entries whose value is a ColumnPrototype and whose key is a string are taken.
			// The key becomes the prototype's PropertyName, so a later entry with the same key
			// replaces an earlier one.
			foreach (DictionaryEntry entry in mControl.Resources) {
				ColumnPrototype prototype = entry.Value as ColumnPrototype;
				if (prototype != null) {
					string propertyName = entry.Key as string;
					if (propertyName != null) {
						prototype.PropertyName = propertyName;
						mColumns[propertyName] = prototype;
					}
				}
			}
		}
		#region Nested Types

		/// <summary>
		/// Represents a converter to make a column wrapper for requirement properties.
		/// </summary>
		private class WrapperConverter : IMultiValueConverter {
			#region Private Members

			/// <summary>
			/// Provides the property name to read, the optional display converter, and through
			/// WatchedProperties, the number of binding slots that ConvertBack must fill.
			/// </summary>
			private ColumnPrototype mPrototype;

			#endregion
			#region Construction

			/// <summary>
			/// Initializes a new instance of the <see cref="WrapperConverter"/> class with a specific column prototype.
			/// </summary>
			/// <param name="prototype">The column prototype that defines the value to extract and how to display it.</param>
			public WrapperConverter(ColumnPrototype prototype) {
				mPrototype = prototype;
			}

			#endregion
			#region IMultiValueConverter Members

			/// <summary>
			/// Converts values of <see cref="BindingFacade{T}"/> into a full <see cref="UI.Requirement"/> object and extracts the required value.
			/// </summary>
			/// <param name="values">An array of values that is the result of the source bindings. The first value is the data source; subsequent values are the watchen properties.</param>
			/// <param name="targetType">The expected type of the conversion.</param>
			/// <param name="parameter">The <see cref="DataTemplate"/> displayed as the value.</param>
			/// <param name="culture">The <see cref="CultureInfo"/> of the conversion.</param>
			/// <returns>An <see cref="Object"/> that represents the expected value.</returns>
			public Object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture) {
				// values[0] must be the row's GridRequirementFacade, and the other values only
				// cause re-evaluation. The property is read by name through the facade's property
				// descriptors. Without a facade, Binding.DoNothing leaves the target unchanged.
				if (values != null && values.Length > 0) {
					GridRequirementFacade requirement = values[0] as GridRequirementFacade;
					if (requirement != null) {
						Object value = requirement.GetProperties()[mPrototype.PropertyName].GetValue(requirement);
						if (mPrototype.UseDisplayConverterForEditing && mPrototype.DisplayConverter != null) {
							value = mPrototype.DisplayConverter.Convert(value, targetType, mPrototype.DisplayConverterParameter, culture);
						}
						return value;
					}
				}
				return Binding.DoNothing;
			}

			/// <summary>
			/// Converts an actual property value back to a set of watched properties.
			/// </summary>
			/// <param name="value">The value to apply.</param>
			/// <param name="targetTypes">The target types.</param>
			/// <param name="parameter">The converter parameter.</param>
			/// <param name="culture">The <see cref="CultureInfo"/> to display the value for.</param>
			/// <returns>An array of values to apply to the source bindings.</returns>
			public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture) {
				if (targetTypes == null) {
					throw new ArgumentNullException("targetTypes");
				}
				Contract.EndContractBlock();

				// There is one slot for the facade, one for the edited property and one per
				// watched property. For example, three watched properties give five slots, and
				// only index 1 receives the value.
				Object[] values = new Object[mPrototype.WatchedProperties.Count + 2];
				
				// Ignore the requirement facade property.
				values[0] = Binding.DoNothing;

				// Use the value.
				if (mPrototype.UseDisplayConverterForEditing && mPrototype.DisplayConverter != null) {
					// targetTypes[1] is the type of the edited property's binding, so the
					// converter turns edited text back into that type.
					value = mPrototype.DisplayConverter.ConvertBack(value, targetTypes[1], mPrototype.DisplayConverterParameter, culture);
				}
				values[1] = value;

				// Don't update any other properties, including those that will be updated by changing the typed property.
				// Reason: This removes complexity, because a user will expect a column to edit a single property anyway.
				for (int index = 2; index < values.Length; index++) {
					values[index] = Binding.DoNothing;
				}

				return values;
			}

			#endregion
		}

		/// <summary>
		/// Represents a template to display a value that is converted by a column prototype.
		/// </summary>
		private class ConvertedCellTemplate : DataTemplate {
			/// <summary>
			/// Initializes a new instance of the <see cref="ConvertedCellTemplate"/> class with a specific column prototype.
			/// </summary>
			/// <param name="column">The column prototype that defines the value to extract and how to display it.</param>
			public ConvertedCellTemplate(ColumnPrototype column) {
				// The binding has no path, so the TextBlock shows the cell's content passed
				// through the prototype's converter and parameter.
				FrameworkElementFactory dummy = new FrameworkElementFactory(typeof(TextBlock));
				Binding binding = new Binding();
				binding.Converter = column.DisplayConverter;
				binding.ConverterParameter = column.DisplayConverterParameter;
				dummy.SetBinding(TextBlock.TextProperty, binding);
				VisualTree = dummy;
			}
		}

		/// <summary>
		/// Represents a converter to convert something to a <see cref="String"/>.
		/// </summary>
		private class SimpleValueToStringConverter : IValueConverter {
			/// <summary>
			/// Converts a value to a string representation.
			/// </summary>
			/// <param name="value">The value to convert.</param>
			/// <param name="targetType">The expected type of the conversion. Should be a string.</param>
			/// <param name="parameter">A parameter is ignored.</param>
			/// <param name="culture">The culture of the conversion is ignored.</param>
			/// <returns>A string representation of the converted value.</returns>
			/// <seealso cref="Object.ToString"/>
			public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
				// Strings pass through unchanged. IFormattable values such as numbers and dates
				// use their general format in the current culture, ignoring the culture argument,
				// so 1234.5 becomes "1234,5" in a culture with a decimal comma. Other values use
				// ToString, and null becomes an empty string.
				string asString = value as string;
				if (asString != null) {
					return asString;
				}
				if (value != null) {
					IFormattable asFormattable = value as IFormattable;
					if (asFormattable != null) {
						return asFormattable.ToString(null, CultureInfo.CurrentCulture);
					}
					return value.ToString();
				}
				return String.Empty;
			}

			/// <summary>
			/// Not supported.
			/// </summary>
			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
				// The converter is display-only: any binding that tries to write back through it
				// gets NotSupportedException.
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// A resource key for cached grid columns. It compares by property name only, so two keys
		/// built from the same name find the same cached Column.
		/// </summary>
		private struct ColumnKey : IEquatable<ColumnKey> {
			#region Private Members

			private String mPropertyName;

			#endregion
			#region Construction

			/// <summary>
			/// Initializes a new instance of the <see cref="ColumnKey"/> structure with a specific property name.
			/// </summary>
			/// <param name="propertyName">The name of the property for which to represent a column.</param>
			public ColumnKey(String propertyName) {
				mPropertyName = propertyName;
			}

			#endregion
			#region Properties

			public String PropertyName {
				get { return mPropertyName; }
			}

			#endregion
			#region Public Methods

			public override int GetHashCode() {
				return mPropertyName.GetHashCode();
			}

			public override bool Equals(object obj) {
				return obj is ColumnKey && Equals((ColumnKey)obj);
			}

			public bool Equals(ColumnKey other) {
				// String equality is ordinal and case-sensitive, which matches the hash taken from
				// the same string.
				return mPropertyName == other.mPropertyName;
			}

			public static bool operator ==(ColumnKey x, ColumnKey y) {
				return x.Equals(y);
			}
			public static bool operator !=(ColumnKey x, ColumnKey y) {
				return !x.Equals(y);
			}

			#endregion
		}
		#endregion
		#region Event Handlers

		/// <summary>
		/// Gets the value of the Name property.
		/// </summary>
		/// <seealso cref="GenericRequirement.Name"/>
		private void _Name_GetValue(object sender, RequirementGetPropertyEventArgs e) {
			// Reading Name directly bypasses the reflection path in GetColumnValue.
			e.Value = e.Requirement.Name;
			e.IsHandled = true;
		}

		/// <summary>
		/// Sets the value of the Name property.
		/// </summary>
		/// <seealso cref="GenericRequirement.Name"/>
		private void _Name_SetValue(object sender, RequirementSetPropertyEventArgs e) {
			// Because of the "as" cast, a value that is not a string sets Name to null.
			e.RequirementFacade.Name = e.Value as string;
			e.IsHandled = true;
		}

		/// <summary>
		/// Gets represents the Category property as its custom type.
		/// </summary>
		/// <seealso cref="UI.Requirement.Category"/>
		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		private void _Category_GetValue(object sender, RequirementGetPropertyEventArgs e) {
			// A new wrapper is built on every read, so comparisons must use the wrapped Category,
			// as _Category_SetValue does, and not the wrapper itself.
			e.Value = new GridRequirementCategory(e.Requirement.Category);
			e.IsHandled = true;
		}

		/// <summary>
		/// Sets the value of the Category property.
		/// </summary>
		/// <seealso cref="UI.Requirement.Category"/>
		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		private void _Category_SetValue(object sender, RequirementSetPropertyEventArgs e) {
			// Nothing is executed unless the value is a GridRequirementCategory that differs from
			// the facade's current category. The mLast fields skip a repeated identical set. For
			// example, if a change to X was just executed for this id and project but the facade
			// still reports the old category, the next set to X is skipped and the id is cleared,
			// so a third set to X executes again.
			GridRequirementCategory category = e.Value as GridRequirementCategory;
			if (category != null && e.RequirementFacade.Category != category.Category) {
				if (e.RequirementFacade.Id != mLastCategoryRequirementId || e.RequirementFacade.Project != mLastCategoryRequirementProject || category.Category != mLastCategoryRequirementCategory) {
					Category existingCategory;
					ISystemAction action;
					// The category is resolved by ID against the requirement's own project. A null
					// category, or one whose ID the project does not hold, produces an action that
					// sets the category to null.
					if (category.Category != null && e.RequirementFacade.Project.Categories.TryGetById(((IIdentifiedObject)category.Category).Id, out existingCategory)) {
						action = RequirementPropertyActions.Category(e.RequirementFacade.Project.Requirements.GetById(e.RequirementFacade.Id), existingCategory);
					} else {
						action = RequirementPropertyActions.Category(e.RequirementFacade.Project.Requirements.GetById(e.RequirementFacade.Id), null);
					}
					// The change runs as an action through the project's controller instead of
					// being written to the facade.
					ActionController.GetProjectController(e.RequirementFacade.Project).Execute(action);
					// Protect against inefficient implementations.
					mLastCategoryRequirementId = e.RequirementFacade.Id;
					mLastCategoryRequirementProject = e.RequirementFacade.Project;
					mLastCategoryRequirementCategory = category.Category;
				} else {
					mLastCategoryRequirementId = 0;
				}
			} else {
				mLastCategoryRequirementId = 0;
			}
			e.IsHandled = true;
		}

		/// <summary>
		/// Serializes the value of the <see cref="Category"/> property.
		/// </summary>
		private void _Category_SerializeValue(object sender, ColumnSerializationEventArgs e) {
			// The category is stored as its ID in XML number form. A missing wrapper or a null
			// category gives an empty string, which _Category_DeserializeValue turns back into
			// null.
			GridRequirementCategory category = e.DeserializedValue as GridRequirementCategory;
			if (category != null && category.Category != null) {
				e.SerializedValue = XmlConvert.ToString(((IIdentifiedObject)category.Category).Id);
			} else {
				e.SerializedValue = String.Empty;
			}
			e.IsHandled = true;
		}

		/// <summary>
		/// Deserializes the value of the <see cref="Category"/> property.
		/// </summary>
		private void _Category_DeserializeValue(object sender, ColumnSerializationEventArgs e) {
			if (!String.IsNullOrEmpty(e.SerializedValue)) {
				// XmlConvert.ToInt64 throws FormatException for text that is not an integer. An ID
				// the project no longer holds yields null rather than an error.
				long categoryId = XmlConvert.ToInt64(e.SerializedValue);
				Category category;
				if (e.Project.Categories.TryGetById(categoryId, out category)) {
					e.DeserializedValue = new GridRequirementCategory(category);
				} else {
					e.DeserializedValue = null;
				}
			} else {
				e.DeserializedValue = null;
			}
			e.IsHandled = true;
		}

		#endregion

		#region Private Members

		/// <summary>
		/// Guards the one-time build of ColumnTable.
		/// </summary>
		private static Object mLock = new Object();
		private static SimpleValueToStringConverter mSimpleConverter = new SimpleValueToStringConverter();
		/// <summary>
		/// These converter instances are shared by the display text methods and the custom columns,
		/// so exported text and grid cells format values the same way.
		/// </summary>
		private static Converters.DoubleToStringConverter mDoubleToStringConverter = new Converters.DoubleToStringConverter();

		#endregion

		/// <summary>
		/// Used as the default width of custom columns, their reset width, and the width that
		/// replaces a saved width of 0.
		/// </summary>
		public const double DefaultCustomPropertyColumnWidth = 100;
		private static ColumnHelper mControl;
		private static Dictionary<string, ColumnPrototype> mColumns;
		/// <summary>
		/// These fields record the last category change executed by _Category_SetValue. Setting the
		/// id to 0 forgets that change.
		/// </summary>
		private Project mLastCategoryRequirementProject;
		private long mLastCategoryRequirementId;
		private ICategoryInfo mLastCategoryRequirementCategory;

		private void categoryEditor_EditLink_Click(object sender, EventArgs e) {
			// Climbs two logical parents from the clicked element before searching for the Cell.
			// When the editor is in a popup, no Cell is an ancestor, so the search continues from
			// the PopupButton that templates the popup presenter.
			DependencyObject current = LogicalTreeHelper.GetParent(sender as DependencyObject);
			if (current != null) {
				current = LogicalTreeHelper.GetParent(current);
				if (current != null) {
					Cell cell = TreeUtility.FindAncestor<Cell>(current);
					if (cell == null) {
						PopupContentPresenter popupPresenter = TreeUtility.FindAncestor<PopupContentPresenter>(current);
						if (popupPresenter != null) {
							PopupButton popupButton = popupPresenter.TemplatedParent as PopupButton;
							if (popupButton != null) {
								cell = TreeUtility.FindAncestor<Cell>(popupButton);
							}
						}
					}
					if (cell != null) {
						GridRequirementFacade requirement = cell.ParentRow.DataContext as GridRequirementFacade;
						ContentPane requirementPane = TreeUtility.FindAncestor<ContentPane>(cell);
						// The pane's context must belong to the same project as the row's
						// requirement, so the dialog offers that project's categories.
						if (requirement != null && requirementPane != null && requirementPane.Context != null && requirementPane.Context.Project == requirement.Project) {
							SelectCategoryDialog categoryDialog = new SelectCategoryDialog(requirementPane.Context);
							categoryDialog.Category = requirement.Category;
							requirementPane.Context.ShowDialog(categoryDialog, "Change category", null,
								delegate(bool confirmed) {
									// The callback returns true only when a different category was
									// confirmed and assigned. Cancelling, or confirming the same
									// category, returns false and leaves the requirement
									// untouched.
									if (confirmed && categoryDialog.Category != requirement.Category) {
										requirement.Category = categoryDialog.Category;
										return true;
									}
									return false;
								});
						}
					}
				}
			}
		}
	}
}
