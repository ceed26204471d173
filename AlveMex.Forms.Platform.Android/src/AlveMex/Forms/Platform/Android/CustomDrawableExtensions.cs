/*
 * Tints a drawable with one colour in SrcIn mode, so the colour replaces the pixel colours while
 * the drawable's alpha shape is kept.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Xamarin.Forms.Platform.Android;

namespace AlveMex.Forms.Platform.Android
{
    public static class CustomDrawableExtensions
    {
        public static void SetColorFilterSrcIn(this Drawable drawable, global::Android.Graphics.Color color)
        {
            drawable.SetColorFilter(color, FilterMode.SrcIn);
        }
    }
}
