/*
 * Turns a future DateTime bound in the UI into relative wording such as "Tomorrow" or "3 months
 * from now". Convert measures the seconds between the value and the current UTC time and picks the
 * first threshold entry whose key is larger. That entry's formatter then builds the text from the
 * same TimeSpan. ConvertBack throws, so bindings using this converter must be one-way.
 */
namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Converters
{
    using System;
    using System.Windows.Data;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    ///   Converts a future <see cref="DateTime" /> to a friendly relative time string, e.g "Tomorrow".
    /// </summary>
    public class FutureRelativeDateTimeConverter : IValueConverter
    {
        /// <summary>
        /// Unit sizes in seconds; a year is fixed at 365 days.
        /// </summary>
        private const int Minute = 60;
        private const int Hour = 60 * Minute;
        private const int Day = 24 * Hour;
        private const int Year = 365 * Day;


        /// <summary>
        /// Keys are upper bounds in seconds, in ascending order, and each formatter covers the span
        /// below its key and at or above the previous key. long.MaxValue closes the table so First
        /// always finds a match. Month and year counts divide whole days by 30 and 365, so 100 days
        /// gives (int)100/30 = 3 and "3 months from now".
        /// </summary>
        private readonly Dictionary<long, Func<TimeSpan, string>> thresholds = new Dictionary<long, Func<TimeSpan, string>>
        {
            {2, (t) => "A second from now"},
            {1 * Minute, (t) => String.Format("{0} seconds from now", (int) t.TotalSeconds)},
            {2 * Minute, (t) => "A minute from now"},
            {1 * Hour, (t) => String.Format("{0} minutes from now", (int) t.TotalMinutes)},
            {2 * Hour, (t) => "An hour from now"},
            {1 * Day, (t) => String.Format("{0} hours from now", (int) t.TotalHours)},
            {2 * Day, (t) => "Tomorrow"},
            {30 * Day, (t) => String.Format("{0} days from now", (int) t.TotalDays)},
            {60 * Day, (t) => "Next month"},
            {1 * Year, (t) => String.Format("{0} months from now", (int) t.TotalDays/30)},
            {2 * Year, (t) => "Next year"},
            {long.MaxValue, (t) => String.Format("{0} years from now", (int) t.TotalDays/365)}
            };


        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // The value must be a boxed DateTime: another type throws InvalidCastException and
            // null throws NullReferenceException.
            var dateTime = (DateTime) value;
            // Converting to UTC first lets a local or unspecified DateTime be compared with
            // UtcNow; a positive difference means the date lies ahead.
            var difference = dateTime.ToUniversalTime() - DateTime.UtcNow;
            
            // Example: 5 hours ahead is 18000 seconds, which is not below any key up to 2 * Hour
            // but is below 1 * Day, giving "5 hours from now". A past date has a negative
            // difference, which is below 2, so it reads "A second from now".
            return thresholds.First(t => difference.TotalSeconds < t.Key).Value(difference);
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
