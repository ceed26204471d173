using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace AlveMex.Forms.Platform.WPF
{
    public class BorderClipConverter : IMultiValueConverter
    {
        /// <summary>
        /// Expects width, height and CornerRadius in that order; any other input yields UnsetValue
        /// so the binding falls back.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Verify the correct number of parameters were passed
            if (values.Length == 3 && values[0] is double width && values[1] is double height && values[2] is CornerRadius cornerRadius)
            {
                // Don't bother processing an invalid size
                if (width < double.Epsilon || height < double.Epsilon)
                    return Geometry.Empty;

                // Build a clipping region using the CornerRadius object's top-left radius
                var geometry = new RectangleGeometry(new Rect(0, 0, width, height), cornerRadius.TopLeft, cornerRadius.TopLeft);
                // Frozen so the geometry can be shared and needs no change tracking.
                geometry.Freeze();
                return geometry;
            }
            return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
