/*
 * Adapts WPF BitmapImage objects to the app's image-manager interface: a stream decodes into a
 * BitmapImage, which also serves as its own native image.
 */
using AlveMex.App;
using AlveMex.Forms.Platform.WPF;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

sealed class BitmapImageManager : IImageManager
{
    public BitmapImageManager()
    {
    }

    public void DisposeNativeImage(object image)
    {
    }

    public void DisposeNativeBitmap(object bitmap)
    {
        // Objects that are not a BitmapImage are ignored.
        if (bitmap is BitmapImage bitmapImage)
        {
            bitmapImage.Dispose();
        }
    }

    public object GetNativeImage(object bitmap)
    {
        return bitmap;
    }

    public Task<object> GetNativeBitmap(Stream stream)
    {
        var bitmapImage = new BitmapImage();

        bitmapImage.BeginInit();
        bitmapImage.StreamSource = stream;
        // OnLoad decodes the whole image during EndInit, so the stream can be closed afterwards.
        bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
        bitmapImage.EndInit();

        return Task.FromResult<object>(bitmapImage);
    }

    public object CloneBitmap(object native)
    {
        var bitmapImage = (BitmapImage)native;
        return bitmapImage.Clone();
    }
}
