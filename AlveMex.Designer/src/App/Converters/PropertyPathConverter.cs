using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace App.Converters
{
    /// <summary>
    /// A binding's PropertyPath as its path text, and typed text back as a PropertyPath (empty text
    /// clears the path).
    /// </summary>
    public sealed class PropertyPathConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as PropertyPath)?.Path ?? value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string path)
                return path.Length == 0 ? null : new PropertyPath(path);
            return value;
        }
    }
}
