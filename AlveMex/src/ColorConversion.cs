/*
 * Converts colors between hex strings, 0–255 integer RGB, 0–1 RGB doubles and HSV, where hue,
 * saturation and brightness all run from 0 to 1. The hex-to-HSV path parses channel bytes, scales
 * them to 0–1 and runs RgbToHsv. The HSV-to-hex path runs HsvToRgb, scales to bytes, truncates,
 * clamps and formats "#RRGGBB".
 */
using System;

internal static class ColorConversion
{
  public static void ParseHexRgb(string hex, out int r, out int g, out int b)
  {
    // Only the last six characters are read, so "#1A2B3C" and "1A2B3C" give the same result; a
    // string shorter than six characters makes Substring throw.
    r = byte.Parse(hex.Substring(hex.Length - 6, 2), System.Globalization.NumberStyles.HexNumber);
    g = byte.Parse(hex.Substring(hex.Length - 4, 2), System.Globalization.NumberStyles.HexNumber);
    b = byte.Parse(hex.Substring(hex.Length - 2, 2), System.Globalization.NumberStyles.HexNumber);
  }

  public static void ParseHexToDoubles(string hex, out double h, out double s, out double b)
  {
    int r, g, _b;

    ParseHexRgb(hex, out r, out g, out _b);

    RgbBytesToHsv(r, g, _b, out h, out s, out b);
  }

  public static string HsvToHex(double h, double s, double b)
  {
    int r, g, _b;

    HsvToRgbBytes(h, s, b, out r, out g, out _b);

    return RgbToHex(r, g, _b);
  }

  public static string RgbToHex(int r, int g, int b)
  {
    // X2 writes two uppercase hex digits per channel, so 10, 171, 255 becomes "#0AABFF".
    return string.Format("#{0}{1}{2}", r.ToString("X2"), g.ToString("X2"), b.ToString("X2"));
  }

  public static void RgbBytesToHsv(int ri, int gi, int bi, out double H, out double S, out double B)
  {
    double r = (double)ri / 255;
    double g = (double)gi / 255;
    double b = (double)bi / 255;

    RgbToHsv(r, g, b, out H, out S, out B);
  }

  public static void HsvToRgbBytes(double h, double s, double b, out int ri, out int gi, out int bi)
  {
    double r, g, _b;
    HsvToRgb(h, s, b, out r, out g, out _b);
    // The cast truncates rather than rounds, so 0.5 becomes 127, not 128.
    ri = clamp((int)(r * 255));
    gi = clamp((int)(g * 255));
    bi = clamp((int)(_b * 255));
  }

  public static void HsvToRgb(double H, double S, double B, out double r, out double g, out double b)
  {
    // this is not the b in RGB. 

    if(S == 0)
    {
      r = B;
      g = B;
      b = B;
      return;
    }

    // HSV contains values scaled from 0..1
    double h = H == 1 ? 0 : H * 6d;
    double floor = System.Math.Floor(h);
    double p = B * (1 - S);
    double q = B * (1 - S * (h - floor));
    double t = B * (1 - S * (1 - (h - floor)));

    if(floor == 0)
    {
      r = B;
      g = t;
      b = p;
      return;
    } else if(floor == 1)
    {
      r = q;
      g = B;
      b = p;
      return;
    } else if(floor == 2)
    {
      r = p;
      g = B;
      b = t;
      return;
    } else if(floor == 3)
    {
      r = p;
      g = q;
      b = B;
      return;
    } else if(floor == 4)
    {
      r = t;
      g = p;
      b = B;
      return;
    } else
    {
      r = B;
      g = p;
      b = q;
      return;
    }
  }

  public static void RgbToHsv(double r, double g, double b, out double H, out double S, out double L)
  {
    double max, min;

    min = Math.Min(r, Math.Min(g, b));
    max = Math.Max(r, Math.Max(g, b));
    double delta = max - min;

    L = max;
    if(delta == 0)
    {
      // This is a gray or void color
      H = 0;
      S = 0;
      return;
    }

    // Example: r=1, g=0.5, b=0 gives delta 1, deltaB≈0.667 and deltaG≈0.583. Red is the max, so
    // H≈0.083, which is 30° of 360, and S is 1.
    double deltaR = ((max - r) / 6 + delta / 2) / delta;
    double deltaG = ((max - g) / 6 + delta / 2) / delta;
    double deltaB = ((max - b) / 6 + delta / 2) / delta;

    S = delta / max;

    if(r == max)
    {
      H = deltaB - deltaG;
    } else if(g == max)
    {
      H = (1d / 3d) + deltaR - deltaB;
    } else
    {
      H = (2d / 3d) + deltaG - deltaR;
    }

    // The branch offsets can push hue just outside 0–1, so it is wrapped back.
    if(H < 0d)
    {
      H += 1d;
    }
    if(H > 1d)
    {
      H -= 1d;
    }
  }

  /// <summary>
  /// Keeps a scaled channel within 0–255 for RgbToHex.
  /// </summary>
  static int clamp(int a)
  {
    if(a < 0)
      return 0;
    if(a > 255)
      return 255;
    return a;
  }
}
