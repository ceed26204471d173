/*
 * Renders font glyph icons into white bitmaps and caches the resulting drawables per
 * FontIconSource in a static dictionary shared by every caller. GetDrawable returns null for a
 * null or empty source, returns the cached entry on a hit (including a cached null), and otherwise
 * draws the glyph and caches the result. ClearCache recycles the cached bitmaps and disposes the
 * drawables, so drawables handed out earlier must not be drawn after that call.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using System.Collections.Generic;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Platform.Android;
using Style = Android.Graphics.Paint.Style;

namespace AlveMex.Forms.Platform.Android
{
    public static class FontImageManager
    {
        /// <summary>
        /// The key is the source alone, not the size. The first size requested for a source decides
        /// the size returned by later calls, until ClearCache runs.
        /// </summary>
        static readonly Dictionary<FontIconSource, BitmapDrawable> _drawableCache = new Dictionary<FontIconSource, BitmapDrawable>();

        public static void ClearCache()
        {
            foreach (var value in _drawableCache.Values)
            {
                // Recycle frees the bitmap's pixel memory before the drawable wrapping it is
                // disposed.
                value?.Bitmap?.Recycle();
                value?.Dispose();
            }
            _drawableCache.Clear();
        }

        public static global::Android.Graphics.Drawables.Drawable GetDrawable(FontIconSource imageSource, float size, Context context)
        {
            if (imageSource == null || imageSource.IsEmpty)
            {
                return null;
            }

            //set cache
            if (_drawableCache.TryGetValue(imageSource, out var drawable))
            {
                return drawable;
            }

            var bitmap = ConvertImageSourceToBitmap(imageSource, size, context);

            //bitmap failed to convert so we can not get the drawable
            drawable = bitmap is not null
                ? new BitmapDrawable(Application.Context.Resources, bitmap)
                : null;

            // A failed conversion is cached as null too, so that source is not retried until
            // ClearCache runs.
            _drawableCache[imageSource] = drawable;

            return drawable;
        }

        static Bitmap ConvertImageSourceToBitmap(FontIconSource fontsource, float size, Context context)
        {
            try
            {
                //create paint object with default values
                var textPaint = new Paint()
                {
                    TextSize = TypedValue.ApplyDimension(ComplexUnitType.Sp, size, context.Resources.DisplayMetrics),
                    Color = Color.White,
                    TextAlign = Paint.Align.Left,
                    AntiAlias = true
                };

                //set text font
#pragma warning disable CA1416
                textPaint.SetTypeface(fontsource.FontFamily.ToTypeFace());
#pragma warning restore CA1416

                //measure calculations
                var length = (int)(textPaint.MeasureText(fontsource.Glyph) + 0.5f);
                // Ascent() is negative (above the baseline), so it is negated. Descent is then
                // added to get the full height. For example, ascent −33.2 and descent 8.6 give a
                // baseline of 33 and a bitmap height of 42.
                var ascent = (int)(-textPaint.Ascent() + 0.5f);
                var descent = (int)(ascent + textPaint.Descent() + 0.5f);

                //create bitmap and canvas
                var image = Bitmap.CreateBitmap(length, descent, Bitmap.Config.Argb8888);

                var canvas = new Canvas(image);

                //draw text
                canvas.DrawText(fontsource.Glyph, 0, ascent, textPaint);

                return image;
            }
            catch
            {
                // Any failure while measuring, creating the bitmap or drawing gives null, and
                // GetDrawable caches that null.
                return null;
            }
        }
    }
}
