using System;
using System.Globalization;
using System.Windows;

namespace AlveMex.Controls.WPF
{
	/// <summary>
	/// Value Converter
	/// Converts boolean to Visibility, inverted
	/// </summary>
	public class InverseBooleanToVisibilityHiddenConverter : System.Windows.Data.IValueConverter
	{
		/// <summary>
		/// Converts a boolean value to Visibility: true to Hidden, false to Visible.
		/// </summary>
		/// <param name="value">boolean false/true.</param>
		/// <param name="targetType">Can accept only Visibility type.</param>
		/// <param name="parameter">Optional parameter.</param>
		/// <param name="culture">Implementation culture</param>
		/// <returns>Visibility</returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// value must be a bool; null or other types make the unboxing cast throw. Hidden keeps
			// the layout space, unlike Collapsed.
			return (bool)value ? Visibility.Hidden : Visibility.Visible;
		}

		/// <summary>
		/// ConvertBack is not supported.
		/// </summary>
		/// <param name="value">n/a</param>
		/// <param name="targetType">n/a</param>
		/// <param name="parameter">n/a</param>
		/// <param name="culture">n/a</param>
		/// <returns>n/a</returns>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Only usable in one-way bindings.
			throw new NotSupportedException();
		}
	}
}
