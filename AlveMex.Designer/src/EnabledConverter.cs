using System;
using System.Globalization;
using System.Windows.Data;

/// <summary>True when the bound value equals the converter parameter (the group value an editor field belongs to).</summary>
sealed class EnabledConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return Equals(value, parameter) || (value != null && parameter != null && value.ToString() == parameter.ToString());
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
