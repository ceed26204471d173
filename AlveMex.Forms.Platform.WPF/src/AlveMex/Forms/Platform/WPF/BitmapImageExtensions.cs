/*
 * Exposes clearing a BitmapImage's UriSource as a Dispose extension method, so the image drops its
 * reference to its source.
 */
using System.Windows.Media.Imaging;

namespace AlveMex.Forms.Platform.WPF
{
    public static class BitmapImageExtensions
    {
        public static void Dispose(this BitmapImage bitmapImage)
        {
            bitmapImage.UriSource = null;
        }
    }
}
