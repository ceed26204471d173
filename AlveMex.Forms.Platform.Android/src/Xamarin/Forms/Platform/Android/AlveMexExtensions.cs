/*
 * Extension methods that map cross-platform font and alignment values onto Android widget
 * settings. Font attributes become a Typeface style. The two alignment enums, LayoutAlignment and
 * TextAlignment, are each mapped to TextView gravity and to ImageView scale types. Every method is
 * stateless and works on its own, writing straight to the view it extends.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace Xamarin.Forms.Platform.Android
{
    static class AlveMexExtensions
    {
        /// <summary>
        /// The switch matches the exact value, so only Bold, Italic, or both flags together select
        /// a style. Every other value, including None, gives Normal.
        /// </summary>
        public static TypefaceStyle ToTypefaceStyle(this FontAttributes attributes)
        {
            switch (attributes)
            {
                case FontAttributes.Bold | FontAttributes.Italic:
                    return TypefaceStyle.BoldItalic;

                case FontAttributes.Italic:
                    return TypefaceStyle.Italic;

                case FontAttributes.Bold:
                    return TypefaceStyle.Bold;

                default:
                    return TypefaceStyle.Normal;
            }
        }

        /// <summary>
        /// Start maps to Left or Top, and End maps to Right or Bottom. Any other value, such as
        /// Center or Fill, centres on that axis. For example, (Start, End) yields Left | Bottom.
        /// Left and Right are absolute gravities, so they are not mirrored for right-to-left text.
        /// </summary>
        public static void UpdateGravity(this TextView view, LayoutAlignment horizontalTextAlignment, LayoutAlignment verticalTextAlignment)
        {
            GravityFlags horizontalAlignment = GravityFlags.CenterHorizontal;

            if (horizontalTextAlignment == LayoutAlignment.Start)
                horizontalAlignment = GravityFlags.Left;
            else if (horizontalTextAlignment == LayoutAlignment.End)
                horizontalAlignment = GravityFlags.Right;

            GravityFlags verticalAlignment = GravityFlags.CenterVertical;

            if (verticalTextAlignment == LayoutAlignment.Start)
                verticalAlignment = GravityFlags.Top;
            else if (verticalTextAlignment == LayoutAlignment.End)
                verticalAlignment = GravityFlags.Bottom;

            // The two axes are combined into one value that replaces the view's whole previous
            // gravity.
            view.Gravity = horizontalAlignment | verticalAlignment;
        }
        
        
        /// <summary>
        /// This is the same mapping as the LayoutAlignment overload, applied to TextAlignment
        /// values.
        /// </summary>
        public static void UpdateGravity(this TextView view, TextAlignment horizontalTextAlignment, TextAlignment verticalTextAlignment)
        {
            GravityFlags horizontalAlignment = GravityFlags.CenterHorizontal;

            if (horizontalTextAlignment == TextAlignment.Start)
                horizontalAlignment = GravityFlags.Left;
            else if (horizontalTextAlignment == TextAlignment.End)
                horizontalAlignment = GravityFlags.Right;

            GravityFlags verticalAlignment = GravityFlags.CenterVertical;

            if (verticalTextAlignment == TextAlignment.Start)
                verticalAlignment = GravityFlags.Top;
            else if (verticalTextAlignment == TextAlignment.End)
                verticalAlignment = GravityFlags.Bottom;

            view.Gravity = horizontalAlignment | verticalAlignment;
        }
        
        /// <summary>
        /// Only the horizontal alignment is used: Start, Center and End select FitStart, FitCenter
        /// and FitEnd. Any value not matched leaves the view's current scale type unchanged.
        /// </summary>
        public static void SetScaleType(this ImageView view, TextAlignment horizontalTextAlignment)
        {
            switch (horizontalTextAlignment)
            {
                case TextAlignment.Start:
                    view.SetScaleType(ImageView.ScaleType.FitStart);
                    break;
                case TextAlignment.Center:
                    view.SetScaleType(ImageView.ScaleType.FitCenter);
                    break;
                case TextAlignment.End:
                    view.SetScaleType(ImageView.ScaleType.FitEnd);
                    break;
            }
        }
        
        /// <summary>
        /// LayoutAlignment also has Fill, which no case matches, so Fill leaves the existing scale
        /// type in place rather than choosing a fit.
        /// </summary>
        public static void SetScaleType(this ImageView view, LayoutAlignment horizontalTextAlignment)
        {
            switch (horizontalTextAlignment)
            {
                case LayoutAlignment.Start:
                    view.SetScaleType(ImageView.ScaleType.FitStart);
                    break;
                case LayoutAlignment.Center:
                    view.SetScaleType(ImageView.ScaleType.FitCenter);
                    break;
                case LayoutAlignment.End:
                    view.SetScaleType(ImageView.ScaleType.FitEnd);
                    break;
            }
        }
    }
}
