/*
 * Identity value converter that returns the value unchanged in both directions, for bindings that
 * need a converter object. The static Instance lets callers share one converter.
 */
using System;
using System.Windows.Data;

namespace App.Converters
{
    public sealed class PassThroughConverter : IValueConverter
    {
        public PassThroughConverter() { }
        public static readonly PassThroughConverter Instance = new PassThroughConverter();

        public object Convert(object value, Type target, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type target, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
