/*
 * Turns objects carrying an icon string into an image source for binding, caching one image per
 * provider and rebuilding it only when that provider's Icon string differs from the cached one;
 * other values pass through unchanged.
 */
using AlveMex.Data;
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

internal sealed class IconConverter : IValueConverter
{
    private readonly Dictionary<INameAndIcon, Tuple<string, ImageSource>> _providerToIconMapping;
    public IconConverter()
    {
        _providerToIconMapping = new Dictionary<INameAndIcon, Tuple<string, ImageSource>>();
    }
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is INameAndIcon provider)
        {
            if (!_providerToIconMapping.TryGetValue(provider, out Tuple<string, ImageSource> tuple) || tuple.Item1 != provider.Icon)
            {
                _providerToIconMapping[provider] = tuple = new Tuple<string, ImageSource>(provider.Icon, IconCodec.GetImageSource(provider.Icon));
            }

            return tuple.Item2;
        }

        return value;
    }

    /// <summary>
    /// One-way only: binding a value back throws.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
