/*
 * Converts a bool binding value to Visible or Collapsed, and a converter parameter of "!" inverts
 * the result; ConvertBack throws, so only source-to-target conversion works.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Converters
{
    public class BooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or non-bool value throws InvalidCastException here.
            bool visible = (bool)value;

            if (parameter != null)
            {
                if (parameter.ToString() == "!")
                {
                    visible = !visible;
                }
            }
            
            if (visible)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
