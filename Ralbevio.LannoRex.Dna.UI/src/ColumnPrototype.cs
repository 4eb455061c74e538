/*
 * Describes the columns of the requirement grid and turns their cell values into text and back. A
 * ColumnPrototype holds one column's display settings and raises events so outside handlers can
 * fetch and store cell values. Handlers can also override serialization: the built-in conversion
 * runs only when no handler marks the ColumnSerializationEventArgs as handled. ColumnSettings and
 * ColumnSettingsCollection hold a saved column layout, filled with a fixed default list when none
 * is supplied. The remaining classes are small data holders for combo-box separators and command
 * notifications.
 */
namespace Ralbevio.LannoRex.Dna.UI {
	using System;
	using System.Collections.ObjectModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using System.Windows;
	using System.Windows.Data;
	using System.Windows.Markup;	// For DictionaryKeyProperty
	using System.Xml;
	using Xceed.Wpf.DataGrid;	// For CellEditor, CellEditorDisplayConditions
	
	//==================================================================================
	[DictionaryKeyProperty("PropertyName")]
	internal class ColumnPrototype {
		/// <summary>
		/// DictionaryKeyProperty makes PropertyName act as the XAML dictionary key, so a prototype
		/// declared in a resource dictionary needs no separate x:Key.
		/// </summary>
		private string mPropertyName;
		private Type mPropertyType;
		private string mTitle;
		private double mDefaultWidth;
		private bool mIsReadOnly;
		private IValueConverter mDisplayConverter;
		private object mDisplayConverterParameter;
		private bool mUseDisplayConverterForEditing;
		private ColumnFilterStyle mFilterStyle;
		private CellEditorDisplayConditions mEditorDisplayConditions;
		private CellEditor mCellEditor;
		private DataTemplate mCellContentTemplate;
		private Style mAutoFilterControlStyle;
		private Collection<string> mWatchedProperties;
		
		public ColumnPrototype() {
			// Created here and exposed without a setter, so WatchedProperties is never null and
			// callers add names to this one list rather than replacing it.
			mWatchedProperties = new Collection<string>();
		}
		
		public string PropertyName {
			get { return mPropertyName; }
			set { mPropertyName = value; }
		}
		
		public Type PropertyType {
			get { return mPropertyType; }
			set { mPropertyType = value; }
		}
		
		public string Title {
			get { return mTitle; }
			set { mTitle = value; }
		}
		
		public double DefaultWidth {
			get { return mDefaultWidth; }
			set { mDefaultWidth = value; }
		}
		
		public bool IsReadOnly {
			get { return mIsReadOnly; }
			set { mIsReadOnly = value; }
		}

		public IValueConverter DisplayConverter {
			get { return mDisplayConverter; }
			set { mDisplayConverter = value; }
		}

		public object DisplayConverterParameter {
			get { return mDisplayConverterParameter; }
			set { mDisplayConverterParameter = value; }
		}

		public bool UseDisplayConverterForEditing {
			get { return mUseDisplayConverterForEditing; }
			set { mUseDisplayConverterForEditing = value; }
		}

		public ColumnFilterStyle FilterStyle {
			get { return mFilterStyle; }
			set { mFilterStyle = value; }
		}

		public CellEditorDisplayConditions EditorDisplayConditions {
			get { return mEditorDisplayConditions; }
			set { mEditorDisplayConditions = value; }
		}

		public CellEditor CellEditor {
			get { return mCellEditor; }
			set { mCellEditor = value; }
		}

		public DataTemplate CellContentTemplate {
			get { return mCellContentTemplate; }
			set { mCellContentTemplate = value; }
		}

		public Style AutoFilterControlStyle {
			get { return mAutoFilterControlStyle; }
			set { mAutoFilterControlStyle = value; }
		}

		public Collection<string> WatchedProperties {
			get { return mWatchedProperties; }
		}
		
