/*
 * Converts a WPF Color into a new SolidColorBrush for binding, and converts a SolidColorBrush back
 * into its Color; any other value passes through unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;
namespace App.Converters
{
	public sealed class ColorToBrushConverter : IValueConverter
	{
		public ColorToBrushConverter()
		{
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is System.Windows.Media.Color)
				return new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)value);

			// Input that is not a Color, including null, is returned as is.
			return value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is System.Windows.Media.SolidColorBrush)
				return ((System.Windows.Media.SolidColorBrush)value).Color;

			return value;
		}
	}
}
