/*
 * Renders an ExtendedSlider as a CustomSlider, built once and given a custom thumb when the
 * element has one. Minimum, maximum, value and foreground flow from the element to the control.
 * Native value changes are written back to the element's Value. Value-changed notifications are
 * sent when navigation keys are released, when pointer capture is lost, and on every change while
 * a press is active.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AlveMex.Controls.WPF;
using AlveMex.Forms.Platform.WPF;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Platform.WPF;
using PhoneSlider = Xamarin.Forms.Slider;
using NativeSlider = AlveMex.Controls.WPF.CustomSlider;

[assembly: ExportRenderer(typeof(ExtendedSlider), typeof(SliderRenderer))]

internal sealed class SliderRenderer : ViewRenderer<ExtendedSlider, NativeSlider>
{
    /// <summary>
    /// Set by the press handler and cleared on pointer capture loss; while it is set, each native
    /// value change also sends a notification.
    /// </summary>
    bool _keyPressed = false;
    /// <summary>
    /// True only while OnElementChanged copies the initial range and value, so those assignments
    /// are not written back to the element.
    /// </summary>
    bool _realized;
    
    protected override void OnElementChanged(ElementChangedEventArgs<ExtendedSlider> e)
    {
        base.OnElementChanged(e);
        if (e.NewElement != null)
        {
            _realized = true;
            if (Control == null)
            {
                NativeSlider slider;
                if (Element.Thumb != null)
                {
                    slider = new NativeSlider
                    {
                        CustomThumb = Element.Thumb.ToUri(),
                        ThumbSize = Element.ThumbSize
                    };
                }
                else
                {
                    slider = new NativeSlider();
                }
                slider.Orientation = Element.Orientation == SliderOrientation.Horizontal ? System.Windows.Controls.Orientation.Horizontal : System.Windows.Controls.Orientation.Vertical;
                slider.ValueChanged += SliderValueChanged;
                slider.KeyUp += SliderValueChanged;
                slider.PointerCaptureLost += OnPointerCaptureLost;
                slider.PointerPressed += SliderValueChanged;
                SetNativeControl(slider);
            }
            Control.Foreground = Element.ForegroundColor.ToBrush();
            Control.Minimum = Element.Minimum;
            Control.Maximum = Element.Maximum;
            Control.Value = Element.Value;
            _realized = false;
        }
    }

    /// <summary>
    /// The WPF Key values from End through Down cover End, Home and the arrows, so navigation keys report
    /// the value once released.
    /// </summary>
    void SliderValueChanged(object sender, KeyEventArgs e)
    {
        // Compared as integers so End, Home and the arrows form one range; PageUp sits below End
        // and is not reported.
        var key = (int)e.Key;
        if (key >= (int)Key.End && key <= (int)Key.Down)
        {
            Element.SendValueChangedByRenderer();
        }
    }

    void SliderValueChanged(object sender, System.EventArgs e)
    {
        _keyPressed = true;
    }

    /// <summary>
    /// Ends a press: live notifications stop and one final notification is sent.
    /// </summary>
    void OnPointerCaptureLost(object sender, System.EventArgs e)
    {
        _keyPressed = false;
        Element.SendValueChangedByRenderer();
    }

    protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        base.OnElementPropertyChanged(sender, e);

        if (e.PropertyName == PhoneSlider.MinimumProperty.PropertyName)
            Control.Minimum = Element.Minimum;
        else if (e.PropertyName == PhoneSlider.MaximumProperty.PropertyName)
            Control.Maximum = Element.Maximum;
        else if (e.PropertyName == PhoneSlider.ValueProperty.PropertyName)
        {
            // Skips the assignment when the control already holds the element's value.
            if (Control.Value != Element.Value)
                Control.Value = Element.Value;
        }
        else if (e.PropertyName == ExtendedSlider.ForegroundColorProperty.PropertyName)
        {
            Control.Foreground = Element.ForegroundColor.ToBrush();
        }
    }

    void SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        // Changes raised during the initial setup are ignored.
        if (!_realized)
        {
            ((Xamarin.Forms.IElementController)Element).SetValueFromRenderer(PhoneSlider.ValueProperty, e.NewValue);
            if (_keyPressed)
            {
                Element.SendValueChangedByRenderer();
            }
        }
    }

    /// <summary>
    /// Left empty so the base background color handling is not applied to the slider.
    /// </summary>
    protected override void UpdateBackgroundColor()
    {
    }
}
