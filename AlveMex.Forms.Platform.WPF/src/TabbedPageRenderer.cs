/*
 * Registers a renderer that shows Xamarin.Forms tabbed pages in WPF with a BottomTabControl, whose
 * selected item and tab items are bound by property path to CurrentPage and Children, so both
 * follow whatever object becomes the control's DataContext.
 */
using System.Windows.Controls;
using System.Windows.Data;
using AlveMex.Forms.Platform.WPF;
using Xamarin.Forms.Platform.WPF;
using WinPage = System.Windows.Controls.Page;
using WinBrush = System.Windows.Media.Brush;
using WpfApplication = System.Windows.Application;
using Page = Xamarin.Forms.Page;

[assembly: ExportRenderer(typeof(Xamarin.Forms.TabbedPage), typeof(TabbedPageRenderer))]

internal sealed class TabbedPageRenderer : MultiPageRenderer<Xamarin.Forms.TabbedPage>
{
    protected override System.Windows.Controls.Control CreateControl()
    {
        var control = new BottomTabControl();
        // Two-way binding so tab clicks update the page's selection; the Binding has no Source and
        // so resolves against the DataContext.
        control.SetBinding(
            System.Windows.Controls.Primitives.Selector.SelectedItemProperty,
            new Binding { Path = new System.Windows.PropertyPath("CurrentPage"), Mode = BindingMode.TwoWay });
        // No Mode is set here, so the property's default binding mode applies; the tabs are
        // generated from the Children collection.
        control.SetBinding(ItemsControl.ItemsSourceProperty, new Binding { Path = new System.Windows.PropertyPath("Children") });

        return control;
    }
}