		/// <summary>
		/// SerializeValue handlers see the value as args.DeserializedValue; if one sets IsHandled,
		/// its SerializedValue is returned as is, even when left null. Otherwise the branch is
		/// chosen by PropertyType, which must then be set.
		/// </summary>
		internal string GetSerializedValue(object value) {
			var args = new ColumnSerializationEventArgs(value);
			OnSerializeValue(args);
			if (!args.IsHandled) {
				if (this.PropertyType == typeof(String)) {
					return Convert.ToString(value, CultureInfo.InvariantCulture);
				};
				
				if (this.PropertyType == typeof(int)) {
					// Convert.ToInt32 accepts other numeric types and numeric strings, and turns
					// null into 0; XmlConvert then writes culture-neutral text, so 1234 becomes
					// "1234" with no group separator.
					return XmlConvert.ToString(Convert.ToInt32(value, CultureInfo.InvariantCulture));
				};
				
				if (this.PropertyType == typeof(long)) {
					return XmlConvert.ToString(Convert.ToInt64(value, CultureInfo.InvariantCulture));
				};

				// Unlike the other branches this also requires the value to really be a
				// DateTimeOffset; null or any other type falls through to the FormatException
				// below.
				if (this.PropertyType == typeof(DateTimeOffset) && value is DateTimeOffset) {
					return XmlConvert.ToString((DateTimeOffset)value);
				};

				if (this.PropertyType == typeof(bool)) {
					// XmlConvert writes lowercase "true" or "false", which XmlConvert.ToBoolean
					// reads back in GetDeserializedValue.
					return XmlConvert.ToString(Convert.ToBoolean(value, CultureInfo.InvariantCulture));
				};

				// The value must be non-null and of exactly the column's enum type; ToString then
				// writes the member name, which Enum.Parse reads back.
				if ((this.PropertyType.IsEnum) && (value != null) && (value.GetType() == this.PropertyType)) {
					return value.ToString();
				};

				// Reached for any type without a branch above, and for a DateTimeOffset or enum
				// column whose value has the wrong type.
				throw new FormatException();
			} else return args.SerializedValue;
		}
		
		/// <summary>
		/// The project is mandatory because the event-args constructor throws ArgumentNullException
		/// on null; handlers get it through args.Project. Whatever a handler puts in
		/// DeserializedValue is returned unchecked once IsHandled is set.
		/// </summary>
		internal object GetDeserializedValue(Project project, string value) {
			var args = new ColumnSerializationEventArgs(project, value);
			OnDeserializeValue(args);
			if (!args.IsHandled) {
				if (this.PropertyType == typeof(String)) {
					return Convert.ToString(value, CultureInfo.InvariantCulture);
				};
			
				if (this.PropertyType == typeof(int)) {
					// XmlConvert throws FormatException on malformed text and OverflowException on
					// out-of-range text such as "2147483648".
					return XmlConvert.ToInt32(value);
				};
			
				if (this.PropertyType == typeof(long)) {
					return XmlConvert.ToInt64(value);
				};

				if (this.PropertyType == typeof(DateTimeOffset)) {
					return XmlConvert.ToDateTimeOffset(value);
				};

				if (this.PropertyType == typeof(bool)) {
					// XmlConvert.ToBoolean also accepts "1" and "0" besides "true" and "false".
					return XmlConvert.ToBoolean(value);
				};

				if (this.PropertyType.IsEnum) {
					// Enum.Parse is case-sensitive here and accepts both member names and numeric
					// strings.
					return Enum.Parse(this.PropertyType, value);
				};

				throw new FormatException();
			} else return args.DeserializedValue;
		}
		
		/// <summary>
		/// These internal entry points only forward to the GetValue and SetValue events; any result
		/// travels back in the args object, so with no handler attached the args stay as the caller
		/// built them.
		/// </summary>
		internal void RaiseGetValue(RequirementGetPropertyEventArgs e) {
			OnGetValue(e);
		}
		
		internal void RaiseSetValue(RequirementSetPropertyEventArgs e) {
			OnSetValue(e);
		}
		
		//----------------------------------------------------------------------------------
		private void OnGetValue(RequirementGetPropertyEventArgs e) {
			// Copying the delegate to a local first means a handler removed on another thread
			// between the null check and the call cannot cause a null invocation.
			var eh = GetValue;
			if (eh != null) eh(this, e); 
		}		
		public event EventHandler<RequirementGetPropertyEventArgs> GetValue;
		
		//----------------------------------------------------------------------------------
		private void OnSetValue(RequirementSetPropertyEventArgs e) {
			var eh = SetValue;
			if (eh != null) eh(this, e); 
		}
		public event EventHandler<RequirementSetPropertyEventArgs> SetValue;

		//----------------------------------------------------------------------------------
		private void OnSerializeValue(ColumnSerializationEventArgs e) {
			var eh = SerializeValue;
			if (eh != null) eh(this, e);
		}
		public event EventHandler<ColumnSerializationEventArgs> SerializeValue;
		
		//----------------------------------------------------------------------------------
		private void OnDeserializeValue(ColumnSerializationEventArgs e) {
			var eh = DeserializeValue;
			if (eh != null) eh(this, e);
		}
		public event EventHandler<ColumnSerializationEventArgs> DeserializeValue;
		
	}
	
	//==================================================================================
	internal class ColumnSerializationEventArgs : EventArgs {
		private Project mProject;
		private object mDeserializedValue;
		private string mSerializedValue;
		private bool mIsHandled;
		
