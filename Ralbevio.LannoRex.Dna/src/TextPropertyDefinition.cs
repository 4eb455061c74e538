using System;
using System.ComponentModel;
using System.Globalization;
using Ralbevio.LannoRex.Dna.Actions;
using Ralbevio.LannoRex.Dna.Properties;
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna
{
	/// <summary>
	/// Represents a text property on a <see cref="Class"/>'s <see
	/// cref="Instance"/>s.
	/// </summary>
	[BindingFacade(true)]
	public class TextPropertyDefinition : CustomPropertyDefinition
	{
		#region State

		private int mMaxLength;

		#endregion State

		#region CustomPropertyDefinition Members

		// Constructors.

		internal TextPropertyDefinition(Project project, bool creatingNew)
			: base(project, creatingNew)
		{
		}


		// Public properties.

		public override CustomPropertyType PropertyType { get { return CustomPropertyType.Text; } }
		public override Type PropertyValueType { get { return PropertyValueTypeHelper; } }
		// This exists to allow this code to call the same code Glide calls.
		static internal Type PropertyValueTypeHelper { get { return typeof(string); } }

		public override object DefaultValue { get { return DefaultValueHelper; } }
		// This exists to allow this code to call the same code Glide calls.
		static internal string DefaultValueHelper { get { return string.Empty; } }


		// This section lists this type's exposed properties.
		// Properties of the base type are in that type's section.

		private const int kMaxLengthMin = 0;

		/// <summary>
		/// Represents this property definition's MaxLength option.
		/// </summary>
		/// <remarks> 
		/// Values less than kMaxLengthMin are errors.
		/// </remarks>
		[FacadeAccess(FacadeAccess.Both, typeof(CustomPropertyDefinitionPropertyActions), "TextMaxLength")]
		public int MaxLength
		{
			get { return mMaxLength; }
			internal set
			{
				if (value < kMaxLengthMin)
				{
					throw new ArgumentOutOfRangeException(
						"value", value,
						Resources.ArgumentOutOfRangeException_MustBeNonNegative);
				}
				if (value != mMaxLength)
				{
					mMaxLength = value;
					OnPropertyChanged("MaxLength");
				}
			}
		}


		// Load/Save

		internal override void SaveCore(IDnaSerializationContext context)
		{
			context.WriteData("MaxLength", mMaxLength);
		}

		internal override void LoadCore(IDnaDeserializationContext context)
		{
			mMaxLength = Math.Max(0, context.ReadInt32("MaxLength"));
		}


		// Utilities.

		internal override string ValidateValue(object value)
		{
			string stringValue = value as string;
			if (stringValue == null && value != null)
				return Resources.Validation_NotAString;
			if (mMaxLength > 0 && stringValue != null && stringValue.Length > mMaxLength)
				return string.Format(CultureInfo.CurrentCulture, Resources.Validation_TextTooLong, mMaxLength);
			return null;
		}

		public override int CompareValues(object value1, object value2)
		{
			return CompareValuesHelper(value1, value2);
		}
		// This exists to allow this code to call the same code Glide calls.
		static internal int CompareValuesHelper(object value1, object value2)
		{
			string string1 = value1 as string;
			string string2 = value2 as string;
			if (string1 == null)
				return (string2 == null) ? 0 : -1;
			if (string2 == null)
				return 1;
			return string.Compare(string1, string2, StringComparison.Ordinal);
		}

		/// <summary>
		/// Serializes a text value to a string.
		/// </summary>
		/// <param name="value">
		/// A value compatible with this property definition.  In this case, it 
		/// should be a string.</param>
		public override string SerializeValue(object value)
		{
			return (string)value;
		}

		/// <summary>
		/// Deserializes a text value from a string.
		/// </summary>
		/// <param name="serializedValue">
		/// The serialized value in string format.
		/// </param>
		public override object DeserializeValue(string serializedValue)
		{
			return DeserializeValueHelper(serializedValue);
		}
		// This exists to allow this code to call the same code Glide calls.
		static internal object DeserializeValueHelper(string serializedValue)
		{
			return serializedValue;
		}
		#endregion CustomPropertyDefinition Members
	}
}
