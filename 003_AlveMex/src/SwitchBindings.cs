using Xamarin.Forms;
using Xamarin.Forms.Extended;

internal sealed class SwitchBindings : BindableRenderer
{
	public SwitchBindings() : base(new ExtendedSwitch())
	{
		// Maps the element's "Foreground" to the switch's on colour, starting from the theme
		// accent.
		AddAssociation("Foreground", new ColorBinding(Switch.OnColorProperty, Theme.AccentColor));
		AddAssociation("IsChecked", new BoolStringConverter(Switch.IsToggledProperty));
	}
}
