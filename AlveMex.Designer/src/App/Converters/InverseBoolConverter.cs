/*
 * Negates boolean binding values in both directions, so a bound flag can drive its opposite; any
 * value that is not a bool, including null, passes through unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace App.Converters
{
    public sealed class InverseBoolConverter : IValueConverter
    {
        public InverseBoolConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is bool))
                return value;
            return !(bool) value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Negation is its own inverse, so converting back simply reuses Convert.
            return Convert(value, targetType, parameter, culture);
        }
    }
}
