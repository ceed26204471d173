/*
 * Context controller that wraps a ContentView, so the page keeps its own named children and device
 * context, and exposes the view's padding as a settable property.
 */
using AlveMex.App.PropertyControllers;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace AlveMex.App
{
    internal class PageViewerController : ContextControllerBase
    {
        public ContentView Control => (ContentView)Element;

        public PageViewerController()
            : this(new ContentView())
        { }

        public PageViewerController(ContentView element)
            : base(element)
        {
            AddProperty(nameof(Layout.Padding), new ThicknessPropertyController(Layout.PaddingProperty));
        }
    }
}
