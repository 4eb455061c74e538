/*
 * Defines a numeric custom property whose values are doubles, with an optional lower and upper
 * bound. The internal setters for the bounds keep MinValue no greater than MaxValue by moving the
 * other bound. They raise change notifications, including DefaultValue whenever the computed
 * default moves. The default is derived from the bounds, never stored. Static helpers provide the
 * value type, default, comparison and parsing to callers that hold only an
 * INumberPropertyDefinition<double>, and the bounds persist through SaveCore and LoadCore.
 */
namespace Ralbevio.LannoRex.Dna {
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Xml;
    using Ralbevio.LannoRex.Dna.Actions;
    using Ralbevio.LannoRex.Dna.Serialization;

    [BindingFacadeAttribute(true)]
    public class NumberPropertyDefinition : CustomPropertyDefinition, INumberPropertyDefinition<double> {

        #region Fields

        /// <summary>
        /// Bound values are kept even while their Has flag is false; only the flags decide whether
        /// a bound counts in validation and in the default.
        /// </summary>
        private double mMinValue;
        private double mMaxValue;
        private bool mHasMinValue;
        private bool mHasMaxValue;

        #endregion

        #region Constructors

        internal NumberPropertyDefinition(Project project, bool creatingNew)
            : base(project, creatingNew) {
        }

        #endregion

        #region Properties

        public override CustomPropertyType PropertyType {
            get {
                return CustomPropertyType.Number;
            }
        }

        public override Type PropertyValueType {
            get {
                return PropertyValueTypeHelper;
            }
        }

        internal static Type PropertyValueTypeHelper {
            get {
                return typeof(double);
            }
        }

        public override object DefaultValue {
            get {
                return GetDefaultValueHelper(this);
            }
        }

        /// <summary>
        /// The minimum is checked before the maximum. With HasMinValue set and MinValue 5, the
        /// result is 5. With HasMinValue set, MinValue -10, HasMaxValue set and MaxValue -3, the
        /// result is -3. When neither flag is set, the result is 0 whatever the stored bounds are.
        /// </summary>
        internal static double GetDefaultValueHelper(INumberPropertyDefinition<double> definition) {
            // When there is no value, we want to return a value that is a reasonable default.  But what is a
            // reasonable default is not obvious in the given context.  If the min or max value also has a
            // reasonable default, we use that value to try to keep it interesting.  But if it isn't in range
            // then we just fall back on the old standy, 0.
            if (definition.HasMinValue && definition.MinValue > 0d) {
                return definition.MinValue;
            }
            else if (definition.HasMaxValue && definition.MaxValue < 0d) {
                return definition.MaxValue;
            }
            return 0d;
        }

        [FacadeAccessAttribute(FacadeAccess.Both, typeof(CustomPropertyDefinitionPropertyActions), "NumberHasMinValue")]
        public bool HasMinValue {
            get {
                return mHasMinValue;
            }
            internal set {
                if (mHasMinValue != value) {
                    // The default is read before the flag flips, so DefaultValue is raised only if
                    // the flip really moved it. For example, with MinValue 5, turning HasMinValue
                    // on moves the default from 0 to 5.
                    double originalDefaultValue = (double)this.DefaultValue;

                    mHasMinValue = value;
                    OnPropertyChanged("HasMinValue");

                    // Changing either min or max value can affect the default value.  E.g. if you check
                    // HasMinValue, then the value 0 may no longer be valid, which changes the default value.
                    if ((double)this.DefaultValue != originalDefaultValue) {
                        this.OnPropertyChanged("DefaultValue");
                    }
                }
            }
        }

        [FacadeAccessAttribute(FacadeAccess.Both, typeof(CustomPropertyDefinitionPropertyActions), "NumberHasMaxValue")]
        public bool HasMaxValue {
            get {
                return mHasMaxValue;
            }
            internal set {
                if (mHasMaxValue != value) {
                    double originalDefaultValue = (double)this.DefaultValue;

                    mHasMaxValue = value;
                    OnPropertyChanged("HasMaxValue");

                    // Changing either min or max value can affect the default value.  E.g. if you check
                    // HasMaxValue, then the value 0 may no longer be valid, which changes the default value.
                    if ((double)this.DefaultValue != originalDefaultValue) {
                        this.OnPropertyChanged("DefaultValue");
                    }
                }
            }
        }

