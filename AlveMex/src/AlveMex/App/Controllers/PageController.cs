using AlveMex.App.PropertyControllers;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AlveMex.App
{
    /// <summary>
    /// Controller of a page built from page data. It is stored on the page
    /// (PageAttachedProperties.Controller) and loads its elements while the page is shown.
    /// </summary>
    internal abstract class PageController : ContextControllerBase, IPageController
    {
        public Page Page => (Page)Element;

        public string FileName { get; set; }

        public string Title => Page.Title;

        protected PageController(Page page)
            : base(page)
        {
            page.SetValue(PageAttachedProperties.ControllerProperty, this);
            AddProperty(nameof(Page.Title), new StringPropertyController(Page.TitleProperty));
            AddProperty(nameof(Data.PageControlBase.BackgroundImage), new StringPropertyController(PageAttachedProperties.BackgroundImageProperty));
            page.Appearing += Page_Appearing;
            page.Disappearing += Page_Disappearing;
        }

        private void Page_Appearing(object sender, EventArgs e)
        {
            Page.SetValue(PageAttachedProperties.IsShownProperty, true);
            VisualElementAttachedProperties.UpdateActualIsVisible(Page);
            SetAllLoaded(true);
        }

        private void Page_Disappearing(object sender, EventArgs e)
        {
            Page.SetValue(PageAttachedProperties.IsShownProperty, false);
            VisualElementAttachedProperties.UpdateActualIsVisible(Page);
            SetAllLoaded(false);
        }

        /// <summary>
        /// The page first, then its elements.
        /// </summary>
        private void SetAllLoaded(bool isLoaded)
        {
            SetIsLoaded(isLoaded);

            foreach (var child in AllChildren)
                child.SetIsLoaded(isLoaded);
        }

        /// <summary>
        /// Shows the page on the detail stack with the given device context.
        /// </summary>
        public virtual async Task PushAsync(string deviceContext, bool resetContextStack)
        {
            DeviceContext = deviceContext;
            await App.Current.DetailPage.PushAsync(Page);
        }

        public virtual void OnPopped()
        {
        }

        /// <summary>
        /// True when the page handled the back button.
        /// </summary>
        public virtual bool OnBackButtonPressed()
        {
            return false;
        }
    }

    internal class ContentPageController : PageController
    {
        public ContentPage ContentPage => (ContentPage)Element;

        public Thickness Padding => ContentPage.Padding;

        public ContentPageController(ContentPage page)
            : base(page)
        {
            page.BackgroundColor = Color.Transparent;
            AddProperty(nameof(Padding), new ThicknessPropertyController(Page.PaddingProperty));
        }

        public void SetContentController(View content)
        {
            ContentPage.Content = content;
        }
    }

    internal class TabbedPageController : PageController
    {
        public TabbedPage TabbedPage => (TabbedPage)Element;

        public TabbedPageController(TabbedPage page)
            : base(page)
        {
            page.BackgroundColor = Color.Transparent;
        }
    }

    /// <summary>
    /// Controller of MainPage.xaml: its element is the detail navigation page, so the page settings
    /// of the menu data are inherited by every page shown in it.
    /// </summary>
    internal class NavigationPageController : PageController
    {
        public NavigationPageController()
            : base(App.Current.DetailPage)
        {
        }
    }

    /// <summary>
    /// A device tile shown in a device browser.
    /// </summary>
    internal class TileViewController : TileViewerController
    {
        public bool FromDeviceGroup { get; }

        public double Height => Control.HeightRequest;

        public TileViewController(bool fromDeviceGroup)
        {
            FromDeviceGroup = fromDeviceGroup;
            AddProperty(nameof(Height), new ScaledDoublePropertyController(VisualElement.HeightRequestProperty));
        }
    }
}
