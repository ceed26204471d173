using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using AlveMex.Data;

/// <summary>
/// Decides a bar setting (app bar, status bar, navigation bar, safe area) from the pages that can
/// hold it, most specific first: the first True or False wins, Inherit passes on to the next page.
/// When every page inherits, the bound property keeps its default value.
/// </summary>
public sealed class VisibilityConverter2 : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        foreach (var value in values)
        {
            if (value is BarVisible barVisible && barVisible != BarVisible.Inherit)
                return barVisible == BarVisible.True;
        }
        return DependencyProperty.UnsetValue;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        // The pages are only read; the designer changes them through the property grid.
        throw new NotSupportedException();
    }
}
