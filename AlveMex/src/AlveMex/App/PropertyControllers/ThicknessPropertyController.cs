/*
 * Converts between comma-separated text and a Xamarin.Forms Thickness, applying the app's Scale in
 * both directions. Convert reads each side with XamlConverters.ConvertStringToDouble and
 * multiplies it by App.Current.Scale. ConvertBack writes all four sides with the invariant
 * culture, so the separator stays a comma on any device. Empty or null text gives TargetNullValue
 * instead of being parsed.
 */
namespace AlveMex.App.PropertyControllers
{
    using System;
    using System.Globalization;
    using Xamarin.Forms;

    internal class ThicknessPropertyController : PropertyControllerBase
    {
        public ThicknessPropertyController(BindableProperty property)
            : base(property, true)
        {
        }

        protected override object ConvertBack(object value)
        {
            var t = (Thickness)value;

            // Writes the stored sides divided by the app scale, like the other scaled controllers.
            var scale = AlveMex.App.App.Current.Scale;
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", t.Left / scale, t.Top / scale, t.Right / scale, t.Bottom / scale);
        }

        protected override object Convert(object value)
        {
            string strValue = (string)value;

            if (!String.IsNullOrEmpty(strValue))
            {
                string[] sides = strValue.Split(',');

                // One value applies to all four sides, and two values mean horizontal then
                // vertical, expanded into Thickness's Left, Top, Right, Bottom order. For example,
                // with a Scale of 2, "5,10" becomes Thickness(10, 20, 10, 20).
                if (sides.Length == 1)
                {
                    sides = new string[] { sides[0], sides[0], sides[0], sides[0] };
                }
                else if (sides.Length == 2)
                {
                    sides = new string[] { sides[0], sides[1], sides[0], sides[1] };
                }

                double[] convertedValues = new double[4];

                for (int i = 0; i < sides.Length; i++)
                {
                    var d = XamlConverters.ConvertStringToDouble(sides[i]);

                    convertedValues[i] = d * AlveMex.App.App.Current.Scale;
                }

                return new Thickness(convertedValues[0], convertedValues[1], convertedValues[2], convertedValues[3]);
            }
            else
            {
                return (Thickness)this.TargetNullValue;
            }
        }
    }
}
