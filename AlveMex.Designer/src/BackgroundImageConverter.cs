using System;
using System.Globalization;
using System.Windows.Data;

/// <summary>
/// The background image from the pages that can set one, most specific first: the first page
/// that names an image wins.
/// </summary>
public sealed class BackgroundImageConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        foreach (var value in values)
        {
            if (value is string image && image.Length > 0)
                return image;
        }
        return null;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
