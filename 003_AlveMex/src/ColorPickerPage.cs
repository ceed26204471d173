using Xamarin.Forms;
using Xamarin.Forms.Extended;

internal sealed class ColorPickerPage : BindableRenderer
{
	public ColorPickerPage() : base(new ColorPicker())
	{

		// The picker's Color property is exposed to bindings under the name "Color".
		SetPropertyHandler("Color", new ColorPropertyBinding(ColorPicker.ColorProperty));

        this.ColorPickerControl.ColorChangedByRenderer += (s, args) =>
        {
            // Pushes picker edits back to the bound property as an RGB hex string.
            Properties()["Color"].SetValue(ColorExtensions.ToRgbHex(this.ColorPickerControl.Color), true);
        };
	}

    private ColorPicker ColorPickerControl => (ColorPicker)((ElementHost)this).GetControl();
}
