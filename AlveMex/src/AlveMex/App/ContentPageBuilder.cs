/*
 * Wraps a new ContentPage in a controller and sets its content from the data's nested content. It
 * then sets the page's padding default and the page defaults for the given tab before
 * initializing.
 */
using Xamarin.Forms;

namespace AlveMex.App
{
    internal class ContentPageBuilder : ViewBuilder<ContentPageController>
    {
        public ContentPageBuilder(Data.AlveMexContentPage data, Data.Tab tab)
            : base(new ContentPageController(new ContentPage()), data.FontFamily)
        {
            this.PageController.SetContentController(Create(data.Content).GetView());
            // Padding is registered as a default by property name, not assigned directly.
            this.PageController.SetPropertyDefault(
                nameof(this.PageController.Padding), 
                CreatePropertyValue(data.Padding));
            SetPageDefaults(this.PageController, data, tab);

            Initialize();
        }
    }
}
