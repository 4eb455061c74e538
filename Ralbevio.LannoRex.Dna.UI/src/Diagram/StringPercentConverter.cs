/*
 * Converts between fractions and percent text for an Actipro editor. A stored value of 0.25 shows
 * as 25 percent with DecimalPlaces digits in the current culture. Typed text such as "25%" or "25"
 * reads back as 0.25.
 */
using System;
using ActiproSoftware.Windows.Controls.Editors.Primitives;
using System.Globalization;
using System.Windows;


namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	internal class StringPercentConverter : IStringValueConverter<Double?>
	{
		public int DecimalPlaces
		{
			get;
			set;
		}

		#region IStringValueConverter<double?> Members

		public bool CanConvertFromString(string text)
		{
			Double value;
			return tryParse(text, out value);
		}

		public bool CanConvertToString(double? value)
		{
			return true;
		}

		/// <summary>
		/// Text that cannot be parsed yields 0, not null; callers should check CanConvertFromString
		/// first.
		/// </summary>
		public double? ConvertFromString(string text)
		{
			Double value;
			tryParse(text, out value);
			return value;
		}

		public string ConvertToString(double? value)
		{
			// A null value is shown as zero percent.
			value = value ?? 0.0;

			return ((Double)value).ToString("P" + this.DecimalPlaces.ToString(System.Globalization.CultureInfo.InvariantCulture), CultureInfo.CurrentCulture);
		}

		private static Boolean tryParse(String text, out Double value)
		{
			// The culture's percent sign is removed so that only the number is left for
			// Double.TryParse.
			text = text.Replace(CultureInfo.CurrentCulture.NumberFormat.PercentSymbol, "");

			Double newVal;
			Boolean success = Double.TryParse(text, System.Globalization.NumberStyles.Any, CultureInfo.CurrentCulture, out newVal);

			if (success == false) {
				value = 0.0;
				return false;
			}

			// The typed number is a percentage, so 25 is stored as 0.25.
			value = newVal / 100.0;
			return true;
		}

		#endregion
	}
}
