using System.Threading.Tasks;
using AlveMex.App.PropertyControllers;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace AlveMex.App
{
    /// <summary>
    /// Wraps an ExtendedImageButton: the button of an image (ImageButton of the page model), with
    /// the border, check and repeat settings of ButtonController.
    /// </summary>
    internal sealed class ImageButtonController : ViewController
    {
        public ImageButtonController()
            : base(new ExtendedImageButton())
        {
            ExtendedImageButton button = (ExtendedImageButton)View;
            // Each repeat fires through RaiseClicked, so repeats reach the Clicked event.
            button.RepeatFunction = RaiseClicked;

            this.AddProperty("Image", new ImageSourcePropertyController(ExtendedImageButton.SourceProperty));
            this.AddProperty("Stretch", new ImageStretchPropertyController(ImageButton.AspectProperty));
            // "Foreground" tints the image.
            this.AddProperty("Foreground", new ColorPropertyController(ExtendedImageButton.ImageColorProperty, Color.Default));
            this.AddProperty("Border", new ColorPropertyController(ImageButton.BorderColorProperty, Color.Transparent));
            this.AddProperty("BorderThickness", new ScaledDoublePropertyController(ImageButton.BorderWidthProperty, 0d));
            this.AddProperty("CornerRadius", new ScaledIntPropertyController(ImageButton.CornerRadiusProperty, 0));
            this.AddProperty("IsChecked", new BooleanPropertyController(ExtendedImageButton.IsCheckedProperty));
            this.AddProperty("IsPressed", new BooleanPropertyController(ImageButton.IsPressedProperty));
            this.AddProperty("ButtonType", new ButtonTypePropertyController(ExtendedImageButton.ButtonTypeProperty));
            this.AddProperty("RepeatInterval", new IntegerPropertyController(ExtendedImageButton.RepeatIntervalProperty));
            this.AddProperty("Padding", new ThicknessPropertyController(ImageButton.PaddingProperty));
        }

        private Task RaiseClicked()
        {
            return Triggers.RunEvents("Clicked");
        }
    }
}
