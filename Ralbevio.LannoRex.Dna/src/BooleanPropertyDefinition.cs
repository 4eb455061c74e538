/*
 * Implements the yes/no kind of custom property: its values are bools that default to false, every
 * value passes validation, and values are saved as XML boolean text. The static helpers hold the
 * logic so it can be used without an instance, and the overrides only forward to them.
 */
using System;
using System.Xml;
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna
{
	[BindingFacade(true)]
	public class BooleanPropertyDefinition : CustomPropertyDefinition
	{
		internal BooleanPropertyDefinition(Project project, bool creatingNew) : base(project, creatingNew)
		{
		}

		public override CustomPropertyType PropertyType
		{
			get { return CustomPropertyType.Boolean; }
		}

		public override Type PropertyValueType
		{
			get { return PropertyValueTypeHelper; }
		}

		internal static Type PropertyValueTypeHelper
		{
			get { return typeof(bool); }
		}

		public override object DefaultValue
		{
			get { return DefaultValueHelper; }
		}

		internal static bool DefaultValueHelper
		{
			get { return false; }
		}

		internal override string ValidateValue(object value)
		{
			return null;
		}

		public override int CompareValues(object value1, object value2)
		{
			return CompareValuesHelper(value1, value2);
		}

		/// <summary>
		/// Any value that is not a bool, null included, sorts before every bool and is equal to any
		/// other non-bool. For example, (null, true) gives -1, (true, null) gives 1, and (false,
		/// true) gives -1 through bool.CompareTo.
		/// </summary>
		internal static int CompareValuesHelper(object value1, object value2)
		{
			bool isBoolean1 = value1 is bool;
			bool isBoolean2 = value2 is bool;
			if (isBoolean1 == false)
			{
				if (isBoolean2 == false)
					return 0;
				else
					return -1;
			}
			else if (isBoolean2 == false)
			{
				return 1;
			}

			return ((bool)value1).CompareTo((bool)value2);
		}

		internal override void SaveCore(IDnaSerializationContext context)
		{
			// Nothing to do.
		}

		internal override void LoadCore(IDnaDeserializationContext context)
		{
			// Nothing to do.
		}

		public override string SerializeValue(object value)
		{
			// The cast throws on any value that is not a bool, including null.
			return XmlConvert.ToString((bool)value);
		}

		public override object DeserializeValue(string serializedValue)
		{
			return DeserializeValueHelper(serializedValue);
		}

		internal static object DeserializeValueHelper(string serializedValue)
		{
			return XmlConvert.ToBoolean(serializedValue);
		}
	}
}
