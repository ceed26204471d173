/*
 * Declares a control with a Device string and a Page value of any type as dependency properties,
 * and takes its look from a default style keyed by PageBrowser.
 */
namespace AlveMex.Controls;

using AlveMex.Controls.WPF;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

public class PageBrowser : SimpleControl
{
    public static readonly DependencyProperty DeviceProperty;
    public static readonly DependencyProperty PageProperty;

    static PageBrowser()
    {
        PageBrowser.DeviceProperty = DependencyProperty.Register(nameof(Device), typeof(string), typeof(PageBrowser));
        // Page is typed object, so any element or data value can be assigned. It has no metadata,
        // so it starts as null.
        PageBrowser.PageProperty = DependencyProperty.Register(nameof(Page), typeof(object), typeof(PageBrowser));
        FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PageBrowser), new FrameworkPropertyMetadata(typeof(PageBrowser)));
    }

    public PageBrowser()
    {
    }

    public string Device
    {
        get => (string)this.GetValue(PageBrowser.DeviceProperty);
        set => this.SetValue(PageBrowser.DeviceProperty, value);
    }

    public object Page
    {
        get => this.GetValue(PageBrowser.PageProperty);
        set => this.SetValue(PageBrowser.PageProperty, value);
    }

    /// <summary>
    /// Re-exposes Background as browsable while still reading and writing
    /// Control.BackgroundProperty.
    /// </summary>
    [System.ComponentModel.Browsable(true)]
    public new Brush? Background
    {
        get => (Brush)this.GetValue(Control.BackgroundProperty);
        set => this.SetValue(Control.BackgroundProperty, value);
    }
}
