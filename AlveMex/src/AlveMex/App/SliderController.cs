using AlveMex.App.PropertyControllers;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace AlveMex.App
{
    /// <summary>
    /// A slider; Minimum, Maximum and Value are passed as written (the slider applies Format), and
    /// a value the user sets is written to the bound variable.
    /// </summary>
    internal sealed class SliderController : ViewController
    {
        private ExtendedSlider Control => (ExtendedSlider)View;

        public SliderController() : base(new ExtendedSlider())
        {
            AddProperty("Minimum", new ObjectPropertyController(ExtendedSlider.FormattedMinimumProperty));
            AddProperty("Maximum", new ObjectPropertyController(ExtendedSlider.FormattedMaximumProperty));
            AddProperty("Value", new ObjectPropertyController(ExtendedSlider.FormattedValueProperty));
            AddProperty("Format", new StringPropertyController(ExtendedSlider.FormatProperty));
            AddProperty("Foreground", new ColorPropertyController(ExtendedSlider.ForegroundColorProperty, Theme.AccentColor));
            AddProperty("ThumbSize", new ScaledDoublePropertyController(ExtendedSlider.ThumbSizeProperty));

            Control.ValueChangedByRenderer += (s, e) =>
            {
                Properties["Value"].SetVariable(Control.FormattedValue?.ToString(), true);
            };
        }
    }
}
