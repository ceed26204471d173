using AlveMex.App.PropertyControllers;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace AlveMex.App
{
    /// <summary>
    /// An image of the project, stretched as Stretch says.
    /// </summary>
    internal sealed class ImageController : ViewController
    {
        public ImageController() : base(new ExtendedImage())
        {
            AddProperty("Image", new ImageSourcePropertyController(ExtendedImage.SourceProperty));
            AddProperty("Stretch", new ImageStretchPropertyController(ExtendedImage.AspectProperty));
        }
    }
}
