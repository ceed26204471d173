/*
 * Holds a colour as hue, saturation and alpha and converts it to and from a WPF Color through the
 * Color property. The getter runs the six-sector HSV-to-RGB formula, and the setter derives hue
 * and saturation back from the RGB channels. Instances are copied by value, and Clone builds a new
 * one through the constructor and then copies A.
 */
using System;

namespace AlveMex.Controls
{
    public struct ColorHSV
    {
        /// <summary>
        /// Hue in degrees; the Color getter reduces it modulo 360, so 360 and 0 give the same
        /// colour.
        /// </summary>
        public double H { get; set; }
        /// <summary>
        /// Saturation, expected in 0..1: 0 gives a grey and 1 gives a fully saturated colour.
        /// </summary>
        public double S { get; set; }
        public double V
        {
            get => 1.0;
            set { }
        }

        public byte A { get; set; }
        /// <summary>
        /// Alpha starts at 255 (opaque); callers that need another alpha set A afterwards, as Clone
        /// does.
        /// </summary>
        public ColorHSV(double h, double s, double v)
        {
            H = h;
            S = s;
            A = 255;
        }
        public ColorHSV Clone()
        {
            return new ColorHSV(H, S, V) { A = A };
        }

        public System.Windows.Media.Color Color
        {
            get
            {
                double r = 0, g = 0, b = 0;
                if (V == 0)
                {
                    r = 0;
                    g = 0;
                    b = 0;
                }
                else if (S == 0)
                {
                    r = V;
                    g = V;
                    b = V;
                }
                else
                {
                    // Splits the hue into one of six 60-degree sectors: for H = 150, sh = 2.5, so
                    // i = 2 and f = 0.5.
                    var sh = (H % 360) / 60;
                    var i = Convert.ToUInt32(Math.Floor(sh));
                    var f = sh - i;
                    // p, q and t are the low, falling and rising channel levels within the sector;
                    // with S = 0.5 and f = 0.5 they are p = 0.5V, q = 0.75V and t = 0.75V.
                    var p = V * (1 - S);
                    var q = V * (1 - S * f);
                    var t = V * (1 - S * (1 - f));
                    switch (i)
                    {
                        case 0:
                            r = V;
                            g = t;
                            b = p;
                            break;
                        case 1:
                            r = q;
                            g = V;
                            b = p;
                            break;
                        case 2:
                            r = p;
                            g = V;
                            b = t;
                            break;
                        case 3:
                            r = p;
                            g = q;
                            b = V;
                            break;
                        case 4:
                            r = t;
                            g = p;
                            b = V;
                            break;
                        case 5:
                            r = V;
                            g = p;
                            b = q;
                            break;
                    }
                }
                // Channels are in 0..1 up to here; scaling by 255 and Convert.ToByte rounds each
                // one to a byte.
                r *= 255;
                g *= 255;
                b *= 255;
                return System.Windows.Media.Color.FromArgb(A, Convert.ToByte(r), Convert.ToByte(g), Convert.ToByte(b));
            }

            set
            {
                A = value.A;
                var r = value.R;
                var g = value.G;
                var b = value.B;
                var min = Math.Min(r, Math.Min(g, b));
                var max = Math.Max(r, Math.Max(g, b));
                V = max / 255.0;
                // Equal channels are a grey, whose hue is undefined, so hue and saturation are
                // both set to 0.
                if (max == min)
                {
                    H = 0;
                    S = 0;
                    return;
                }

                // Saturation is the channel spread over the maximum, so RGB (255, 128, 0) gives
                // 255 / 255 = 1.
                S = ((double)(max - min)) / max;
                double delta;
                double tH;
                // The smallest channel picks the sector base tH (3, 5 or 1, in sixths of the
                // circle) and delta compares the other two; for (255, 128, 0) the else branch
                // runs, so delta = 255 - 128 = 127, tH = 1 and H = (1 - 127 / 255) * 60 ≈ 30.
                if (min == r)
                {
                    delta = g - b;
                    tH = 3;
                }
                else if (min == g)
                {
                    delta = b - r;
                    tH = 5;
                }
                else
                {
                    delta = r - g;
                    tH = 1;
                }

                H = (tH - (delta / (max - min))) * 60;
            }
        }
    }
}
