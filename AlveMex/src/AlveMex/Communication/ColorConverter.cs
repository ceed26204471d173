/*
 * Converts colors between hex strings, 0–255 RGB integers and HSV doubles, with hue, saturation
 * and value each in the 0–1 range. The integer methods scale by 255 and delegate to the double
 * overloads, which do the math; HexToHsv and HsvToHex chain these steps.
 */
namespace AlveMex.Communication
{
    using System;
    internal static class ColorConverter
    {
        /// <summary>
        /// Reads only the last six characters as RR, GG and BB pairs, so a leading '#' is ignored;
        /// strings shorter than six characters throw.
        /// </summary>
        public static void HexToRgb(string hex, out int r, out int g, out int b)
        {
            r = Byte.Parse(hex.Substring(hex.Length - 6, 2), System.Globalization.NumberStyles.HexNumber);
            g = Byte.Parse(hex.Substring(hex.Length - 4, 2), System.Globalization.NumberStyles.HexNumber);
            b = Byte.Parse(hex.Substring(hex.Length - 2, 2), System.Globalization.NumberStyles.HexNumber);
        }

        public static void HexToHsv(string hex, out double h, out double s, out double v)
        {
            int r, g, b;
            HexToRgb(hex, out r, out g, out b);
            RGBtoHSV(r, g, b, out h, out s, out v);
        }

        public static string HsvToHex(double h, double S, double V)
        {
            int btemp, g, b;
            HSVtoRGB(h, S, V, out btemp, out g, out b);

            return RGBToHex(btemp, g, b);
        }

        public static string RGBToHex(int red, int green, int blue)
        {
            // X2 gives two uppercase hex digits per channel, e.g. (255, 128, 0) gives "#FF8000".
            return string.Format("#{0}{1}{2}", red.ToString("X2"), green.ToString("X2"), blue.ToString("X2"));
        }

        public static void RGBtoHSV(int r, int g, int b, out double h, out double s, out double v)
        {
            var rd = r / 255.0;
            var gd = g / 255.0;
            var bd = b / 255.0;
            RGBtoHSV(rd, gd, bd, out h, out s, out v);
        }

        public static void HSVtoRGB(double h, double s, double v, out int r, out int g, out int b)
        {
            double rd, gd, bd;
            HSVtoRGB(h, s, v, out rd, out gd, out bd);

            // Truncates rather than rounds, and Clamp keeps each channel within 0–255.
            r = Clamp((int)(rd * 255));
            g = Clamp((int)(gd * 255));
            b = Clamp((int)(bd * 255));
        }

        public static void HSVtoRGB(double h, double s, double v, out double r, out double g, out double b)
        {
            // Zero saturation is a gray: every channel equals v and the hue is ignored.
            if (s == 0) { r = v; g = v; b = v; return; }

            // Hue 1 wraps to 0 so i stays within 0–5, one sector per sixth of the hue circle; e.g.
            // h=1/3, s=1, v=1 gives _h=2, i=2, f=0, p=1, q=0, so case 2 yields green (0, 1, 0).
            double _h = h == 1 ? 0 : h * 6;
            var i = (int)Math.Floor(_h);
            var f = v * (1 - s);
            var p = v * (1 - (s * (_h - i)));
            var q = v * (1 - (s * (1 - (_h - i))));

            switch (i)
            {
                case 0: r = v; g = q; b = f; break;
                case 1: r = p; g = v; b = f; break;
                case 2: r = f; g = v; b = q; break;
                case 3: r = f; g = p; b = v; break;
                case 4: r = q; g = f; b = v; break;
                default: r = v; g = f; b = p; break;
            }
        }

        public static void RGBtoHSV(double r, double g, double b, out double h, out double s, out double v)
        {
            var min = Math.Min(r, Math.Min(g, b));
            var max = Math.Max(r, Math.Max(g, b));

            var delta = max - min;
            v = max;

            // Equal channels are a gray, reported with hue and saturation 0.
            if (delta == 0)
            {
                h = 0; s = 0;
                return;
            }
            var deltaR = ((max - r) / 6 + (delta / 2)) / delta;
            var deltaG = ((max - g) / 6 + (delta / 2)) / delta;
            var deltaB = ((max - b) / 6 + (delta / 2)) / delta;
            s = delta / max;

            // Hue is measured from the largest channel; pure red (1,0,0) gives deltaG = deltaB =
            // 2/3 so h = 0, and pure green gives h = 1/3.
            if (r == max)
                h = deltaB - deltaG;
            else if (g == max)
                h = (1d / 3d) + deltaR - deltaB;
            else
                h = (2d / 3d) + deltaG - deltaR;

            // Wraps the hue back into 0–1.
            if (h < 0) h += 1;
            if (h > 1) h -= 1;
        }

        private static int Clamp(int i)
        {
            if (i < 0) return 0; if (i > 255) return 255; return i;
        }
    }
}
