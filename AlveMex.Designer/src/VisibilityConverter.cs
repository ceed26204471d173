/*
 * Collapses an element when the bound value equals the converter parameter and shows it otherwise.
 * Equals is used, so a boxed 3 does not match the string "3" that XAML passes.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

public sealed class VisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value.Equals(parameter) ? Visibility.Collapsed : Visibility.Visible;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
