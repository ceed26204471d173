/*
 * A binding converter that upper-cases string values and hands any other value, including null,
 * back unchanged. It works one way only, since ConvertBack always returns null.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.TextFormatting;

namespace App.Converters {
    /// <summary>
    /// Converts a string to upper case.
    /// </summary>
    public sealed class UpperCaseConverter : System.Windows.Data.IValueConverter {
        #region IValueConverter Members

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if(value != null && value is string) {
                // ToUpper follows the thread's current culture rather than the culture argument,
                // so under Turkish culture "i" becomes "İ".
                return ((string)value).ToUpper();
            }

            else {
                // A non-string such as the int 5 comes back as the same object.
                return value;
            }
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // A TwoWay binding would write null back to its source.
            return null;
        }

        #endregion
    }
}
