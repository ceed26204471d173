/*
 * Renders ExtendedSwitch as a BindableToggleButton. The element's IsToggled and OnColor are copied
 * to IsOn and Foreground when it attaches and whenever either property changes. A toggle made by
 * the user is written back to the element's IsToggled.
 */
using System.ComponentModel;
using Xamarin.Forms.Platform.WPF;

[assembly: ExportRenderer(typeof(Xamarin.Forms.Extended.ExtendedSwitch), typeof(SwitchRenderer))]

internal sealed class SwitchRenderer : ViewRenderer<Xamarin.Forms.Extended.ExtendedSwitch, BindableToggleButton>
{
	/// <summary>
	/// Defaults to true, so gestures on the switch are kept from bubbling to parents.
	/// </summary>
	bool _preventGestureBubbling = true;

	public SwitchRenderer()
	{
	}

	protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Extended.ExtendedSwitch> e)
	{
		base.OnElementChanged(e);
		if (e.NewElement != null)
		{
			if (Control == null)
			{
				var toggle = new BindableToggleButton();
				toggle.Toggled += OnControlToggled;

				SetNativeControl(toggle);
			}

			// ExtendedSwitch is read through the base Switch properties.
			Control.Foreground = ((Xamarin.Forms.Switch)Element).OnColor.ToBrush();
			Control.IsOn = ((Xamarin.Forms.Switch)Element).IsToggled;
		}
	}

	protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		base.OnElementPropertyChanged(sender, e);

		if (e.PropertyName == Xamarin.Forms.Switch.IsToggledProperty.PropertyName)
		{
			Control.IsOn = ((Xamarin.Forms.Switch)Element).IsToggled;
		}
		else if (e.PropertyName == Xamarin.Forms.Switch.OnColorProperty.PropertyName)
		{
			Control.Foreground = ((Xamarin.Forms.Switch)Element).OnColor.ToBrush();
		}
	}

	protected override bool PreventGestureBubbling
	{
		get { return _preventGestureBubbling; }
		set { _preventGestureBubbling = value; }
	}

	/// <summary>
	/// The write back raises IsToggled's property change, which sets IsOn to the value it already
	/// holds.
	/// </summary>
	void OnControlToggled(object sender, System.Windows.RoutedEventArgs args)
	{
		((Xamarin.Forms.IElementController)Element).SetValueFromRenderer(Xamarin.Forms.Switch.IsToggledProperty, Control.IsOn);
	}
}
