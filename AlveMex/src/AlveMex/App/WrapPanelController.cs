/*
 * Wraps an items wrap layout in a layout controller. It exposes orientation and the scaled item
 * width and height as named properties, and sets the layout's spacing to zero when constructed.
 */
using AlveMex.App.PropertyControllers;
using Xamarin.Forms;

namespace AlveMex.App
{
    class WrapPanelController : LayoutController
    {
        public ItemsWrapLayout Control => (ItemsWrapLayout)View;

        public WrapPanelController() : base(new ItemsWrapLayout())
        {
            AddProperty("Orientation", new StackOrientationPropertyController(WrapLayout.OrientationProperty));
            AddProperty("ItemWidth", new ScaledDoublePropertyController(ItemsWrapLayout.ItemWidthProperty));
            AddProperty("ItemHeight", new ScaledDoublePropertyController(ItemsWrapLayout.ItemHeightProperty));

            Control.Spacing = 0;
        }
    }
}
