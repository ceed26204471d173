/*
 * Formats a Xamarin.Forms Color as an uppercase hex string, either #AARRGGBB with alpha first or
 * #RRGGBB without alpha.
 */
using Xamarin.Forms;

/// <summary>
/// Color extensions.
/// </summary>
static class ColorExtensions
{
    internal static string ToArgbHex (this Color self)
    {
		// Each channel is scaled by 255 and truncated: 0.5 gives 127.5, cut to 127 and written 7F.
		int r = (int) (self.R * 255);
		int g = (int) (self.G * 255);
		int b = (int) (self.B * 255);
		int a = (int) (self.A * 255);
		return $"#{a:X2}{r:X2}{g:X2}{b:X2}";
    }

    internal static string ToRgbHex (this Color self)
    {
		return "#" + ((byte)(self.R * 255)).ToString ("X2") +
				((byte)(self.G * 255)).ToString ("X2") +
				((byte)(self.B * 255)).ToString("X2");
    }
}
