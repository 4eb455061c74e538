/*
 * Shows an enum value by its display name: the Description of a DescriptionAttribute (such as a
 * ResourceDescriptionAttribute) on the member, else the resource named "<EnumType>_<Member>"
 * (for example ImportColumnFilterOperator_AtLeast), else the member name itself.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Data;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI.Converters
{
	public class EnumDisplayNameConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				return String.Empty;
			}
			Type type = value.GetType();
			string name = value.ToString();
			if (!type.IsEnum)
			{
				return name;
			}

			FieldInfo field = type.GetField(name, BindingFlags.Public | BindingFlags.Static);
			if (field != null)
			{
				DescriptionAttribute[] descriptions = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
				if (descriptions.Length > 0 && !String.IsNullOrEmpty(descriptions[0].Description))
				{
					return descriptions[0].Description;
				}
			}

			string text = Resources.ResourceManager.GetString(type.Name + "_" + name, culture);
			return String.IsNullOrEmpty(text) ? name : text;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
