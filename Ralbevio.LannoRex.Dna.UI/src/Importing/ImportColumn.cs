/*
 * Describes how one source column becomes requirement data: its column type, custom property link,
 * fallback value, value mappings and row filter. The ColumnType object does the parsing and the
 * requirement updates, and this class passes it the raw text together with the mappings and
 * fallback. The class also keeps the fallback valid for the type as the type changes. Settings
 * round-trip through hand-written XML, which Clone also uses for deep copies. A nested weak event
 * manager relays a mapping's MappedValueChanging event to listeners that the mapping doesn't keep
 * alive.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Ralbevio.LannoRex.Dna.Actions;
using Ralbevio.LannoRex.Dna.UI.Properties;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI.Importing
{
	/// <summary>
	/// Represents the item in the <see cref="ImportSource"/> that maps to the <see cref="ImportColumn"/>.
	/// </summary>
	public sealed partial class ImportColumn : NotifyPropertyChanged, IXmlSerializable
	{
		/// <summary>
		/// Initializes a new <see cref="ImportColumn"/> instance.
		/// </summary>
		public ImportColumn()
		{
			// A new column owns an empty mapping collection, starts as None and carries an empty
			// filter.
			mValueMappings = new ValueMappingCollection(this);
			mColumnType = ImportColumnTypes.None;
			mFilter = new ImportColumnFilter();
		}

		#region Schema

		/// <summary>
		/// Kept non-null by the constructor and the setter, since almost every member dereferences
		/// it.
		/// </summary>
		private ImportColumnType mColumnType;
		/// <summary>
		/// Gets or sets the <see cref="ImportColumnType"/> specifying the type of data in the current column.
		/// </summary>
		/// <exception cref="ArgumentNullException">
		/// <para>The specified value was null.</para>
		/// </exception>
		public ImportColumnType ColumnType
		{
			get { return mColumnType; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				// On a type change, the fallback is kept only if the new type accepts it and is
				// otherwise reset to the type's default. The mappings are always cleared, and a
				// custom property column with no name gets a placeholder. ColumnType is raised
				// before FallbackValue, so listeners see the new type first.
				if (mColumnType != value)
				{
					Boolean defaultChanged = false;
					mColumnType = value;
					if (!mColumnType.IsValidFallbackOrMapping(mFallbackValue))
					{
						mFallbackValue = mColumnType.DefaultValue;
						defaultChanged = true;
					}
					mValueMappings.Clear();
					OnPropertyChanged("ColumnType");
					if (defaultChanged)
					{
						OnPropertyChanged("FallbackValue");
					}
					if (mColumnType.CustomPropertyType.HasValue && String.IsNullOrEmpty(CustomPropertyName))
					{
						CustomPropertyName = Resources.Import_NewCustomPropertyName;
					}
				}
			}
		}

		/// <summary>
		/// 0 means no linked custom property; MappingPage resets it to 0 whenever the link can't be
		/// confirmed in the current project.
		/// </summary>
		private Int64 mCustomPropertyId;
		/// <summary>
		/// Gets or sets the id of the custom property associated with the importing column.
		/// </summary>
		public Int64 CustomPropertyId
		{
			get { return mCustomPropertyId; }
			set
			{
				if (mCustomPropertyId != value)
				{
					mCustomPropertyId = value;
					OnPropertyChanged("CustomPropertyId");
				}
			}
		}

		private String mCustomPropertyName;
		/// <summary>
		/// Gets or sets the custom property name associated with the importing column. Only applies if <see cref="ColumnType"/> is <see cref="ImportColumnTypes.CustomProperty"/>.
		/// </summary>
		public String CustomPropertyName
		{
			get { return mCustomPropertyName; }
			set
			{
				if (mCustomPropertyName != value)
				{
					mCustomPropertyName = value;
					OnPropertyChanged("CustomPropertyName");
				}
			}
		}

		private String mSourceColumnName;
		/// <summary>
		/// Gets or sets the name of the column in the import source from which this column derives its data, without any changes
		/// (for example, from user-specified data mappings or tailoring performed by another column).
		/// </summary>
		/// <remarks>
		/// <para>This property is ignored by DNA during importing. It is used by the interface to let users know what
		/// column, if any, a data column is currently being mapped to, even though the values may be modified later during
		/// import.</para>
		/// </remarks>
		public String SourceColumnName
		{
			get { return mSourceColumnName; }
			set 
			{
				if (mSourceColumnName != value)
				{
					mSourceColumnName = value;
					OnPropertyChanged("SourceColumnName");
				}
			}
		}

		/// <summary>
		/// Must stay valid for mColumnType; the ColumnType setter replaces it with the type's
		/// default when it isn't.
		/// </summary>
		private Object mFallbackValue;
		/// <summary>
		/// Gets or sets the value that will be used when no value can be parsed from the source data according to <see cref="ColumnType"/>.
		/// </summary>
		/// <exception cref="InvalidOperationException"><paramref name="value"/> is not valid for the <see cref="ColumnType"/>.</exception>
		public Object FallbackValue
		{
			get { return mFallbackValue; }
			set 
			{
				// This compares object references, so assigning an equal but separately boxed
				// value is validated and raises the event again.
				if (mFallbackValue != value)
				{
					// Validated against the current type, so when changing both, set ColumnType
					// before FallbackValue.
					if (!mColumnType.IsValidFallbackOrMapping(value))
					{
						throw new InvalidOperationException(Resources.InvalidOperationException_InvalidDefaultForImportedColumn);
					}
					mFallbackValue = value;
					OnPropertyChanged("FallbackValue");
				}
			}
		}

		/// <summary>
		/// Gets the conversions from source values to the <see cref="ColumnType"/>.
		/// </summary>
		/// <remarks>
		/// <para>The order of this collection is in the order the values will be mapped on import, not in the order in which they
		/// were added. That is, the columns are sorted.</para>
		/// <para>Use of value mappings is only supported for lists, traceability, and custom properties; using value mappings with any
		/// other column type will cause an exception.</para>
		/// </remarks>
		public ObservableCollection<ValueMapping> ValueMappings
		{
			get { return mValueMappings; }
		}

		private ImportColumnFilter mFilter;
		/// <summary>
		/// Gets the filter that is used to determine if a line should be imported or not.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "filterSerializer", Justification = "Used for debugging purposes.")]
		public ImportColumnFilter Filter
		{
			get { return mFilter; }
		}

		/// <summary>
		/// Determines if the specified line of data matches the filter.
		/// </summary>
		/// <param name="rawData">The raw data for the whole line. This is source data (strings) read from the ImportSource.</param>
		/// <returns></returns>
		public Boolean MatchesFilter(string rawData)
		{
			// rawData is the whole source line, not just this column's value; the filter decides
			// from that.
			return mFilter.Matches(rawData);
		}

		#endregion

		#region Xml Serialization

		/// <summary>
		/// Creates a deep clone of the current column.
		/// </summary>
		/// <returns>
		/// A new ImportColumn that is a deep clone of the current column.
		/// </returns>
		internal ImportColumn Clone()
		{
			// Copies through XmlSerializer, which calls WriteXml and ReadXml below, so only what
			// those write survives; for a type without value mappings the copy has none, and
			// CustomPropertyId is kept only for custom property types.
			XmlSerializer serializer = new XmlSerializer(typeof(ImportColumn));
			using (MemoryStream stream = new MemoryStream())
			{
				serializer.Serialize(stream, this);
				stream.Seek(0, SeekOrigin.Begin);
				return (ImportColumn)serializer.Deserialize(stream);
			}
		}

		#region IXmlSerializable Members

		/// <summary>
		/// This method is reserved and should not be used. When implementing the <see cref="T:System.Xml.Serialization.IXmlSerializable"/>
		/// interface, you should return null (Nothing in Visual Basic) from this method, and instead, if specifying a custom schema is
		/// required, apply the <see cref="T:System.Xml.Serialization.XmlSchemaProviderAttribute"/> to the class.
		/// </summary>
		/// <returns>
		/// An <see cref="T:System.Xml.Schema.XmlSchema"/> that describes the XML representation of the object that is produced by the
		/// <see cref="M:System.Xml.Serialization.IXmlSerializable.WriteXml(System.Xml.XmlWriter)"/> method and consumed by the
		/// <see cref="M:System.Xml.Serialization.IXmlSerializable.ReadXml(System.Xml.XmlReader)"/> method.
		/// </returns>
		XmlSchema IXmlSerializable.GetSchema()
		{
			return null;
		}

		/// <summary>
		/// Converts an object into its XML representation.
		/// </summary>
		/// <param name="writer">The <see cref="T:System.Xml.XmlWriter"/> stream to which the object is serialized.</param>
		/// <exception cref="ArgumentNullException">
		/// <para><paramref name="writer"/> is a null reference.</para>
		/// </exception>
		void IXmlSerializable.WriteXml(XmlWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}
			// The custom property and fallback attributes are written only when the type uses
			// them, and ReadXml reads them under the same conditions, so the two methods must
			// change together.
			writer.WriteAttributeString("ColumnType", ImportColumnType.ToString(mColumnType));
			if (mColumnType.CustomPropertyType.HasValue)
			{
				writer.WriteAttributeString("CustomPropertyId", XmlConvert.ToString(mCustomPropertyId));
				writer.WriteAttributeString("CustomPropertyName", mCustomPropertyName);
			}
			if (mColumnType.UsesFallbackValue && mFallbackValue != null)
			{
				writer.WriteAttributeString("FallbackValue", mColumnType.SerializeFallbackOrMapping(mFallbackValue));
			}
			if (!String.IsNullOrEmpty(mSourceColumnName))
			{
				writer.WriteAttributeString("SourceColumnName", mSourceColumnName);
			}

			// The ValueMappings element is written even when empty, because ReadXml moves to it
			// before reading the filter.
			writer.WriteStartElement("ValueMappings");
			if (mColumnType.UsesValueMappings)
			{
				foreach (ValueMapping mapping in mValueMappings)
				{
					writer.WriteStartElement("ValueMapping");
					writer.WriteAttributeString("OriginalData", mapping.OriginalData);
					writer.WriteAttributeString("MappedValue", mColumnType.SerializeFallbackOrMapping(mapping.MappedValue));
					// Boolean.ToString gives "True" or "False", which Boolean.Parse in ReadXml
					// accepts.
					writer.WriteAttributeString("IsCaseSensitive", mapping.IsCaseSensitive.ToString());
					writer.WriteEndElement();
				}
			}
			writer.WriteEndElement();

			// The filter follows the mappings as its own element, written by the standard
			// XmlSerializer.
			XmlSerializer filterSerializer = new XmlSerializer(typeof(ImportColumnFilter));
			filterSerializer.Serialize(writer, mFilter);
		}

		/// <summary>
		/// Generates an object from its XML representation.
		/// </summary>
		/// <param name="reader">The <see cref="T:System.Xml.XmlReader"/> stream from which the object is deserialized.</param>
		/// <exception cref="ArgumentNullException">
		/// <para><paramref name="reader"/> is a null reference.</para>
		/// </exception>
		[SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase")]
		void IXmlSerializable.ReadXml(XmlReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}
			// Reading from a subtree keeps this method from consuming anything past the column's
			// element; originalReader is advanced once at the end.
			XmlReader originalReader = reader;
			reader = reader.ReadSubtree();
			// Moves the subtree reader from its initial state onto the ImportColumn element so its
			// attributes can be read.
			reader.ReadToFollowing("ImportColumn");

			mColumnType = ImportColumnType.Parse(reader.GetAttribute("ColumnType"));
			if (mColumnType.CustomPropertyType.HasValue)
			{
				mCustomPropertyId = XmlConvert.ToInt64(reader.GetAttribute("CustomPropertyId"));
				mCustomPropertyName = reader.GetAttribute("CustomPropertyName");
			}
			// Stays null unless the type uses a fallback and the attribute is present in the
			// document, not just defaulted.
			mFallbackValue = null;
			if (mColumnType.UsesFallbackValue && reader.MoveToAttribute("FallbackValue"))
			{
				if (!reader.IsDefault)
				{
					mFallbackValue = mColumnType.DeserializeFallbackOrMapping(reader.ReadContentAsString());
				}
				reader.MoveToElement();
			}
			if (reader.MoveToAttribute("SourceColumnName"))
			{
				mSourceColumnName = reader.ReadContentAsString();
				reader.MoveToElement();
			}
			else
			{
				mSourceColumnName = null;
			}

			// Clearing first makes a repeated read replace the mappings rather than append to
			// them.
			mValueMappings.Clear();
			reader.ReadToDescendant("ValueMappings");
			// Mappings are read only for types that use them, mirroring WriteXml.
			if (mColumnType.UsesValueMappings && reader.ReadToDescendant("ValueMapping"))
			{
				ValueMapping mapping;

				do
				{
					mapping = new ValueMapping();

					mapping.OriginalData = reader.GetAttribute("OriginalData");
					mapping.IsCaseSensitive = Boolean.Parse(reader.GetAttribute("IsCaseSensitive"));

					// A mapping without a MappedValue attribute keeps the ValueMapping's own
					// default.
					if (reader.MoveToAttribute("MappedValue"))
					{
						if (!reader.IsDefault)
						{
							mapping.MappedValue = mColumnType.DeserializeFallbackOrMapping(reader.ReadContentAsString());
						}
						reader.MoveToElement();
					}

					mValueMappings.Add(mapping);

				} while (reader.ReadToNextSibling("ValueMapping"));
			}

			XmlSerializer filterSerializer = new XmlSerializer(typeof(ImportColumnFilter));
			reader.ReadToNextSibling("ImportColumnFilter");
			mFilter = (ImportColumnFilter)filterSerializer.Deserialize(reader);
			// Closing the subtree reader leaves the original reader on the column's end element,
			// and the following Read moves past it to the next node.
			reader.Close();

			originalReader.Read();
		}

		#endregion

		#endregion
		/// <summary>
		/// Parses the raw text with the mappings and fallback, then lets the column type find
		/// requirements matching that value; only the result's Value is used.
		/// </summary>
		internal IEnumerable< Requirement> FindMatchingRequirements(Project project, Int64 customPropertyId, String rawData)
		{
			Object value = mColumnType.ParseValue(rawData, mValueMappings, mFallbackValue).Value;
			return mColumnType.FindMatchingRequirements(project, customPropertyId, value);
		}

		/// <summary>
		/// Parses the raw text and applies the value to the requirement being added; the whole
		/// ColumnResult is returned to the caller, not just the value.
		/// </summary>
		internal ColumnResult UpdateNewRequirement(Project project, TransactionAction transaction, AddRequirementWithCustomPropertiesAction addAction, Int64 customPropertyId, String rawData)
		{
			if (project == null)
			{
				throw new ArgumentNullException("project");
			}
			if (transaction == null)
			{
				throw new ArgumentNullException("transaction");
			}
			if (addAction == null)
			{
				throw new ArgumentNullException("addAction");
			}
			ColumnResult result = mColumnType.ParseValue(rawData, mValueMappings, mFallbackValue);
			mColumnType.UpdateNewRequirement(project, transaction, addAction, customPropertyId, result.Value);
			return result;
		}

		/// <summary>
		/// Same flow as UpdateNewRequirement, but writes the parsed value into an existing
		/// requirement within the given transaction.
		/// </summary>
		internal ColumnResult UpdateExistingRequirement(Project project, TransactionAction transaction, Requirement requirement, Int64 customPropertyId, String rawData)
		{
			if (project == null)
			{
				throw new ArgumentNullException("project");
			}
			if (transaction == null)
			{
				throw new ArgumentNullException("transaction");
			}
			if (requirement == null)
			{
				throw new ArgumentNullException("requirement");
			}
			ColumnResult result = mColumnType.ParseValue(rawData, mValueMappings, mFallbackValue);
			mColumnType.UpdateExistingRequirement(project, transaction, requirement, customPropertyId, result.Value);
			return result;
		}

		/// <summary>
		/// Validates a mapping's proposed value against the current column type and throws when the
		/// type can't hold it.
		/// </summary>
		internal void handleMappingChanging(Object newValue)
		{
			if (!mColumnType.IsValidFallbackOrMapping(newValue))
			{
				throw new InvalidOperationException(Resources.InvalidOperationException_InvalidDefaultForImportedColumn);
			}
		}

		/// <summary>
		/// A mapping whose value the type rejects is rescued only when that value is null, by
		/// taking the column's fallback; a rejected non-null value, or a fallback that is itself
		/// invalid, throws.
		/// </summary>
		private void handleNewMapping(ValueMapping item)
		{
			if (!mColumnType.IsValidFallbackOrMapping(item.MappedValue))
			{
				if (item.MappedValue == null)
				{
					item.MappedValue = mFallbackValue;
				}
				if (!mColumnType.IsValidFallbackOrMapping(item.MappedValue))
				{
					throw new InvalidOperationException(Resources.InvalidOperationException_InvalidDefaultForImportedColumn);
				}
			}
		}

		/// <summary>
		/// Relays MappedValueChanging through weak references, so a ValueMapping doesn't keep its
		/// listeners alive; the manager instance is created on first use and registered with
		/// SetCurrentManager.
		/// </summary>
		internal class MappedValueChangingEventManager : WeakEventManager
		{
			private static MappedValueChangingEventManager CurrentManager
			{
				get
				{
					Type managerType = typeof(MappedValueChangingEventManager);
					MappedValueChangingEventManager manager = (MappedValueChangingEventManager)GetCurrentManager(managerType);
					if (manager == null)
					{
						manager = new MappedValueChangingEventManager();
						SetCurrentManager(managerType, manager);
					}
					return manager;
				}
			}

			public static void AddListener(ValueMapping source, IWeakEventListener listener)
			{
				CurrentManager.ProtectedAddListener(source, listener);
			}

			public static void RemoveListener(ValueMapping source, IWeakEventListener listener)
			{
				CurrentManager.ProtectedRemoveListener(source, listener);
			}

			/// <summary>
			/// The base class calls this when a source gets its first listener and StopListening
			/// when its last is removed; the -= works because delegates to the same method and
			/// target compare equal.
			/// </summary>
			protected override void StartListening(Object source)
			{
				((ValueMapping)source).MappedValueChanging += new EventHandler<MappedValueChangingEventArgs>(OnMappedValueChanging);
			}

			protected override void StopListening(Object source)
			{
				((ValueMapping)source).MappedValueChanging -= new EventHandler<MappedValueChangingEventArgs>(OnMappedValueChanging);
			}

			private void OnMappedValueChanging(Object sender, MappedValueChangingEventArgs e)
			{
				// Forwards the event to every listener registered for this sender.
				DeliverEvent(sender, e);
			}
		}
	}
}
