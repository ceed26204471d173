using System.Globalization;

namespace AlveMex.App
{
    /// <summary>
    /// Numbers in page markup are written with the invariant culture ("1.5").
    /// </summary>
    internal static class XamlConverters
    {
        public static double ConvertStringToDouble(string value)
        {
            return double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public static int ConvertStringToInteger(string value)
        {
            return int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        public static string ConvertDoubleToString(double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
