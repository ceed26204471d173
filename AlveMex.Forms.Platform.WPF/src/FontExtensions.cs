/*
 * Extension helpers that put font settings onto WPF text elements and translate font style and
 * weight values into their WPF counterparts.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using Xamarin.Forms;

internal static class FontExtensions
{
    public static void SetFontFamily(this TextBlock tb, string fontFamily)
    {
        // A null or empty name leaves the current font family in place instead of replacing it.
        if (!String.IsNullOrEmpty(fontFamily))
        {
            tb.FontFamily = new FontFamily(fontFamily);
        }
    }

    /// <summary>
    /// Same rule as the TextBlock overload, for any Control.
    /// </summary>
    public static void SetFontFamily(this Control c, string fontFamily)
    {
        if (!String.IsNullOrEmpty(fontFamily))
        {
            c.FontFamily = new FontFamily(fontFamily);
        }
    }

    public static System.Windows.FontStyle ToWindowsFontStyle(this FontStyle fontStyle)
    {
        // Only Italic is carried over; every other style value becomes Normal.
        if (fontStyle == FontStyle.Italic)
        {
            return System.Windows.FontStyles.Italic;
        }
        return System.Windows.FontStyles.Normal;
    }

    public static System.Windows.FontWeight ToWindowsFontWeight(this Xamarin.Forms.FontWeight fontWeight)
    {
        // Regular maps to WPF Normal, and any weight not listed here also falls back to Normal.
        switch (fontWeight)
        {
            case Xamarin.Forms.FontWeight.Thin:
                return System.Windows.FontWeights.Thin;
            case Xamarin.Forms.FontWeight.Light:
                return System.Windows.FontWeights.Light;
            case Xamarin.Forms.FontWeight.Regular:
                return System.Windows.FontWeights.Normal;
            case Xamarin.Forms.FontWeight.Medium:
                return System.Windows.FontWeights.Medium;
            case Xamarin.Forms.FontWeight.Bold:
                return System.Windows.FontWeights.Bold;
            case Xamarin.Forms.FontWeight.Black:
                return System.Windows.FontWeights.Black;
            default:
                return System.Windows.FontWeights.Normal;
        }
    }
}
