using AlveMex.App.PropertyControllers;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace AlveMex.App
{
    /// <summary>
    /// An icon of the icon font or an image of the project.
    /// </summary>
    internal sealed class IconElementController : ViewController
    {
        public IconElementController() : base(new IconAndTextControl())
        {
            AddProperty("Icon", new IconPropertyController(IconAndTextControl.IconProperty));
            AddProperty("IconSize", new IconSizePropertyController(IconAndTextControl.IconSizeProperty));
            AddProperty("Foreground", new ColorPropertyController(IconAndTextControl.TextColorProperty, Theme.ForegroundColor));
            AddProperty("ShowAsMonochrome", new BooleanPropertyController(IconAndTextControl.ShowIconAsMonochromeProperty));
        }
    }
}