		/// <summary>
		/// Serialization-direction constructor: Project stays null, so SerializeValue handlers must
		/// not rely on it.
		/// </summary>
		public ColumnSerializationEventArgs(object deserializedValue) {
			mDeserializedValue = deserializedValue;
		}
		
		/// <summary>
		/// Deserialization-direction constructor: the project is required so DeserializeValue
		/// handlers can resolve text against it.
		/// </summary>
		public ColumnSerializationEventArgs(Project project, string serializedValue) {
			if (project == null) throw new ArgumentNullException("project");
			mProject = project;
			mSerializedValue = serializedValue;
		}
		
		public Project Project {
			get { return mProject; }
		}
		
		public object DeserializedValue {
			get { return mDeserializedValue; }
			set { mDeserializedValue = value; }
		}
		
		public string SerializedValue {
			get { return mSerializedValue; }
			set { mSerializedValue = value; }
		}
		
		/// <summary>
		/// False by default; a handler sets it after filling the result so the built-in conversion
		/// is skipped.
		/// </summary>
		public bool IsHandled {
			get { return mIsHandled; }
			set { mIsHandled = value; }
		}
	}

	//==================================================================================
	[Serializable]
	public class ColumnSettings {
		internal const string CustomColumnKey = "_Custom";
		/// <summary>
		/// XmlSerializer writes these fields as XML attributes; Width and CustomPropertyId stay 0
		/// when an attribute is absent.
		/// </summary>
		private string mColumnKey;
		private long mCustomPropertyId;
		private double mWidth;
		
		/// <summary>
		/// XmlSerializer needs a public parameterless constructor to rebuild saved layouts.
		/// </summary>
		public ColumnSettings() {}
		
		[System.Xml.Serialization.XmlAttribute]
		public string ColumnKey {
			get { return mColumnKey; }
			set { mColumnKey = value; }
		}
		
		[System.Xml.Serialization.XmlAttribute]
		public double Width {
			get { return mWidth; }
			set { mWidth = value; }
		}
		
		[System.Xml.Serialization.XmlAttribute]
		public long CustomPropertyId {
			get { return mCustomPropertyId; }
			set { mCustomPropertyId = value; }
		}
	}

	//==================================================================================
	[Serializable]
	public class ColumnSettingsCollection : Collection<ColumnSettings> {
		/// <summary>
		/// Replaces the contents with a copy of defaultColumns. When that list is null or empty, a
		/// fixed list is used instead: with includeIdFirst true it has nine entries starting with
		/// "Id", and with false it has eight starting with "Name".
		/// </summary>
		internal void SetDefaultColumns(ColumnSettingsCollection defaultColumns, bool includeIdFirst) {
			this.Clear();
			
			if (defaultColumns != null && defaultColumns.Items.Count > 0) {
				foreach (ColumnSettings settings in defaultColumns) {
					// The same ColumnSettings instances are added, not copies, so later edits to
					// an entry show in both collections.
					this.Add(settings);
				} //foreach
			} else {
				// The fixed entries carry only a key; Width and CustomPropertyId keep their
				// default 0.
				if (includeIdFirst) this.Add(new ColumnSettings() { ColumnKey = "Id" });
				this.Add(new ColumnSettings() { ColumnKey = "Name" });
				this.Add(new ColumnSettings() { ColumnKey = "RequirementType" });
				this.Add(new ColumnSettings() { ColumnKey = "Status" });
				this.Add(new ColumnSettings() { ColumnKey = "Priority" });
				this.Add(new ColumnSettings() { ColumnKey = "Effort" });
				this.Add(new ColumnSettings() { ColumnKey = "Risk" });
				this.Add(new ColumnSettings() { ColumnKey = "Rank" });
				this.Add(new ColumnSettings() { ColumnKey = "_ActiveVersionDisplay" });
			} //if
		}
	} //class
	
	//==================================================================================
	public class ComboBoxSeparatorItem {
		/// <summary>
		/// Holds only the caption shown for a separator entry in a combo box.
		/// </summary>
		private string mText;
		
		public ComboBoxSeparatorItem() {
		}
		
		public string Text {
			get { return mText; }
			set { mText = value; }
		}
	}

	//==================================================================================
	internal class CommandEventArgs : EventArgs {
		/// <summary>
		/// Pairs a command with its parameter; both are fixed at construction and exposed
		/// read-only.
		/// </summary>
		private System.Windows.Input.ICommand mCommand;
		private object mParameter;

		public CommandEventArgs(System.Windows.Input.ICommand command, object parameter) {
			mCommand = command;
			mParameter = parameter;
		}
		
		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		public System.Windows.Input.ICommand Command {
			get { return mCommand; }
		}

		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		public Object Parameter {
			get { return mParameter; }
		}
	}
}
