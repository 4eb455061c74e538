/*
 * Defines a custom property whose values are boxed longs, with an optional minimum and maximum.
 * Both bounds are always stored but only enforced when their flag is set. The setters keep
 * MinValue no greater than MaxValue by moving the other bound. They raise change notification for
 * the changed property and, only when it actually moved, for DefaultValue, which is derived from
 * the bounds and never stored. ValidateValue checks values, CompareValues orders them, and
 * XmlConvert converts them to and from text, while SaveCore and LoadCore persist the four bound
 * fields. The static helpers apply the same rules without needing an instance.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Globalization;

using Ralbevio.LannoRex.Dna.Actions;
using Ralbevio.LannoRex.Dna.Serialization;
using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna
{
	/// <summary>
	/// Represents a <see cref="CustomPropertyDefinition"/> that contains whole numbers.
	/// </summary>
	[BindingFacade(true)]
	public class WholeNumberPropertyDefinition : CustomPropertyDefinition, INumberPropertyDefinition<long>
	{
		/// <summary>
		/// Both bounds start at 0 and keep their values when their flag is turned off, so turning a
		/// flag back on restores the earlier bound.
		/// </summary>
		private long mMinValue;
		private long mMaxValue;
		private bool mHasMinValue = false;
		private bool mHasMaxValue = false;

		internal WholeNumberPropertyDefinition(Project project, bool creatingNew)
			: base(project, creatingNew)
		{
		}

		/// <summary>
		/// Gets the type of values held by a <see cref="WholeNumberPropertyDefinition"/>.
		/// </summary>
		public override CustomPropertyType PropertyType
		{
			get { return CustomPropertyType.WholeNumber; }
		}

		/// <summary>
		/// Gets the <see cref="Type"/> of values held by a <see cref="WholeNumberPropertyDefinition"/>.
		/// </summary>
		public override Type PropertyValueType
		{
			get { return PropertyValueTypeHelper; }
		}

		/// <summary>
		/// Simple easily accessed helper method for determining the value type.
		/// </summary>
		internal static Type PropertyValueTypeHelper
		{
			get
			{
				return typeof(Int64);
			}
		}

		/// <summary>
		/// Gets the default value of the WholeNumberPropertyDefinition.
		/// This will be <see cref="WholeNumberPropertyDefinition.MinValue"/> if <see cref="WholeNumberPropertyDefinition.HasMinValue"/> is true
		/// and <see cref="WholeNumberPropertyDefinition.MinValue"/> is greater than 0,
		/// or <see cref="WholeNumberPropertyDefinition.MaxValue"/> if <see cref="WholeNumberPropertyDefinition.HasMaxValue"/> is true
		/// and <see cref="WholeNumberPropertyDefinition.MaxValue"/> is less than 0.
		/// Otherwise the default value will be 0.
		/// </summary>
		public override object DefaultValue
		{
			get
			{
				return GetDefaultValueHelper(this);
			}
		}

		/// <summary>
		/// Simple easily accessed helper method for determining the default value.
		/// </summary>
		/// <param name="definition">The definition to examine.</param>
		internal static long GetDefaultValueHelper(INumberPropertyDefinition<long> definition)
		{
			// Picks the bound that zero would violate. A set minimum of 5 gives 5, a set maximum
			// of -3 gives -3, and bounds of -2 and 10 give 0. The minimum is checked first.
			if (definition.HasMinValue && definition.MinValue > 0)
			{
				return definition.MinValue;
			}
			if (definition.HasMaxValue && definition.MaxValue < 0)
			{
				return definition.MaxValue;
			}
			return 0;
		}

		/// <summary>
		/// Gets/sets if the <see cref="WholeNumberPropertyDefinition"/> has a minimum value.
		/// </summary>
		[FacadeAccess(FacadeAccess.Both, typeof(CustomPropertyDefinitionPropertyActions), "WholeNumberHasMinValue")]
		public bool HasMinValue
		{
			get
			{
				return mHasMinValue;
			}
			internal set
			{
				// Assigning the current value returns without raising any event.
				if (mHasMinValue != value)
				{
					//Get the default value before we change it.
					long oldDefault = (long)DefaultValue;

					mHasMinValue = value;

					// Turning a flag on or off can move the default, for example enabling a
					// minimum of 5 moves it from 0 to 5.
					OnPropertyChanged("HasMinValue");

					//Check if the default value has changed.
					//If it has raise the correct event, otherwise don't.
					if ((long)DefaultValue != oldDefault)
					{
						OnPropertyChanged("DefaultValue");
					}
				}
			}
		}

		/// <summary>
		/// Gets/sets if the <see cref="WholeNumberPropertyDefinition"/> has a maximum value.
		/// </summary>
		[FacadeAccess(FacadeAccess.Both, typeof(CustomPropertyDefinitionPropertyActions), "WholeNumberHasMaxValue")]
		public bool HasMaxValue
		{
			get
			{
				return mHasMaxValue;
			}
			internal set
			{
				if (mHasMaxValue != value)
				{
					//Get the default value before we change it.
					long oldDefault = (long)DefaultValue;

					mHasMaxValue = value;

					OnPropertyChanged("HasMaxValue");

					//Check if the default value has changed.
					//If it has raise the correct event, otherwise don't.
					if ((long)DefaultValue != oldDefault)
					{
						OnPropertyChanged("DefaultValue");
					}
				}
			}
		}

		/// <summary>
		/// Gets/sets the minimum value of the <see cref="WholeNumberPropertyDefinition"/>.
		/// Has no effect unless <see cref="WholeNumberPropertyDefinition.HasMinValue"/> is true.
		/// </summary>
		[FacadeAccess(FacadeAccess.Both, typeof(CustomPropertyDefinitionPropertyActions), "WholeNumberMinValue")]
		public long MinValue
		{
			get
			{
				return mMinValue;
			}
			internal set
			{
				// Example with both flags set and both bounds at 0. Setting MinValue to 5 gives an
				// oldDefault of 0 and a newDefault of 5. Because 5 exceeds the maximum, MaxValue
				// is set to 5, and that setter sees its default stay at 5 and raises no
				// DefaultValue event. Back here the default went from 0 to 5 and equals
				// newDefault, so DefaultValue is raised exactly once.
				if (value != mMinValue)
				{
					//Get the default value before we change it.
					long oldDefault = (long)DefaultValue;

					mMinValue = value;

					long newDefault = (long)DefaultValue;//This is used farther along in the method.

					//If the new min is bigger than the current max, raise the max.
					if (mMinValue > mMaxValue)
					{
						// This goes through the MaxValue setter, which raises its own events
						// before MinValue is raised here. The flags are not consulted, so the
						// clamp happens even when neither bound is enforced.
						MaxValue = MinValue;
					}

					OnPropertyChanged("MinValue");

					//Check if the default value has changed.
					//If it has check if it's due to this change as it could be due to the MaxValue
					//and raise the correct event, otherwise don't raise.
					long actualDefault = (long)DefaultValue;
					// When the nested MaxValue change altered the default, that setter already
					// reported it, and the final default then differs from newDefault, so no
					// second event is raised.
					if (actualDefault != oldDefault && actualDefault == newDefault)
					{
						OnPropertyChanged("DefaultValue");
					}
				}
			}
		}

		/// <summary>
		/// Gets/sets the maximum value of the <see cref="WholeNumberPropertyDefinition"/>.
		/// Has no effect unless <see cref="WholeNumberPropertyDefinition.HasMaxValue"/> is true.
		/// </summary>
		[FacadeAccess(FacadeAccess.Both, typeof(CustomPropertyDefinitionPropertyActions), "WholeNumberMaxValue")]
		public long MaxValue
		{
			get
			{
				return mMaxValue;
			}
			internal set
			{
				if (value != mMaxValue)
				{
					//Get the default value before we change it.
					long oldDefault = (long)DefaultValue;

					mMaxValue = value;

					long newDefault = (long)DefaultValue;//This is used farther along in the method.

					//If the new max is less than the current min, lower the min.
					if (mMaxValue < mMinValue)
					{
						// This mirrors the MinValue clamp. For example, lowering MaxValue to -4
						// while MinValue is 0 also sets MinValue to -4 through its setter.
						MinValue = MaxValue;
					}

					OnPropertyChanged("MaxValue");

					//Check if the default value has changed.
					//If it has check if it's due to this change as it could be due to the MinValue
					//and raise the correct event, otherwise don't raise.
					long actualDefault = (long)DefaultValue;
					if (actualDefault != oldDefault && actualDefault == newDefault)
					{
						OnPropertyChanged("DefaultValue");
					}
				}
			}
		}

		/// <summary>
		/// Returns null when the value is acceptable and a message otherwise. Only a boxed long
		/// passes the type check, so a boxed int holding the same number is rejected.
		/// </summary>
		internal override string ValidateValue(object value)
		{
			if (!(value is long))
			{
				return Resources.Validation_NotAWholeNumber;
			}

			long integer = (long)value;
			// Each bound applies only when its flag is set. With only HasMaxValue set and MaxValue
			// 10, the value 11 fails and any negative number passes.
			if ((HasMinValue && integer < mMinValue) || (HasMaxValue && integer > mMaxValue))
			{
				// Both stored bounds go into the message, even when one of them is not enforced.
				return string.Format(CultureInfo.CurrentCulture, Resources.Validation_NumberOutOfRange, mMinValue, mMaxValue);
			}

			return null;
		}

		/// <summary>
		/// Compares two values that belong to this definition.
		/// </summary>
		/// <param name="value1">The first value to compare.</param>
		/// <param name="value2">The second value to compare.</param>
		/// <returns>The value 0 if both values are the same, less than 0 if value1 is less than value2,
		/// greater than zero if value1 is greater than value2</returns>
		/// <remarks>If one or more of the values are this definition's invalid value then the method will
		/// still attempt to compare them. Order of preference will be: Valid values are greater
		/// than invalid values, two invalid values are the same.</remarks>
		public override int CompareValues(object value1, object value2)
		{
			return CompareValuesHelper(value1, value2);
		}

		/// <summary>
		/// Simple easily accessed helper method for comparison.
		/// </summary>
		/// <param name="value1">The first value to compare.</param>
		/// <param name="value2">The second value to compare.</param>
		internal static int CompareValuesHelper(object value1, object value2)
		{
			// Non-long values, including null, sort below every long and equal to each other. The
			// pair (null, 3) gives -1, (null, "x") gives 0, and (2, 3) gives a negative result
			// from Int64.CompareTo.
			bool isInt1 = value1 is Int64;
			bool isInt2 = value2 is Int64;
			if (!isInt1)
			{
				if (!isInt2)
				{
					return 0;
				}
				else
				{
					return -1;
				}
			}
			else
			{
				if (!isInt2)
				{
					return 1;
				}
				else
				{
					return ((long)value1).CompareTo((long)value2);
				}
			}
		}

		/// <summary>
		/// Writes the flags and both bounds under fixed keys that LoadCore reads back.
		/// </summary>
		internal override void SaveCore(IDnaSerializationContext context)
		{
			context.WriteData("HasMinValue", mHasMinValue);
			context.WriteData("HasMaxValue", mHasMaxValue);
			context.WriteData("MinValue", mMinValue);
			context.WriteData("MaxValue", mMaxValue);
		}

		internal override void LoadCore(IDnaDeserializationContext context)
		{
			// The flags are read first so the DefaultValue comparisons inside the MaxValue setter
			// below use the loaded flags. That setter may raise property change events during
			// loading.
			mHasMinValue = context.ReadBoolean("HasMinValue");
			mHasMaxValue = context.ReadBoolean("HasMaxValue");

			//Use the property backing field so we don't raise property change events.
			mMinValue = context.ReadInt64("MinValue");

			//Use the property so that if the min is higher than it, it will be corrected.
			MaxValue = context.ReadInt64("MaxValue");
		}

		/// <summary>
		/// Serializes a value that belongs to this definition to XML.
		/// </summary>
		/// <param name="value">The value to serialize.</param>
		public override string SerializeValue(object value)
		{
			// XmlConvert formats independently of culture, so -42 always becomes "-42". A value
			// that is not a boxed long throws InvalidCastException at the cast.
			return XmlConvert.ToString((long)value);
		}

		/// <summary>
		/// Deserializes a value that belongs to this definition from XML.
		/// </summary>
		/// <param name="serializedValue">The serialized value to convert back to it's original form.</param>
		/// <returns>
		/// The original value as an Object.
		/// </returns>
		public override object DeserializeValue(string serializedValue)
		{
			return DeserializeValueHelper(serializedValue);
		}

		/// <summary>
		/// Simple easily accessed helper method for deserializing a whole number value.
		/// </summary>
		/// <param name="serializedValue">The value to deserialize.</param>
		internal static object DeserializeValueHelper(string serializedValue)
		{
			// Parses culture-independent integer text and returns it boxed as a long. Text that is
			// not an integer throws FormatException, and a number outside the long range throws
			// OverflowException.
			return XmlConvert.ToInt64(serializedValue);
		}
	}
}
