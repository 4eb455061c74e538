/*
 * Holds one column's filter (a data type, an operator drawn from the list allowed for that type,
 * and one or two typed values) and tests raw cell text against it. Setting DataType swaps the
 * allowed operator list, resets an operator the new list lacks, and converts the stored values to
 * the new type. The Operator and Value setters then validate against whatever DataType was set
 * last. Matches parses the cell by DataType and hands it to the text, decimal or date comparer.
 * Filters are saved as attributes and read back in the same order: type, then operator, then
 * values.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Ralbevio.LannoRex.Dna.UI.Properties;


namespace Ralbevio.LannoRex.Dna.UI.Importing
{
	/// <summary>
	/// Represents a filter applied to the values of an import column.
	/// </summary>
	public sealed class ImportColumnFilter : NotifyPropertyChanged, IXmlSerializable
	{
		/// <summary>
		/// Operator lists per data type. The first entry of each list is what
		/// updateAllowedOperators falls back to when the current operator is not allowed.
		/// </summary>
		private static readonly ReadOnlyCollection<ImportColumnFilterOperator> mAllowedNoneOperators = new ReadOnlyCollection<ImportColumnFilterOperator>(new[] { ImportColumnFilterOperator.Equals });
		private static readonly ReadOnlyCollection<ImportColumnFilterOperator> mAllowedTextOperators = new ReadOnlyCollection<ImportColumnFilterOperator>(new[] { ImportColumnFilterOperator.Equals, ImportColumnFilterOperator.Contains, ImportColumnFilterOperator.StartsWith, ImportColumnFilterOperator.EndsWith });
		private static readonly ReadOnlyCollection<ImportColumnFilterOperator> mAllowedNumericOperators = new ReadOnlyCollection<ImportColumnFilterOperator>(new[] { ImportColumnFilterOperator.Equals, ImportColumnFilterOperator.GreaterThan, ImportColumnFilterOperator.AtLeast, ImportColumnFilterOperator.LessThan, ImportColumnFilterOperator.AtMost, ImportColumnFilterOperator.Between });
		/// <summary>
		/// Shares the numeric instance, so switching between Decimal and DateTime keeps the same
		/// reference. updateAllowedOperators then raises no AllowedOperators change and keeps the
		/// operator; for example, Between survives the switch.
		/// </summary>
		private static readonly ReadOnlyCollection<ImportColumnFilterOperator> mAllowedDateTimeOperators = mAllowedNumericOperators;
		/// <summary>
		/// Null until the constructor's first updateAllowedOperators call. After that it is always
		/// one of the four shared lists, never a private copy.
		/// </summary>
		private ReadOnlyCollection<ImportColumnFilterOperator> mAllowedOperators;
		private ImportColumnFilterType mDataType;
		private ImportColumnFilterOperator mOperator;
		private object mValue1;
		private object mValue2;


		/// <summary>
		/// Initializes a new instance of the <see cref="ImportColumnFilter"/> class.
		/// </summary>
		public ImportColumnFilter()
		{
			// Initialize to none
			this.updateAllowedOperators();
		}


		/// <summary>
		/// Gets or sets the data type on which this filter operates.
		/// </summary>
		/// <exception cref="InvalidEnumArgumentException"><paramref name="value"/> is not within the <see cref="ImportColumnFilterType"/> enumeration.</exception>
		public ImportColumnFilterType DataType
		{
			get
			{
				return this.mDataType;
			}
			set
			{
				// Accepts any value numerically between None and Text, inclusive.
				if ((value < ImportColumnFilterType.None) || (value > ImportColumnFilterType.Text))
					throw new InvalidEnumArgumentException("value", (int)value, typeof(ImportColumnFilterType));

				if (value != this.mDataType)
				{
					this.mDataType = value;
					this.OnPropertyChanged("DataType");
					// Operators are updated before values, because updateAllowedOperators may
					// reset Operator through its setter, which checks the list just swapped in.
					this.updateAllowedOperators();
					this.updateValues();
				}
			}
		}


		/// <summary>
		/// Gets a collection of operators that are allowed for the current <see cref="DataType"/>.
		/// </summary>
		public ReadOnlyCollection<ImportColumnFilterOperator> AllowedOperators
		{
			get
			{
				return this.mAllowedOperators;
			}
		}


		/// <summary>
		/// Gets or sets the operator to use when comparing a value to one or more filter values.
		/// </summary>
		/// <exception cref="InvalidEnumArgumentException"><paramref name="value"/> is not within the <see cref="ImportColumnFilterOperator"/> enumeration.</exception>
		public ImportColumnFilterOperator Operator
		{
			get
			{
				return this.mOperator;
			}
			set
			{
				if ((value < ImportColumnFilterOperator.Equals) || (value > ImportColumnFilterOperator.Between))
					throw new InvalidEnumArgumentException("value", (int)value, typeof(ImportColumnFilterOperator));
				// Validated against the list for the current DataType, so DataType has to be set
				// first; ReadXml keeps that order.
				if (!this.mAllowedOperators.Contains(value))
					throw new ArgumentException(Resources.ArgumentException_InvalidImportFilterOperator);

				if (value != this.mOperator)
				{
					// HasValue2 depends only on the operator, so its change is found by comparing
					// before and after. Equals to Between raises HasValue2; AtLeast to LessThan
					// does not.
					var currentHasValue2 = this.HasValue2;

					this.mOperator = value;
					this.OnPropertyChanged("Operator");

					if (this.HasValue2 != currentHasValue2)
						this.OnPropertyChanged("HasValue2");
				}
			}
		}


		/// <summary>
		/// Gets a value indicating whether the filter has a second filter value.
		/// </summary>
		public bool HasValue2
		{
			get
			{
				return this.mOperator == ImportColumnFilterOperator.Between;
			}
		}


		/// <summary>
		/// Gets or sets the first filter value.
		/// </summary>
		/// <exception cref="ArgumentException"><paramref name="value"/> is not an acceptable value for the current <see cref="DataType"/>.</exception>
		public object Value1
		{
			get
			{
				return this.mValue1;
			}
			set
			{
				// This compares object references. Setting null over null is skipped without
				// validation, while an equal decimal boxed separately still goes through
				// validation and raises Value1.
				if (value != this.mValue1)
				{
					// Accepts only the CLR type matching DataType; under None every non-null value
					// is rejected.
					if (!this.isValidValue(value))
						throw new ArgumentException(Resources.ArgumentException_InvalidImportFilterValue);

					this.mValue1 = value;
					this.OnPropertyChanged("Value1");
				}
			}
		}


		/// <summary>
		/// Gets or sets the second filter value.
		/// </summary>
		/// <exception cref="ArgumentException"><paramref name="value"/> is not an acceptable value for the current <see cref="DataType"/>.</exception>
		public object Value2
		{
			get
			{
				return this.mValue2;
			}
			set
			{
				// Same reference test and type rule as Value1. The value is kept even when the
				// operator is not Between, so it is ready if Between is chosen.
				if (value != this.mValue2)
				{
					if (!this.isValidValue(value))
						throw new ArgumentException(Resources.ArgumentException_InvalidImportFilterValue);

					this.mValue2 = value;
					this.OnPropertyChanged("Value2");
				}
			}
		}


		/// <summary>
		/// Returns a value indicating whether the specified value matches the filter.
		/// </summary>
		/// <param name="rawValue">The raw text value to match.</param>
		/// <returns><b>true</b> if the value matches this filter; otherwise, <b>false</b>.</returns>
		public bool Matches(string rawValue)
		{
			// Validate the value given the current DataType
			if (this.mDataType == ImportColumnFilterType.Text)
			{
				// Text is matched without parsing, so null raw text reaches matchesText.
				return this.matchesText(rawValue);
			}
			else if (this.mDataType == ImportColumnFilterType.Decimal)
			{
				decimal value;
				// Unparseable numbers and dates drop to the final return true, so such cells are
				// never filtered out. For example, with Between 10 and 20, "15" and "20" match,
				// "25" does not, and "abc" matches.
				if (decimal.TryParse(rawValue, NumberStyles.Number, CultureInfo.CurrentCulture, out value))
					return this.matchesDecimal(value);
			}
			else if (this.mDataType == ImportColumnFilterType.DateTime)
			{
				DateTime value;
				if (DateTime.TryParse(rawValue, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.AssumeLocal, out value))
					return this.matchesDateTimeOffset(value);
			}

			// Also reached for DataType None, so a filter of that type matches every value.
			return true;
		}


		/// <summary>
		/// Copies state field by field, bypassing the setters' validation and their per-property
		/// events. The operator list is taken by reference, which is one of the shared read-only
		/// lists.
		/// </summary>
		internal void CopyFrom(ImportColumnFilter other)
		{
			if (other == null)
			{
				throw new ArgumentNullException("other");
			}

			this.mDataType = other.mDataType;
			this.mAllowedOperators = other.mAllowedOperators;
			this.mOperator = other.mOperator;
			this.mValue1 = other.mValue1;
			this.mValue2 = other.mValue2;
			// An empty property name is the INotifyPropertyChanged convention for all properties
			// of the object having changed.
			this.OnPropertyChanged(string.Empty);
		}


		/// <summary>
		/// Null cell text matches only a null filter value. All comparisons are ordinal and
		/// case-sensitive, and an operator outside the text list matches everything.
		/// </summary>
		private bool matchesText(string value)
		{
			var value1 = (string)this.mValue1;
			if (value == null)
				return value1 == null;

			if (this.mOperator == ImportColumnFilterOperator.Equals)
				return value == value1;
			else if (this.mOperator == ImportColumnFilterOperator.StartsWith)
				return value.StartsWith(value1, StringComparison.Ordinal);
			else if (this.mOperator == ImportColumnFilterOperator.EndsWith)
				return value.EndsWith(value1, StringComparison.Ordinal);
			else if (this.mOperator == ImportColumnFilterOperator.Contains)
				return value.Contains(value1);

			return true;
		}


		private bool matchesDecimal(decimal value)
		{
			// Both values are unboxed even when only Value1 is used; after a switch to Decimal,
			// updateValues has made both of them decimals.
			var value1 = (decimal)this.mValue1;
			var value2 = (decimal)this.mValue2;
			if (this.mOperator == ImportColumnFilterOperator.Equals)
				return value == value1;
			else if (this.mOperator == ImportColumnFilterOperator.GreaterThan)
				return value > value1;
			else if (this.mOperator == ImportColumnFilterOperator.AtLeast)
				return value >= value1;
			else if (this.mOperator == ImportColumnFilterOperator.LessThan)
				return value < value1;
			else if (this.mOperator == ImportColumnFilterOperator.AtMost)
				return value <= value1;
			else if (this.mOperator == ImportColumnFilterOperator.Between)
				return (value >= value1) && (value <= value2);

			return true;
		}


		/// <summary>
		/// Compares calendar dates only: .Date drops the time of day on both sides before every
		/// comparison, and Between includes both end dates.
		/// </summary>
		private bool matchesDateTimeOffset(DateTime value)
		{
			var value1 = (DateTime)this.mValue1;
			var value2 = (DateTime)this.mValue2;
			if (this.mOperator == ImportColumnFilterOperator.Equals)
				return value.Date == value1.Date;
			else if (this.mOperator == ImportColumnFilterOperator.GreaterThan)
				return value.Date > value1.Date;
			else if (this.mOperator == ImportColumnFilterOperator.AtLeast)
				return value.Date >= value1.Date;
			else if (this.mOperator == ImportColumnFilterOperator.LessThan)
				return value.Date < value1.Date;
			else if (this.mOperator == ImportColumnFilterOperator.AtMost)
				return value.Date <= value1.Date;
			else if (this.mOperator == ImportColumnFilterOperator.Between)
				return (value.Date >= value1.Date) && (value.Date <= value2.Date);

			return true;
		}


		/// <summary>
		/// Maps DataType to its shared operator list; an unrecognised type leaves the list
		/// unchanged. When the list changes and lacks the current operator, the Operator setter is
		/// used. For example, Text with Contains switched to Decimal becomes Equals, raising
		/// Operator and, where needed, HasValue2.
		/// </summary>
		private void updateAllowedOperators()
		{
			ReadOnlyCollection<ImportColumnFilterOperator> allowedOperators;
			switch (this.mDataType)
			{
				case ImportColumnFilterType.None:
					allowedOperators = mAllowedNoneOperators;
					break;
				case ImportColumnFilterType.Text:
					allowedOperators = mAllowedTextOperators;
					break;
				case ImportColumnFilterType.Decimal:
					allowedOperators = mAllowedNumericOperators;
					break;
				case ImportColumnFilterType.DateTime:
					allowedOperators = mAllowedDateTimeOperators;
					break;
				default:
					return;
			}

			// On the constructor's call mAllowedOperators is still null, so this test passes and
			// the list is assigned.
			if (!object.ReferenceEquals(allowedOperators, this.mAllowedOperators))
			{
				this.mAllowedOperators = allowedOperators;
				this.OnPropertyChanged("AllowedOperators");

				if (!this.mAllowedOperators.Contains(this.mOperator))
					this.Operator = this.mAllowedOperators[0];
			}
		}


		private bool isValidValue(object value)
		{
			if (this.mDataType == ImportColumnFilterType.Text)
			{
				return value is string;
			}
			else if (this.mDataType == ImportColumnFilterType.Decimal)
			{
				return value is decimal;
			}
			else if (this.mDataType == ImportColumnFilterType.DateTime)
			{
				return value is DateTime;
			}
			else
				return false;
		}


		/// <summary>
		/// Converts the stored values after a DataType change so the matchers can unbox them. A
		/// value already of the right type is kept, and None leaves both values untouched.
		/// </summary>
		private void updateValues()
		{
			if (this.mDataType == ImportColumnFilterType.Text)
			{
				if (!(this.mValue1 is string))
				{
					this.mValue1 = convertToString(this.mValue1);
					this.OnPropertyChanged("Value1");
				}
				if (!(this.mValue2 is string))
				{
					this.mValue2 = convertToString(this.mValue2);
					this.OnPropertyChanged("Value2");
				}
			}
			else if (this.mDataType == ImportColumnFilterType.Decimal)
			{
				if (!(this.mValue1 is decimal))
				{
					this.mValue1 = convertToDecimal(this.mValue1);
					this.OnPropertyChanged("Value1");
				}
				if (!(this.mValue2 is decimal))
				{
					this.mValue2 = convertToDecimal(this.mValue2);
					this.OnPropertyChanged("Value2");
				}
			}
			else if (this.mDataType == ImportColumnFilterType.DateTime)
			{
				if (!(this.mValue1 is DateTime))
				{
					this.mValue1 = convertToDateTime(this.mValue1);
					this.OnPropertyChanged("Value1");
				}
				if (!(this.mValue2 is DateTime))
				{
					this.mValue2 = convertToDateTime(this.mValue2);
					this.OnPropertyChanged("Value2");
				}
			}
		}


		/// <summary>
		/// Decimals use the current culture and DateTime the short date pattern "d". Anything else,
		/// such as null, becomes the empty string.
		/// </summary>
		private static string convertToString(object value)
		{
			if (value is decimal)
			{
				return ((decimal)value).ToString(CultureInfo.CurrentCulture);
			}
			else if (value is DateTime)
			{
				return ((DateTime)value).ToString("d", CultureInfo.CurrentCulture);
			}
			else
				return string.Empty;
		}


		/// <summary>
		/// Only strings are parsed, with the same culture and styles that Matches uses. A DateTime,
		/// null or unparseable text gives 0.
		/// </summary>
		private static decimal convertToDecimal(object value)
		{
			var s = value as string;
			decimal number;
			if (s != null && decimal.TryParse(s, NumberStyles.Number, CultureInfo.CurrentCulture, out number))
				return number;

			return 0m;
		}


		/// <summary>
		/// Anything that is not parseable text, including a decimal, falls back to the current
		/// local time.
		/// </summary>
		private static DateTime convertToDateTime(object value)
		{
			var s = value as string;
			DateTime dateTime;
			if (s != null && DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.AssumeLocal, out dateTime))
				return dateTime;

			return DateTime.Now;
		}


		/// <summary>
		/// Text is written verbatim and null as the empty string. DateTime is written in
		/// Unspecified mode, without time-zone information, matching how xmlStringToValue reads it
		/// back.
		/// </summary>
		private static string valueToXmlString(object value)
		{
			// NOTE: We use the invariant form here so we always have an invariant form ready for saving to XML
			var s = value as string;
			if (s != null)
				return s;
			else if (value is decimal)
				return XmlConvert.ToString((decimal)value);
			else if (value is DateTime)
				return XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.Unspecified);
			else
				return string.Empty;
		}


		/// <summary>
		/// Parses by the current DataType, so ReadXml must set DataType before the values.
		/// XmlConvert throws FormatException on malformed text, and None yields null.
		/// </summary>
		private object xmlStringToValue(string text)
		{
			if (this.mDataType == ImportColumnFilterType.Text)
				return text;
			if (this.mDataType == ImportColumnFilterType.Decimal)
				return XmlConvert.ToDecimal(text);
			else if (this.mDataType == ImportColumnFilterType.DateTime)
				return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.Unspecified);
			else
				return null;
		}


		/// <summary>
		/// No schema is supplied, as IXmlSerializable allows.
		/// </summary>
		XmlSchema IXmlSerializable.GetSchema()
		{
			return null;
		}


		/// <summary>
		/// Writes attributes only, onto the element the caller has opened. Value2 is left out
		/// unless the operator is Between.
		/// </summary>
		void IXmlSerializable.WriteXml(XmlWriter writer)
		{
			if (writer == null)
				throw new ArgumentNullException("writer");

			writer.WriteAttributeString("DataType", this.mDataType.ToString());
			writer.WriteAttributeString("Operator", this.mOperator.ToString());
			writer.WriteAttributeString("Value1", valueToXmlString(this.mValue1));
			if (this.HasValue2)
				writer.WriteAttributeString("Value2", valueToXmlString(this.mValue2));
		}


		void IXmlSerializable.ReadXml(XmlReader reader)
		{
			if (reader == null)
				throw new ArgumentNullException("reader");

			// Swap in a filtered reader that trims off the ImportColumnFilter element
			var passedReader = reader;
			reader = reader.ReadSubtree();
			// Moves the subtree reader onto the element itself so GetAttribute reads that
			// element's attributes.
			reader.ReadToFollowing("ImportColumnFilter");

			// Read the filter information
			this.DataType = (ImportColumnFilterType)Enum.Parse(typeof(ImportColumnFilterType), reader.GetAttribute("DataType"));
			// Parsed after DataType so the Operator setter checks against the new type's list.
			// Enum.Parse throws on a missing or unknown name.
			this.Operator = (ImportColumnFilterOperator)Enum.Parse(typeof(ImportColumnFilterOperator), reader.GetAttribute("Operator"));
			// Goes through the Value setters, so a value that does not fit DataType raises
			// ArgumentException.
			this.Value1 = this.xmlStringToValue(reader.GetAttribute("Value1"));
			if (this.HasValue2)
				this.Value2 = this.xmlStringToValue(reader.GetAttribute("Value2"));

			// Advance the reader
			reader.Close();
			// Closing the subtree leaves the outer reader on the element's last node. This Read
			// steps past it, because XmlSerializer expects ReadXml to consume the whole element.
			passedReader.Read();
		}
	}
}
