/*
 * Turns the font settings of an IExtendedFontElement into an Android Typeface and caches the
 * result. The default combination returns Typeface.Default. Other combinations are looked up in a
 * static dictionary keyed by family, style and weight. On a miss, the typeface is built from an
 * asset file, a named family or a system sans-serif variant, and then stored.
 */
using System;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AlveMex.Forms.Platform.Android
{
    static class FontExtensions
    {
        static Typeface s_defaultTypeface;

        /// <summary>
        /// Shared by all callers and never cleared, so each distinct combination of family, style
        /// and weight creates its typeface only once.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<Tuple<string, FontStyle, FontWeight>, Typeface> Typefaces = new System.Collections.Generic.Dictionary<Tuple<string, FontStyle, FontWeight>, Typeface>();

        static bool IsDefault(this IExtendedFontElement self) =>
            self.FontFamily == null && self.FontStyle == Xamarin.Forms.FontStyle.Normal && self.FontWeight == FontWeight.Regular;

        /// <summary>
        /// Asset fonts are written as a file name, a '#', and a font name, such as
        /// "Icons.ttf#Icons".
        /// </summary>
        static bool IsAssetFontFamily(string name) => name.Contains(".ttf#") || name.Contains(".otf#");

        internal static Typeface ToTypeface(this IExtendedFontElement self)
        {
            if (IsDefault(self))
                return s_defaultTypeface ?? (s_defaultTypeface = Typeface.Default);

            var myRunKey = new Tuple<string, FontStyle, FontWeight>(self.FontFamily, self.FontStyle, self.FontWeight);

            Typeface typeface;

            if (Typefaces.TryGetValue(myRunKey, out typeface))
                return typeface;

            // Reached for an empty-string family, which IsDefault does not treat as default
            // because it tests only for null.
            if (string.IsNullOrEmpty(self.FontFamily))
            {
                typeface = ToTypeface(self.FontStyle, self.FontWeight);
            }
            else if (IsAssetFontFamily(self.FontFamily))
            {
                typeface = Typeface.CreateFromAsset(global::Android.App.Application.Context.Assets, FontNameToFontFile(self.FontFamily));
            }
            else
            {
                typeface = ToTypeface(self.FontFamily, self.FontStyle, self.FontWeight);
            }

            return Typefaces[myRunKey] = typeface;
        }

        /// <summary>
        /// Weight picks a sans-serif variant, except Bold, which keeps plain sans-serif and changes
        /// the style instead. Example: Semibold italic gives sans-serif-medium with Italic. Weights
        /// without a case keep sans-serif.
        /// </summary>
        static Typeface ToTypeface(FontStyle fontStyle, FontWeight fontWeight)
        {
            var typefaceName = "sans-serif";
            var typefaceStyle = fontStyle == FontStyle.Italic ? TypefaceStyle.Italic : TypefaceStyle.Normal;
            switch (fontWeight)
            {
                case FontWeight.Thin:
                    typefaceName = "sans-serif-thin";
                    break;
                case FontWeight.Ultralight:
                    typefaceName = "sans-serif-light";
                    break;
                case FontWeight.Regular:
                    typefaceName = "sans-serif";
                    break;
                case FontWeight.Medium:
                case FontWeight.Semibold:
                    typefaceName = "sans-serif-medium";
                    break;
                case FontWeight.Bold:
                    typefaceName = "sans-serif";
                    typefaceStyle = fontStyle == FontStyle.Italic ? TypefaceStyle.BoldItalic : TypefaceStyle.Bold;
                    break;
                case FontWeight.Heavy:
                    typefaceName = "sans-serif-black";
                    break;
            }

            return Typeface.Create(typefaceName, typefaceStyle);
        }

        /// <summary>
        /// Only Bold and Italic affect the style here; other weights create the family at its
        /// normal weight.
        /// </summary>
        static Typeface ToTypeface(string fontFamily, FontStyle fontStyle, FontWeight fontWeight)
        {
            var typefaceStyle = TypefaceStyle.Normal;

            if (fontWeight == FontWeight.Bold && fontStyle == FontStyle.Italic)
            {
                typefaceStyle = TypefaceStyle.BoldItalic;
            }
            else if (fontWeight == FontWeight.Bold)
            {
                typefaceStyle = TypefaceStyle.Bold;
            }
            else if (fontStyle == FontStyle.Italic)
            {
                typefaceStyle = TypefaceStyle.Italic;
            }

            return Typeface.Create(fontFamily, typefaceStyle);
        }

        /// <summary>
        /// Returns the part before the first '#', so "Icons.ttf#Icons" gives "Icons.ttf".
        /// ToTypeface calls this only after IsAssetFontFamily has found a '#'.
        /// </summary>
        static string FontNameToFontFile(string fontFamily)
        {
            var index = fontFamily.IndexOf('#');

            if (index >= 0)
            {
                return fontFamily.Substring(0, index);
            }

            throw new InvalidOperationException("Can't parse the fontFamily " + fontFamily);
        }
    }
}