        [FacadeAccessAttribute(FacadeAccess.Both, typeof(CustomPropertyDefinitionPropertyActions), "NumberMinValue")]
        public double MinValue {
            get {
                return mMinValue;
            }
            internal set {
                if (value != mMinValue) {
                    // Raising MinValue above MaxValue lifts MaxValue to match through its own
                    // setter, which raises its own events. This happens even when the Has flags
                    // are off. For example, with both bounds at 0, setting MinValue to 5 makes
                    // MaxValue 5 as well.
                    double originalDefaultValue = (double)this.DefaultValue;

                    mMinValue = value;
                    double newDefaultValue = (double)this.DefaultValue;

                    if (mMinValue > mMaxValue) {
                        this.MaxValue = this.MinValue;
                    }

                    OnPropertyChanged("MinValue");

                    // Changing either min or max value can affect the default value.  E.g. if you change
                    // MinValue from -10 to 1, then the value 0 may no longer be valid, which changes
                    // the default value.
                    double finalDefaultValue = (double)this.DefaultValue;
                    // DefaultValue is raised here only when the final default differs from the
                    // starting one and still equals the value right after the minimum changed. If
                    // the nested MaxValue change moved it, that setter has already raised
                    // DefaultValue.
                    if (finalDefaultValue != originalDefaultValue && finalDefaultValue == newDefaultValue) {
                        this.OnPropertyChanged("DefaultValue");
                    }
                }
            }
        }

        [FacadeAccessAttribute(FacadeAccess.Both, typeof(CustomPropertyDefinitionPropertyActions), "NumberMaxValue")]
        public double MaxValue {
            get {
                return mMaxValue;
            }
            internal set {
                if (value != mMaxValue) {
                    double originalDefaultValue = (double)this.DefaultValue;

                    mMaxValue = value;
                    double newDefaultValue = (double)this.DefaultValue;

                    if (mMaxValue < mMinValue) {
                        // This mirrors MinValue: lowering MaxValue below MinValue pulls MinValue
                        // down to match, so the two bounds never cross.
                        this.MinValue = this.MaxValue;
                    }

                    OnPropertyChanged("MaxValue");

                    // Changing either min or max value can affect the default value.  E.g. if you change
                    // MaxValue from 10 to -1, then the value 0 may no longer be valid, which changes
                    // the default value.
                    double finalDefaultValue = (double)this.DefaultValue;
                    if (finalDefaultValue != originalDefaultValue && finalDefaultValue == newDefaultValue) {
                        this.OnPropertyChanged("DefaultValue");
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Returns null for an in-range double, and a message otherwise. A boxed int or any other
        /// numeric type fails the type test and counts as not a number. The out-of-range message
        /// shows both bounds even when only one of them is enabled.
        /// </summary>
        internal override string ValidateValue(object value) {
            if (!(value is double)) {
                return Properties.Resources.Validation_NotANumber;
            }

            double number = (double)value;
            if ((this.HasMinValue && number < mMinValue) ||
                (this.HasMaxValue && number > mMaxValue)) {
                return string.Format(CultureInfo.CurrentCulture, Properties.Resources.Validation_NumberOutOfRange, mMinValue, mMaxValue);
            }

            return null;
        }

        public override int CompareValues(object value1, object value2) {
            return CompareValuesHelper(value1, value2);
        }

        /// <summary>
        /// Non-doubles, including null, sort before every double and equal each other, so (null,
        /// 1.0) gives -1. Doubles use Double.CompareTo, which places NaN below every other number.
        /// </summary>
        internal static int CompareValuesHelper(object value1, object value2) {
            bool isDouble1 = value1 is double;
            bool isDouble2 = value2 is double;

            if (!isDouble1) {
                if (!isDouble2) {
                    return 0;
                }
                return -1;
            }
            if (!isDouble2) {
                return 1;
            }
            return ((double)value1).CompareTo((double)value2);
        }

        /// <summary>
        /// Writes the flags and the raw bound values under four keys that LoadCore reads back.
        /// </summary>
        internal override void SaveCore(IDnaSerializationContext context) {
            context.WriteData("HasMinValue", mHasMinValue);
            context.WriteData("HasMaxValue", mHasMaxValue);
            context.WriteData("MinValue", mMinValue);
            context.WriteData("MaxValue", mMaxValue);
        }

        /// <summary>
        /// The flags and the minimum are written straight to the fields without notifications. The
        /// maximum goes through its setter, so when it differs from the current field, it raises
        /// events and can pull MinValue down to match.
        /// </summary>
        internal override void LoadCore(IDnaDeserializationContext context) {
            mHasMinValue = context.ReadBoolean("HasMinValue");
            mHasMaxValue = context.ReadBoolean("HasMaxValue");
            mMinValue = context.ReadDouble("MinValue");
            this.MaxValue = context.ReadDouble("MaxValue");
        }

        /// <summary>
        /// XmlConvert keeps the text independent of culture; value must be a boxed double or the
        /// cast throws.
        /// </summary>
        public override string SerializeValue(object value) {
            return XmlConvert.ToString((double)value);
        }

        public override object DeserializeValue(string serializedValue) {
            return DeserializeValueHelper(serializedValue);
        }

        /// <summary>
        /// XmlConvert accepts XML Schema forms such as INF and NaN, and throws FormatException on
        /// other text.
        /// </summary>
        internal static object DeserializeValueHelper(string serializedValue) {
            return XmlConvert.ToDouble(serializedValue);
        }
    }
}
