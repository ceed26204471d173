/*
 * Shows a radio button element as a native WPF RadioButton. On attach it copies the group name,
 * checked state, text, font settings and text color; afterwards it updates only the property that
 * changed. The native Checked and Unchecked events both reach Control_CheckedChanged, which
 * reports the control's state back through SetIsCheckedFromRenderer.
 */
using System.ComponentModel;
using System.Windows;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Platform.WPF;
using FExtended = Xamarin.Forms.Extended;

[assembly: ExportRenderer(typeof(RadioButton), typeof(RadioButtonRenderer))]

internal sealed class RadioButtonRenderer : ViewRenderer<RadioButton, System.Windows.Controls.RadioButton>
{
    protected override void OnElementChanged(Xamarin.Forms.Platform.WPF.ElementChangedEventArgs<RadioButton> e)
    {
        base.OnElementChanged(e);
        if (e.NewElement != null)
        {
            if (Control == null)
            {
                var rb = new System.Windows.Controls.RadioButton();
                rb.Checked += Control_CheckedChanged;
                rb.Unchecked += Control_CheckedChanged;    //we need to listen for this for when radio currently checked is disabled
                SetNativeControl(rb);
            }
            UpdateGroupName();
            Control.IsChecked = Element.IsChecked;
            Control.Content = Element.Text;

            UpdateFont();
            UpdateFontSize();
            UpdateFontStyle();
            UpdateFontWeight();
            UpdateTextColor();
        }
    }

    void UpdateGroupName()
    {
        // A null GroupName leaves the control's current group as it is.
        if (Element.GroupName != null)
            Control.GroupName = Element.GroupName;
    }

    protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        base.OnElementPropertyChanged(sender, e);
        // Property changes that arrive before the native control exists are ignored.
        if (Control is null)
        {
            return;
        }

        if (e.PropertyName == RadioButton.IsCheckedProperty.PropertyName)
        {
            Control.IsChecked = Element.IsChecked;
        }
        else if (e.PropertyName == RadioButton.GroupNameProperty.PropertyName)
        {
            UpdateGroupName();
        }
        else if (e.PropertyName == RadioButton.TextProperty.PropertyName)
        {
            Control.Content = Element.Text;
        }
        else if (e.PropertyName == RadioButton.FontFamilyProperty.PropertyName)
        {
            UpdateFont();
        }
        else if (e.PropertyName == RadioButton.FontSizeProperty.PropertyName)
        {
            UpdateFontSize();
        }
        else if (e.PropertyName == RadioButton.FontStyleProperty.PropertyName)
        {
            UpdateFontStyle();
        }
        else if (e.PropertyName == RadioButton.FontWeightProperty.PropertyName)
        {
            UpdateFontWeight();
        }
        else if (e.PropertyName == RadioButton.TextColorProperty.PropertyName)
        {
            UpdateTextColor();
        }
    }

    void UpdateFont()
    {
        FontExtensions.SetFontFamily(Control, Element.FontFamily);
    }

    void UpdateFontSize()
    {
        Control.FontSize = Element.FontSize;
    }

    void UpdateFontStyle()
    {
        Control.FontStyle = FontExtensions.ToWindowsFontStyle(Element.FontStyle);
    }

    void UpdateFontWeight()
    {
        Control.FontWeight = FontExtensions.ToWindowsFontWeight(Element.FontWeight);
    }

    void UpdateTextColor()
    {
        Control.Foreground = Element.TextColor.ToBrush();
    }

    void Control_CheckedChanged(object sender, RoutedEventArgs e)
    {
        // IsChecked is a nullable bool, so both false and null report as unchecked.
        Element.SetIsCheckedFromRenderer(Control.IsChecked == true);
    }
}
