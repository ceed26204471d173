/*
 * Renders the extended GridView as a FormsListView whose items panel is built from the element's
 * column count. Horizontal and vertical spacing become right and bottom padding on each item. The
 * list is given matching negative padding. Item spacing is the control's width split evenly across
 * columns, and it falls back to the element's ItemWidth until there is a width to split.
 */
using AlveMex.Forms.Platform.WPF;
using System.Windows;
using Xamarin.Forms.Platform.WPF;

[assembly: ExportRenderer(typeof(Xamarin.Forms.Extended.GridView), typeof(GridViewRenderer))]

internal sealed class GridViewRenderer : SelectorRendererBase
{
    public GridViewRenderer()
    {
    }

    protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Extended.Selector> e)
    {
        base.OnElementChanged(e);
        if (e.NewElement != null)
        {
            if (Control == null)
            {
                var listView = new FormsListView();
                listView.Loaded += OnLoaded;
                listView.SizeChanged += OnAttached;
                listView.ContainerPrepared += OnContainerPrepared;

                SetNativeControl(listView);
            }

            // Spacing is applied before appearance on every element change, so item padding is in
            // place before the base class sizes items.
            UpdateSpacing();
            ApplyAppearance();
        }
    }

    protected override void ApplyAppearance()
    {
        var gridView = Element as Xamarin.Forms.Extended.GridView;
        if (gridView != null)
        {
            // The panel template is rebuilt from Columns each time appearance is applied.
            Control.ItemsPanel = TemplateFactory.CreateItemsPanelTemplate(gridView.Columns);
        }

        base.ApplyAppearance();
    }

    protected override double GetItemWidth()
    {
        return Element.ItemWidth;
    }

    protected override double GetItemSpacing()
    {
        int columns = (Element as Xamarin.Forms.Extended.GridView).Columns;
        // The ItemWidth fallback covers a control that has not been laid out yet, a NaN width, and
        // zero or negative columns, which would otherwise divide by zero. For example, a width of
        // 600 with 3 columns gives 200, while a width of 0 returns ItemWidth.
        if (!(Control.ActualWidth > 0) || columns <= 0)
            return Element.ItemWidth;

        return Control.ActualWidth / columns;
    }

    void OnContainerPrepared(object sender, SelectorItemPreparedEventArgs e)
    {
        ApplyContainerStyle(e.Element, e.Item);
        UpdateItemSizes();
    }

    void UpdateSpacing()
    {
        var gridView = Element as Xamarin.Forms.Extended.GridView;
        if (gridView != null)
        {
            // Each item gets only right and bottom space, so neighbours are separated by exactly
            // one spacing value.
            SetItemPadding(new Thickness(0, 0, gridView.HorizontalSpacing, gridView.VerticalSpacing));
            // The negative padding pulls the list out by the same amounts. This cancels the
            // trailing space that the last column and row would otherwise add at the outer edge.
            Control.Padding = new Thickness(0, 0, -gridView.HorizontalSpacing, -gridView.VerticalSpacing);
        }
    }
}
