/*
 * Renders the extended ComboBox selector in WPF. When the first element arrives it creates a
 * FormsComboBox, copies the element's item padding onto it, and hooks load, size and
 * container-prepared events to the handlers in SelectorRendererBase. Item width comes from the
 * element's WidthRequest, and item spacing comes from the control's actual width. Each time a
 * container is prepared, it is styled and the item sizes are recomputed.
 */
using AlveMex.Forms.Platform.WPF;
using Xamarin.Forms.Platform.WPF;

[assembly: ExportRenderer(typeof(Xamarin.Forms.Extended.ComboBox), typeof(ComboBoxRenderer))]

internal sealed class ComboBoxRenderer : SelectorRendererBase
{
    public ComboBoxRenderer()
    {
    }

    protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Extended.Selector> e)
    {
        base.OnElementChanged(e);
        if (e.NewElement != null)
        {
            // The native control is built only once. A later element reuses it and only has its
            // appearance reapplied.
            if (Control == null)
            {
                var comboBox = new FormsComboBox();
                comboBox.Padding = ConvertExtensions.ToWindows(Element.ItemPadding);
                comboBox.Loaded += OnLoaded;
                comboBox.SizeChanged += OnAttached;
                comboBox.ContainerPrepared += OnContainerPrepared;

                SetNativeControl(comboBox);
            }

            ApplyAppearance();
        }
    }

    protected override void ApplyAppearance()
    {
        // Content alignment is set here, before the base class applies the rest of the appearance.
        Control.HorizontalContentAlignment = ConvertExtensions.ToHorizontalAlignment(Element.HorizontalContentAlignment);
        base.ApplyAppearance();
    }

    protected override double GetItemWidth()
    {
        return Element.WidthRequest;
    }

    protected override double GetItemSpacing()
    {
        return Control.ActualWidth;
    }

    void OnContainerPrepared(object sender, SelectorItemPreparedEventArgs e)
    {
        ApplyContainerStyle(e.Element, e.Item);
        UpdateItemSizes();
    }
}
