using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace AlveMex.Forms.Platform.WPF
{
	/// <summary>
	/// Returns true if the item bound to the given element is the last item in the ItemsControl
	/// </summary>
	public class IsLastItemInContainerConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The bound value must be the item container itself, since the cast throws for
			// anything else.
			var d = (DependencyObject)value;

			// Get the parent ItemsControl:
			var owningControl = ItemsControl.ItemsControlFromItemContainer(d);

			// Get the index of the container within its ItemsControl:
			if (owningControl != null)
			{
				// An element that is not a generated container gives -1.
				int index = owningControl.ItemContainerGenerator.IndexFromContainer(d);

				// For example, with 3 items, only index 2 returns true.
				return index == owningControl.Items.Count - 1;
			}

			// Couldn't do the conversion:
			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
			throw new NotImplementedException();
	}
}
