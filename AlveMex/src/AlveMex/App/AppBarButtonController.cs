using AlveMex.App.PropertyControllers;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace AlveMex.App
{
    /// <summary>
    /// An app-bar button of a page (its PrimaryCommands or SecondaryCommands), shown as one of the
    /// page's tool bar items; its Clicked triggers run when the item is tapped.
    /// </summary>
    internal sealed class AppBarButtonController : ElementController
    {
        public AppBarButtonController()
            : base(new ExtendedToolbarItem())
        {
            AddProperty("Text", new TextPropertyController(MenuItem.TextProperty));
            AddProperty("Icon", new IconPropertyController(MenuItem.IconImageSourceProperty));
        }

        public ToolbarItem ToolbarItem => (ToolbarItem)Element;
    }
}
