/*
 * Maps a bound string to Visibility so that an element shows only when the string has text; it
 * works one way only, because ConvertBack throws.
 */
namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    ///   Converts a string to the empty or not-empty target value.
    /// </summary>
    public class StringLengthToVisibilityConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        /// <summary>
        /// Converts the string to the empty or nonEmpty values.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // Non-string values become null through the as cast, so a bound number such as 42
            // collapses the element just as null or an empty string does; whitespace-only text
            // still counts as visible.
            bool isVisible = !string.IsNullOrEmpty(value as string);

            return isVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Convert back.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }

        #endregion
    }
}
