/*
 * Turns a boolean binding value into a grid row or column size: true gives one star share of the
 * free space, false collapses the row or column to zero pixels, and converting back is refused.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;
using System.Globalization;

namespace App.Converters {
    public sealed class BoolToGridLengthConverter : System.Windows.Data.IValueConverter {
        public BoolToGridLengthConverter() {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // System.Convert.ToBoolean accepts the strings "True" and "False" and treats any
            // nonzero number as true; null gives false and so a zero size, while other strings
            // throw FormatException.
            if (System.Convert.ToBoolean(value)) {
                return new GridLength(1.0, GridUnitType.Star);
            }
            return new GridLength(0.0, GridUnitType.Pixel);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            // The converter works one way only, so a two-way binding that tries to write a size
            // back gets NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
