/*
 * Registers a renderer that shows a TopTabbedPage in a TopTabControl, with both bindings resolved
 * against the control's data context.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using AlveMex.Forms.Platform.WPF;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Platform.WPF;
using Selector = System.Windows.Controls.Primitives.Selector;

[assembly: ExportRenderer(typeof(TopTabbedPage), typeof(TopTabbedPageRenderer))]

internal sealed class TopTabbedPageRenderer : MultiPageRenderer<TopTabbedPage>
{
    protected override System.Windows.Controls.Control CreateControl()
    {
        TopTabControl control = new TopTabControl() { };

        // Two-way mode makes a tab selected in the control write back to CurrentPage, and it moves
        // the selection when CurrentPage changes.
        control.SetBinding(Selector.SelectedItemProperty, new Binding()
        {
            Path = new System.Windows.PropertyPath("CurrentPage"),
            Mode = BindingMode.TwoWay
        });
        // The tab items come from PagesCollection.
        control.SetBinding(ItemsControl.ItemsSourceProperty, new Binding()
        {
            Path = new System.Windows.PropertyPath("PagesCollection"),
        });

        return control;
    }
}
