/*
 * Converts a value to a boolean and returns the double 1.0 for true and 0.0 for false, or the
 * reverse when IsInverted(true) has been called; conversion back is not supported.
 */
using System;
using System.Windows.Data;

namespace App.Converters
{
    public sealed class InvertBoolConverter : IValueConverter
    {
        private bool isInverted;

        public bool IsInverted()
        {
            return isInverted;
        }

        public void IsInverted(bool value)
        {
            isInverted = value;
        }

        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // System.Convert.ToBoolean throws for values it cannot convert, such as a non-boolean
            // string, and yields false for null.
            var flag = System.Convert.ToBoolean(value);
            if (IsInverted())
            {
                return flag ? 0.0 : 1.0;
            }

            return flag ? 1.0 : 0.0;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The converter is one-way, so any two-way binding that writes back through it throws
            // here.
            throw new NotSupportedException();
        }
    }
}
