using Xamarin.Forms;
using Xamarin.Forms.Extended;
using AlveMex.App;
using AlveMex.App.PropertyControllers;

internal sealed class ToggleSwitchController : ViewController
{
	public ToggleSwitchController() : base(new ExtendedSwitch())
	{
		// Maps the element's "Foreground" to the switch's on colour, starting from the theme
		// accent.
		AddProperty("Foreground", new ColorPropertyController(Switch.OnColorProperty, Theme.AccentColor));
		AddProperty("IsChecked", new BooleanPropertyController(Switch.IsToggledProperty));

		// A toggle from the renderer is written to the variable IsChecked is bound to, as a
		// slider's value is.
		var control = (ExtendedSwitch)View;
		control.Checked += (s, e) => Properties["IsChecked"].SetVariable("true", true);
		control.Unchecked += (s, e) => Properties["IsChecked"].SetVariable("false", true);
	}
}
