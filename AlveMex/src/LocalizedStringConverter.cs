/*
 * Binding converter that replaces a string with its result from Translations.Get and passes any
 * other value, null included, through unchanged; converting back always throws
 * NotSupportedException.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

internal sealed class LocalizedStringConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        string text = value as string;
        if (text != null)
        {
            return AlveMex.Data.Translations.Translations.Get(text);
        }

        return value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
