/*
 * Caches drawables for file and asset images at two levels: decoded Bitmaps keyed by asset flag
 * and path, and BitmapDrawables keyed by the image source itself. GetDrawable checks the drawable
 * cache, then the bitmap cache, decoding only on a miss; ClearCache disposes and empties both.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;

using Xamarin.Forms.Extended;

namespace AlveMex.Forms.Platform.Android {
    public static class ImageManager {
        private static readonly Dictionary<ExtendedFileImageSource, BitmapDrawable> _drawableCache = new();
        /// <summary>
        /// Keyed by asset flag and path so image sources naming the same file share one Bitmap,
        /// each getting its own drawable.
        /// </summary>
        private static readonly Dictionary<Tuple<bool, string>, Bitmap> _bitmapCache = new();

        public static void ClearCache() {
            // Drawables are disposed first, then the bitmaps they wrap are recycled and disposed.
            foreach (var drawable in _drawableCache.Values) {
                drawable?.Dispose();
            }

            _drawableCache.Clear();

            foreach (var bitmap in _bitmapCache.Values) {
                bitmap?.Recycle();
                bitmap?.Dispose();
            }

            _bitmapCache.Clear();
        }

        public static Drawable GetDrawable(ExtendedFileImageSource imageSource) {
            if (imageSource == null || imageSource.IsEmpty) {
                return null;
            }

            // Lookup relies on ExtendedFileImageSource's own equality and hash code.
            if (_drawableCache.TryGetValue(imageSource, out var drawable)) {
                return drawable;
            }

            var bitmapKey = new Tuple<bool, string>(imageSource.IsAsset, imageSource.Path);
            if (!_bitmapCache.TryGetValue(bitmapKey, out var bitmap)) {
                bitmap = ConvertImageSourceToBitmap(imageSource);
                // A failed decode is stored as null too, so that path is not decoded again until
                // ClearCache and GetDrawable returns null for it.
                _bitmapCache[bitmapKey] = bitmap;
            }

            if (bitmap != null) {
                drawable = new BitmapDrawable(Application.Context.Resources, bitmap);
                _drawableCache[imageSource] = drawable;
                return drawable;
            }

            return null;
        }

        private static Bitmap ConvertImageSourceToBitmap(ExtendedFileImageSource imageSource) {
            try {
                if (imageSource.IsAsset) {
                    // Assets are opened through the AssetManager by relative path; anything else
                    // is read as a file system path.
                    using (var stream = Application.Context.Assets.Open(imageSource.Path)) {
                        return BitmapFactory.DecodeStream(stream);
                    }
                } else {
                    using (var stream = File.OpenRead(imageSource.Path)) {
                        return BitmapFactory.DecodeStream(stream);
                    }
                }
            } catch {
                // Any failure to open or decode yields null instead of an exception.
                return null;
            }
        }
    }
}
