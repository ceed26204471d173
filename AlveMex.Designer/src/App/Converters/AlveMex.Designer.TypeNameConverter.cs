/*
 * Turns a bound value into the short name of its runtime type, for example "String" for a string
 * or "List`1" for a List<int>; null passes through, and converting back is refused.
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
using AlveMex.Data;

namespace App.Converters {
    public sealed class TypeNameConverter : System.Windows.Data.IValueConverter {
        public TypeNameConverter() {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // Checking for null first avoids the NullReferenceException that GetType would raise
            // on a null value.
            if (value == null) {
                return null;
            }
            return value.GetType().Name;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
