/*
 * Connects a color temperature picker element to a native WPF picker control. On attach and on
 * each Temperature change, the element's value is pushed into the control; when the control raises
 * ColorChanged, its value is copied back to the element and announced. _temperature holds the last
 * value read from the control. That lets OnElementPropertyChanged skip the echo raised when
 * OnColorChanged writes the same value into Element.Temperature.
 */
using System.ComponentModel;
using AlveMex.Controls.WPF;
using System.Windows;
using System.Windows.Controls;
using Media = System.Windows.Media;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Platform.WPF;
using WColorTemperaturePicker = AlveMex.Controls.WPF.ColorTemperaturePicker;

[assembly: ExportRenderer(typeof(Xamarin.Forms.Extended.ColorTemperaturePicker), typeof(ColorTemperaturePickerRenderer))]

internal sealed class ColorTemperaturePickerRenderer : ViewRenderer<Xamarin.Forms.Extended.ColorTemperaturePicker, WColorTemperaturePicker>
{
    private int _temperature;

    public override Xamarin.Forms.SizeRequest GetDesiredSize(double widthConstraint, double heightConstraint)
    {
        // With an unbounded width or height, an empty SizeRequest (zero size) is returned instead
        // of asking the base renderer to measure.
        if (double.IsInfinity(widthConstraint) || double.IsInfinity(heightConstraint))
            return new Xamarin.Forms.SizeRequest();

        return base.GetDesiredSize(widthConstraint, heightConstraint);
    }

    protected override void OnElementChanged(Xamarin.Forms.Platform.WPF.ElementChangedEventArgs<Xamarin.Forms.Extended.ColorTemperaturePicker> e)
    {
        base.OnElementChanged(e);
        if (e.NewElement != null)
        {
            // The native picker is created and hooked up only once, so attaching another element
            // reuses the same control and event subscription.
            if (Control == null)
            {
                var slider = new WColorTemperaturePicker();
                slider.ColorChanged += this.OnColorChanged;
                SetNativeControl(slider);
            }
            Control.Temperature = Element.Temperature;
        }
    }

    void OnColorChanged(object sender, System.EventArgs e)
    {
        // The value is stored before Element.Temperature is set, so the property-changed callback
        // that this assignment raises finds it equal to _temperature and does not write it back.
        _temperature = Control.Temperature;
        Element.Temperature = _temperature;
        Element.SendTemperatureChangedByRenderer();
    }

    protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        base.OnElementPropertyChanged(sender, e);
        // Only a Temperature change that differs from the last value read from the control is
        // pushed down.
        if (e.PropertyName == Xamarin.Forms.Extended.ColorTemperaturePicker.TemperatureProperty.PropertyName && Element.Temperature != _temperature)
        {
            Control.Temperature = Element.Temperature;
        }
    }
}
