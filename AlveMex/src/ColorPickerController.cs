using Xamarin.Forms;
using Xamarin.Forms.Extended;
using AlveMex.App;
using AlveMex.App.Extensions;
using AlveMex.App.PropertyControllers;

internal sealed class ColorPickerController : ViewController
{
	public ColorPickerController() : this(new ColorPicker())
	{
	}

	// A ColorWheel is a ColorPicker drawn as a wheel.
	public ColorPickerController(ColorPicker picker) : base(picker)
	{

		// The picker's Color property is exposed to bindings under the name "Color".
		AddProperty("Color", new ColorRgbPropertyController(ColorPicker.ColorProperty));

        this.ColorPickerControl.ColorChangedByRenderer += (s, args) =>
        {
            // Pushes picker edits back to the bound property as an RGB hex string.
            Properties["Color"].SetVariable(this.ColorPickerControl.Color.ToRGBHexString(), true);
        };
	}

    private ColorPicker ColorPickerControl => (ColorPicker)View;
}
