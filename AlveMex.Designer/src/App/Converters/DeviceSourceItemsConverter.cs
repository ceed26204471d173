using System;
using System.Globalization;
using System.Windows.Data;
using AlveMex.Data;

namespace App.Converters
{
	/// <summary>
	/// One-way converter that gives a device source's tree children: its devices, then its
	/// variables. Both lists stay live, so added or removed items show at once.
	/// </summary>
	public sealed class DeviceSourceItemsConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var source = value as BaseDeviceSource;
			if (source == null)
				return null;

			return new CompositeCollection
			{
				new CollectionContainer { Collection = source.Devices },
				new CollectionContainer { Collection = source.Variables }
			};
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
