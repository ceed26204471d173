/*
 * Android implementation of IImageManager. The object parameters and results are Android Bitmap or
 * Drawable instances behind the shared interface: bitmaps are decoded, copied, wrapped as
 * BitmapDrawable, and freed here.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using AlveMex.App;
using Android.Graphics;

namespace Xamarin.Forms
{
    internal class ImageService : IImageManager
    {
        public object CloneBitmap(object bitmap)
        {
            var nativeBitmap = (global::Android.Graphics.Bitmap)bitmap;
            // Copies with the source's config and mutable set to true, so the clone can be changed
            // on its own; a non-Bitmap argument throws InvalidCastException.
            return nativeBitmap.Copy(nativeBitmap.GetConfig(), true);
        }

        public void DisposeNativeBitmap(object bitmap)
        {
            // Objects that are not Bitmaps are ignored; Recycle frees the pixel memory before
            // Dispose releases the managed peer.
            if (bitmap is global::Android.Graphics.Bitmap nativeBitmap)
            {
                nativeBitmap.Recycle();
                nativeBitmap.Dispose();
            }
        }

        public void DisposeNativeImage(object image)
        {
            if (image is global::Android.Graphics.Drawables.Drawable nativeDrawable)
            {
                nativeDrawable.Dispose();
            }
        }

        public async Task<object> GetNativeBitmap(Stream stream)
        {
            var nativeBitmap = await global::Android.Graphics.BitmapFactory.DecodeStreamAsync(stream);

            // DecodeStreamAsync returns null when the data cannot be decoded, and that case
            // becomes an exception.
            return nativeBitmap ?? throw new System.Exception("Failed to decode bitmap from stream.");
        }

        public object GetNativeImage(object bitmap)
        {
            // A non-Bitmap argument becomes null through the as cast and is handed to
            // BitmapDrawable as null.
            return new global::Android.Graphics.Drawables.BitmapDrawable(global::Android.App.Application.Context.Resources, bitmap as global::Android.Graphics.Bitmap);
        }
    }
}
