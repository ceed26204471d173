/*
 * Bridges a cross-platform ColorPicker element to a native WPF picker in both directions. Native
 * color changes are written to the element and announced, while element Color changes are pushed
 * to the native control unless they equal the color just written back, which stops the echo.
 */
using AlveMex.Controls;
using System.ComponentModel;
using System.Windows.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Platform.WPF;

[assembly: ExportRenderer(typeof(ColorPicker), typeof(ColorPickerRenderer))]

internal sealed class ColorPickerRenderer : ViewRenderer<ColorPicker, AlveMex.Controls.WPF.ColorPicker>
{
    /// <summary>
    /// Color last copied from the native control, used to skip the property change that this copy
    /// triggers.
    /// </summary>
    private Xamarin.Forms.Color _lastUsedColor;

    public ColorPickerRenderer() { }

    public override SizeRequest GetDesiredSize(double widthConstraint, double heightConstraint)
    {
        // Unbounded measurements return an empty size instead of asking the native control.
        if (double.IsInfinity(widthConstraint) || double.IsInfinity(heightConstraint))
            return new SizeRequest();

        return base.GetDesiredSize(widthConstraint, heightConstraint);
    }

    protected override void OnElementChanged(Xamarin.Forms.Platform.WPF.ElementChangedEventArgs<ColorPicker> e)
    {
        base.OnElementChanged(e);

        if(e.NewElement != null)
        {
            // The native control is created and subscribed only once; a later element reuses it
            // and only has its color refreshed.
            if (Control == null)
            {
                AlveMex.Controls.WPF.ColorPicker setcolor = new();
                setcolor.ColorChanged += DM_ColorChanged;

                SetNativeControl(setcolor);
            }
            SetControlHue();
        }
    }

    private void DM_ColorChanged(object sender, System.EventArgs e)
    {
        _lastUsedColor = Control.ColorHSV.Color.ToFormsColor();
        Element.Color = _lastUsedColor;

        Element.SendColorChangedByRenderer();
    }

    protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        base.OnElementPropertyChanged(sender, e);

        if (e.PropertyName == ColorPicker.ColorProperty.PropertyName)
        {
            if (Element.Color != _lastUsedColor)
            {
                SetControlHue();
            }
        }
    }

    private void SetControlHue()
    {
        Control.ColorHSV = new ColorHSV { Color = Element.Color.ToWindowsColor() };
    }
}
