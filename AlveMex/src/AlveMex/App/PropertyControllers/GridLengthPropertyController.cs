/*
 * Converts grid row and column sizes between GridLength and text such as "Auto", "*", "2.5*" or
 * "100".
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace AlveMex.App.PropertyControllers
{
	class GridLengthPropertyController : PropertyControllerBase
	{
		public GridLengthPropertyController(BindableProperty property) : base(property, true)
		{
		}

		protected override object ConvertBack(object value)
		{
			return ConvertGridLengthToBasicType((GridLength)value);
		}

		protected override object Convert(object value)
		{
			return ConvertToGridLength(value?.ToString());
		}

		private static object ConvertGridLengthToBasicType(GridLength value)
		{
			switch (value.GridUnitType)
			{
				case GridUnitType.Absolute:
					return value.Value;
				case GridUnitType.Auto:
					return "Auto";
				case GridUnitType.Star:
					// A star value of 1 becomes "*" and 2.5 becomes "2.5*" in invariant
					// formatting, while Absolute returns the raw double rather than text.
					return value.Value == 1 ? "*" : value.Value.ToString(CultureInfo.InvariantCulture) + "*";
				default:
					return "*";
			}
		}

		private static GridLength ConvertToGridLength(string value)
		{
			// Null and "*" both mean one star. "2.5*" gives 2.5 star, "Auto" gives Auto, and "100"
			// gives 100 absolute.
			if (value == null || value == "*")
				return new GridLength(1, GridUnitType.Star);

			if (value.EndsWith("*"))
			{
				return new GridLength(ConvertGridLengthStringToDouble(value.TrimEnd('*')), GridUnitType.Star);
			}

			if (value == "Auto")
			{
				return new GridLength(1, GridUnitType.Auto);
			}

			return new GridLength(ConvertGridLengthStringToDouble(value), GridUnitType.Absolute);
		}

		private static double ConvertGridLengthStringToDouble(string value)
		{
			if (
				double.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture,
							   out var result))
				return result;

			// Unparsable numbers become 1, so "abc*" is one star and "abc" is 1 absolute.
			return 1;
		}
	}
}
