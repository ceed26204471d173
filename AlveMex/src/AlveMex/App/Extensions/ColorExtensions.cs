/*
 * Formats a Xamarin.Forms color, whose channels are fractions, as uppercase hex strings, either
 * with alpha or RGB only.
 */
using Xamarin.Forms;

namespace AlveMex.App.Extensions
{
    internal static class ColorExtensions
    {
        internal static string ToHexString(this Color color)
        {
            var red = (int)(color.R * 255);
            var green = (int)(color.G * 255);
            var blue = (int)(color.B * 255);
            var alpha = (int)(color.A * 255);
            // Alpha comes first and the int cast truncates, so opaque red gives #FFFF0000.
            var hex = $"#{alpha:X2}{red:X2}{green:X2}{blue:X2}";

            return hex;
        }
        internal static string ToRGBHexString(this Color color)
        {
            // Omits alpha, giving a seven-character string such as #FF0000.
            return $"#{((byte)(color.R * 255)):X2}{((byte)(color.G * 255)):X2}{((byte)(color.B * 255)):X2}";
        }
    }
}
