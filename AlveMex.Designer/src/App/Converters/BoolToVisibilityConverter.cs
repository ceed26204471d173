/*
 * Inverted bool-to-Visibility converter for WPF bindings: true gives Collapsed and false gives
 * Visible, and ConvertBack returns true only for Collapsed. A null or non-bool value makes the
 * cast throw.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace App.Converters
{
    public sealed class BoolToVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((bool)value) ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((Visibility)value) == Visibility.Collapsed;
        }

        #endregion
    }
}
