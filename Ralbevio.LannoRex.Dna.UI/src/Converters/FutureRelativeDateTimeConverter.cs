/*
 * Phrases a coming point in time relative to today: "Today at 5:00 PM", "Tomorrow at 9:30 AM",
 * "In 5 days" or "On 12/24/2026". The parameter "lower" starts the phrase with a small letter so
 * it can stand inside a sentence.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.UI.Converters
{
	public class FutureRelativeDateTimeConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is DateTimeOffset))
			{
				return String.Empty;
			}
			DateTime local = ((DateTimeOffset)value).LocalDateTime;
			int days = (local.Date - DateTime.Today).Days;
			string text;
			if (days <= 0)
				text = String.Format(culture, "Today at {0:t}", local);
			else if (days == 1)
				text = String.Format(culture, "Tomorrow at {0:t}", local);
			else if (days < 7)
				text = String.Format(culture, "In {0} days", days);
			else
				text = String.Format(culture, "On {0:d}", local);

			if (String.Equals(parameter as string, "lower", StringComparison.OrdinalIgnoreCase))
				text = Char.ToLower(text[0], culture) + text.Substring(1);
			return text;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
