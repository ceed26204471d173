/*
 * Maps between the data-layer MobileOS enum and the WPF platform MobileOS enum in both binding
 * directions, pairing seven named values one to one. Unknown pairs with None. Input that matches
 * no pair falls back to None going forward and to Unknown going back.
 */
using System;
using System.Globalization;
using System.Windows.Data;


namespace App.Converters
{
	public sealed class MobileOSConverter : IValueConverter
	{
		public MobileOSConverter()
		{
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The type check also rejects null, so null goes straight to the None fallback.
			if (value is AlveMex.Data.MobileOS)
			{
				if ((AlveMex.Data.MobileOS)value == (AlveMex.Data.MobileOS.iOS))
					return AlveMex.Forms.Platform.WPF.MobileOS.iOS;

				if ((AlveMex.Data.MobileOS)value == (AlveMex.Data.MobileOS.Android))
					return AlveMex.Forms.Platform.WPF.MobileOS.Android;

				// Data-side Unknown corresponds to WPF-side None, and ConvertBack maps None back
				// to Unknown, so this pair round-trips.
				if ((AlveMex.Data.MobileOS)value == (AlveMex.Data.MobileOS.Unknown))
					return AlveMex.Forms.Platform.WPF.MobileOS.None;

				if ((AlveMex.Data.MobileOS)value == (AlveMex.Data.MobileOS.macOS))
					return AlveMex.Forms.Platform.WPF.MobileOS.macOS;

				if ((AlveMex.Data.MobileOS)value == (AlveMex.Data.MobileOS.MacCatalyst))
					return AlveMex.Forms.Platform.WPF.MobileOS.MacCatalyst;

				if ((AlveMex.Data.MobileOS)value == (AlveMex.Data.MobileOS.watchOS))
					return AlveMex.Forms.Platform.WPF.MobileOS.watchOS;

				if ((AlveMex.Data.MobileOS)value == (AlveMex.Data.MobileOS.tvOS))
					return AlveMex.Forms.Platform.WPF.MobileOS.tvOS;
			}

			// Reached for null, for values of other types, and for any enum value matching none of
			// the seven checks, such as a number cast to the enum.
			return AlveMex.Forms.Platform.WPF.MobileOS.None;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is AlveMex.Forms.Platform.WPF.MobileOS)
			{
				if ((AlveMex.Forms.Platform.WPF.MobileOS)value == (AlveMex.Forms.Platform.WPF.MobileOS.iOS))
					return AlveMex.Data.MobileOS.iOS;

				if ((AlveMex.Forms.Platform.WPF.MobileOS)value == (AlveMex.Forms.Platform.WPF.MobileOS.Android))
					return AlveMex.Data.MobileOS.Android;

				if ((AlveMex.Forms.Platform.WPF.MobileOS)value == (AlveMex.Forms.Platform.WPF.MobileOS.None))
					return AlveMex.Data.MobileOS.Unknown;

				if ((AlveMex.Forms.Platform.WPF.MobileOS)value == (AlveMex.Forms.Platform.WPF.MobileOS.macOS))
					return AlveMex.Data.MobileOS.macOS;

				if ((AlveMex.Forms.Platform.WPF.MobileOS)value == (AlveMex.Forms.Platform.WPF.MobileOS.MacCatalyst))
					return AlveMex.Data.MobileOS.MacCatalyst;

				if ((AlveMex.Forms.Platform.WPF.MobileOS)value == (AlveMex.Forms.Platform.WPF.MobileOS.watchOS))
					return AlveMex.Data.MobileOS.watchOS;

				if ((AlveMex.Forms.Platform.WPF.MobileOS)value == (AlveMex.Forms.Platform.WPF.MobileOS.tvOS))
					return AlveMex.Data.MobileOS.tvOS;
			}

			// Mirrors the forward fallback, so unmatched or non-enum input, including null,
			// becomes Unknown.
			return AlveMex.Data.MobileOS.Unknown;
		}
	}
}
