/*
 * Captures a custom property definition's name, type and limits as a standalone value so a
 * snapshot can hold it apart from the live project. The copying constructor reads the live
 * definition by testing its concrete kind. The getters expose the copy through the same
 * number-definition interfaces as the live types, and refuse limits for types that have none. Save
 * and Load write and read only the fields that apply to the type, under fixed keys in the same
 * order. Default value, value type and value parsing go to static helpers on the matching live
 * definition class, so captured and live definitions share one set of value rules.
 */
namespace Ralbevio.LannoRex.Dna.Snapshots
{
    internal class CapturedCustomPropertyDefinition : Ralbevio.LannoRex.Dna.Serialization.IDnaSerializable, Ralbevio.LannoRex.Dna.INumberPropertyDefinition<long>, Ralbevio.LannoRex.Dna.INumberPropertyDefinition<double>
    {
        private string mName;
        private Ralbevio.LannoRex.Dna.CustomPropertyType mPropertyType;
        private bool mHasMinValue;
        private bool mHasMaxValue;
        /// <summary>
        /// Boxed lower limit. Load stores a double for Number and a long for WholeNumber, so any
        /// reader must unbox to that exact type. It stays null when HasMinValue is false or the
        /// type is Text or Boolean.
        /// </summary>
        private object mMinValue;
        /// <summary>
        /// One slot with two meanings: a boxed int maximum length for Text, or the boxed numeric
        /// maximum for Number and WholeNumber. It is left null for Boolean.
        /// </summary>
        private object mMaxValueOrLength;
        /// <summary>
        /// Leaves every field at its default so that Load can fill the object from saved data.
        /// </summary>
        public CapturedCustomPropertyDefinition()
		{
        }
        /// <summary>
        /// The kinds are tested in turn as Text, Number, then WholeNumber, and the first match
        /// wins. A definition that matches none, such as Boolean, keeps only its name and type,
        /// with both limit flags false and both value slots null.
        /// </summary>
        public CapturedCustomPropertyDefinition(Ralbevio.LannoRex.Dna.CustomPropertyDefinition property)
		{
            this.mName = property.Name;
            this.mPropertyType = property.PropertyType;
            Ralbevio.LannoRex.Dna.TextPropertyDefinition textDefinition = property as Ralbevio.LannoRex.Dna.TextPropertyDefinition;
            if (textDefinition != null)
            {
                this.mMaxValueOrLength = textDefinition.MaxLength;
            }
            else
            {
                Ralbevio.LannoRex.Dna.NumberPropertyDefinition numberDefinition = property as Ralbevio.LannoRex.Dna.NumberPropertyDefinition;
                if (numberDefinition != null)
                {
                    this.mHasMinValue = numberDefinition.HasMinValue;
                    this.mHasMaxValue = numberDefinition.HasMaxValue;
                    this.mMinValue = numberDefinition.MinValue;
                    this.mMaxValueOrLength = numberDefinition.MaxValue;
                }
                else
                {
                    Ralbevio.LannoRex.Dna.WholeNumberPropertyDefinition wholeNumberDefinition = property as Ralbevio.LannoRex.Dna.WholeNumberPropertyDefinition;
                    if (wholeNumberDefinition != null)
                    {
                        this.mHasMinValue = wholeNumberDefinition.HasMinValue;
                        this.mHasMaxValue = wholeNumberDefinition.HasMaxValue;
                        this.mMinValue = wholeNumberDefinition.MinValue;
                        this.mMaxValueOrLength = wholeNumberDefinition.MaxValue;
                    }
                }
            }
        }
        public string Name
        {
            get
			{
                return this.mName;
                }
        }
        public Ralbevio.LannoRex.Dna.CustomPropertyType PropertyType
        {
            get
			{
                return this.mPropertyType;
                }
        }
        /// <summary>
        /// Unboxes the stored int length. This is only valid for Text, which is the one type that
        /// stores a length in the shared slot.
        /// </summary>
        public int TextLength
        {
            get
			{
                if (this.mPropertyType != Ralbevio.LannoRex.Dna.CustomPropertyType.Text)
                {
                    throw new System.NotSupportedException();
                }
                return (int) this.mMaxValueOrLength;
                }
        }
        /// <summary>
        /// The limit getters throw NotSupportedException for Text and Boolean, so callers must
        /// check PropertyType before reading a limit.
        /// </summary>
        public bool HasMinValue
        {
            get
			{
                if ((this.mPropertyType != Ralbevio.LannoRex.Dna.CustomPropertyType.Number) && (this.mPropertyType != Ralbevio.LannoRex.Dna.CustomPropertyType.WholeNumber))
                {
                    throw new System.NotSupportedException();
                }
                return this.mHasMinValue;
                }
        }
        public bool HasMaxValue
        {
            get
			{
                if ((this.mPropertyType != Ralbevio.LannoRex.Dna.CustomPropertyType.Number) && (this.mPropertyType != Ralbevio.LannoRex.Dna.CustomPropertyType.WholeNumber))
                {
                    throw new System.NotSupportedException();
                }
                return this.mHasMaxValue;
                }
        }
        public object MinValue
        {
            get
			{
                if ((this.mPropertyType != Ralbevio.LannoRex.Dna.CustomPropertyType.Number) && (this.mPropertyType != Ralbevio.LannoRex.Dna.CustomPropertyType.WholeNumber))
                {
                    throw new System.NotSupportedException();
                }
                return this.mMinValue;
                }
        }
        public object MaxValue
        {
            get
			{
                if ((this.mPropertyType != Ralbevio.LannoRex.Dna.CustomPropertyType.Number) && (this.mPropertyType != Ralbevio.LannoRex.Dna.CustomPropertyType.WholeNumber))
                {
                    throw new System.NotSupportedException();
                }
                return this.mMaxValueOrLength;
                }
        }
        /// <summary>
        /// Number and WholeNumber defaults come from helpers that are given this instance, not a
        /// fixed value. Any type outside the four handled ones throws NotSupportedException.
        /// </summary>
        public object DefaultValue
        {
            get
			{
                switch (this.mPropertyType)
                {
                    case Ralbevio.LannoRex.Dna.CustomPropertyType.Text:
                        return Ralbevio.LannoRex.Dna.TextPropertyDefinition.DefaultValueHelper;

                    case Ralbevio.LannoRex.Dna.CustomPropertyType.Number:
                        return Ralbevio.LannoRex.Dna.NumberPropertyDefinition.GetDefaultValueHelper(this);

                    case Ralbevio.LannoRex.Dna.CustomPropertyType.WholeNumber:
                        return Ralbevio.LannoRex.Dna.WholeNumberPropertyDefinition.GetDefaultValueHelper(this);

                    case Ralbevio.LannoRex.Dna.CustomPropertyType.Boolean:
                        return Ralbevio.LannoRex.Dna.BooleanPropertyDefinition.DefaultValueHelper;
                }
                throw new System.NotSupportedException();
                }
        }
        public System.Type PropertyValueType
        {
            get
			{
                switch (this.mPropertyType)
                {
                    case Ralbevio.LannoRex.Dna.CustomPropertyType.Text:
                        return Ralbevio.LannoRex.Dna.TextPropertyDefinition.PropertyValueTypeHelper;

                    case Ralbevio.LannoRex.Dna.CustomPropertyType.Number:
                        return Ralbevio.LannoRex.Dna.NumberPropertyDefinition.PropertyValueTypeHelper;

                    case Ralbevio.LannoRex.Dna.CustomPropertyType.WholeNumber:
                        return Ralbevio.LannoRex.Dna.WholeNumberPropertyDefinition.PropertyValueTypeHelper;

                    case Ralbevio.LannoRex.Dna.CustomPropertyType.Boolean:
                        return Ralbevio.LannoRex.Dna.BooleanPropertyDefinition.PropertyValueTypeHelper;
                }
                throw new System.NotSupportedException();
                }
        }
        /// <summary>
        /// Parsing follows the captured type, so a snapshot value is read with the rules its
        /// definition had when it was captured.
        /// </summary>
        public object DeserializeValue(string serializedValue)
        {
            switch (this.mPropertyType)
            {
                case Ralbevio.LannoRex.Dna.CustomPropertyType.Text:
                    return Ralbevio.LannoRex.Dna.TextPropertyDefinition.DeserializeValueHelper(serializedValue);

                case Ralbevio.LannoRex.Dna.CustomPropertyType.Number:
                    return Ralbevio.LannoRex.Dna.NumberPropertyDefinition.DeserializeValueHelper(serializedValue);

                case Ralbevio.LannoRex.Dna.CustomPropertyType.WholeNumber:
                    return Ralbevio.LannoRex.Dna.WholeNumberPropertyDefinition.DeserializeValueHelper(serializedValue);

                case Ralbevio.LannoRex.Dna.CustomPropertyType.Boolean:
                    return Ralbevio.LannoRex.Dna.BooleanPropertyDefinition.DeserializeValueHelper(serializedValue);
            }
            throw new System.NotSupportedException();
        }
        /// <summary>
        /// Unboxing needs the exact stored type. For example, a WholeNumber limit read by Load is a
        /// boxed long, so the cast here succeeds.
        /// </summary>
        long Ralbevio.LannoRex.Dna.INumberPropertyDefinition<long>.MinValue
        {
            get
            {
                if ((this.mPropertyType != Ralbevio.LannoRex.Dna.CustomPropertyType.Number) && (this.mPropertyType != Ralbevio.LannoRex.Dna.CustomPropertyType.WholeNumber))
                {
                    throw new System.NotSupportedException();
                }
                return (long) this.mMinValue;
                }
        }
        long Ralbevio.LannoRex.Dna.INumberPropertyDefinition<long>.MaxValue
        {
            get
			{
                if ((this.mPropertyType != Ralbevio.LannoRex.Dna.CustomPropertyType.Number) && (this.mPropertyType != Ralbevio.LannoRex.Dna.CustomPropertyType.WholeNumber))
                {
                    throw new System.NotSupportedException();
                }
                return (long) this.mMaxValueOrLength;
                }
        }
        /// <summary>
        /// The same exact-type rule holds here: a Number limit read by Load is a boxed double,
        /// which unboxes directly to double.
        /// </summary>
        double Ralbevio.LannoRex.Dna.INumberPropertyDefinition<double>.MinValue
        {
            get
			{
                if ((this.mPropertyType != Ralbevio.LannoRex.Dna.CustomPropertyType.Number) && (this.mPropertyType != Ralbevio.LannoRex.Dna.CustomPropertyType.WholeNumber))
                {
                    throw new System.NotSupportedException();
                }
                return (double) this.mMinValue;
                }
        }
        double Ralbevio.LannoRex.Dna.INumberPropertyDefinition<double>.MaxValue
        {
            get
			{
                if ((this.mPropertyType != Ralbevio.LannoRex.Dna.CustomPropertyType.Number) && (this.mPropertyType != Ralbevio.LannoRex.Dna.CustomPropertyType.WholeNumber))
                {
                    throw new System.NotSupportedException();
                }
                return (double) this.mMaxValueOrLength;
                }
        }
        /// <summary>
        /// The type is written as its enum name, which Load parses back. Boolean, and any other
        /// type without a case, writes only Name and PropertyType.
        /// </summary>
        public void Save(Ralbevio.LannoRex.Dna.Serialization.IDnaSerializationContext context)
        {
            context.WriteData("Name", this.mName);
            context.WriteData("PropertyType", this.mPropertyType.ToString());
            switch (this.mPropertyType)
            {
                case Ralbevio.LannoRex.Dna.CustomPropertyType.Number:
                    context.WriteData("HasMinValue", this.mHasMinValue);
                    context.WriteData("HasMaxValue", this.mHasMaxValue);
                    // A limit is written only when its flag is set. For example, a Number with
                    // HasMinValue true and HasMaxValue false writes HasMinValue, HasMaxValue and
                    // MinValue, but no MaxValue key.
                    if (this.mHasMinValue)
                    {
                        context.WriteData("MinValue", (double) this.mMinValue);
                    }
                    if (this.mHasMaxValue)
                    {
                        context.WriteData("MaxValue", (double) this.mMaxValueOrLength);
                    }
                    return;

                case Ralbevio.LannoRex.Dna.CustomPropertyType.WholeNumber:
                    context.WriteData("HasMinValue", this.mHasMinValue);
                    context.WriteData("HasMaxValue", this.mHasMaxValue);
                    if (this.mHasMinValue)
                    {
                        context.WriteData("MinValue", (long) this.mMinValue);
                    }
                    if (this.mHasMaxValue)
                    {
                        context.WriteData("MaxValue", (long) this.mMaxValueOrLength);
                    }
                    return;

                case Ralbevio.LannoRex.Dna.CustomPropertyType.Text:
                    // Unboxes to int, the type the copying constructor and Load place in the slot
                    // for Text.
                    context.WriteData("MaxLength", (int) this.mMaxValueOrLength);
                    return;
            }
        }
        /// <summary>
        /// Reads the keys that Save writes, chosen by the same type switch, so the saved and loaded
        /// layouts must stay in step.
        /// </summary>
        public void Load(Ralbevio.LannoRex.Dna.Serialization.IDnaDeserializationContext context)
        {
            this.mName = context.ReadString("Name");
            // Enum.Parse throws ArgumentException when the saved name matches no
            // CustomPropertyType member.
            this.mPropertyType = ((System.Nullable<Ralbevio.LannoRex.Dna.CustomPropertyType>) System.Enum.Parse(typeof(Ralbevio.LannoRex.Dna.CustomPropertyType), context.ReadString("PropertyType"))).Value;
            switch (this.mPropertyType)
            {
                case Ralbevio.LannoRex.Dna.CustomPropertyType.Number:
                    this.mHasMinValue = context.ReadBoolean("HasMinValue");
                    this.mHasMaxValue = context.ReadBoolean("HasMaxValue");
                    // When a flag is false the matching slot is not read and keeps its current
                    // value, which is null on an object made by the parameterless constructor.
                    if (this.mHasMinValue)
                    {
                        this.mMinValue = context.ReadDouble("MinValue");
                    }
                    if (this.mHasMaxValue)
                    {
                        this.mMaxValueOrLength = context.ReadDouble("MaxValue");
                    }
                    return;

                case Ralbevio.LannoRex.Dna.CustomPropertyType.WholeNumber:
                    this.mHasMinValue = context.ReadBoolean("HasMinValue");
                    this.mHasMaxValue = context.ReadBoolean("HasMaxValue");
                    if (this.mHasMinValue)
                    {
                        this.mMinValue = context.ReadInt64("MinValue");
                    }
                    if (this.mHasMaxValue)
                    {
                        this.mMaxValueOrLength = context.ReadInt64("MaxValue");
                    }
                    return;

                case Ralbevio.LannoRex.Dna.CustomPropertyType.Text:
                    this.mMaxValueOrLength = context.ReadInt32("MaxLength");
                    return;
            }
        }
    }
}
