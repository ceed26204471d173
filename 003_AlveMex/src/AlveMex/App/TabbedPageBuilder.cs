using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace AlveMex.App
{
    /// <summary>
    /// A tabbed page: one child page per tab, built from the tab's page file.
    /// </summary>
    internal class TabbedPageBuilder : ViewBuilder<TabbedPageController>
    {
        public TabbedPageBuilder(Xamarin.Forms.TabbedPage page, Data.TabbedPage data, Data.Tab tab)
            : base(new TabbedPageController(page), null)
        {
            foreach (var pageTab in data.Tabs ?? new System.Collections.ObjectModel.ObservableCollection<Data.Tab>())
            {
                var child = PageCreator.CreatePageController(pageTab.Page, pageTab);
                child.FileName = pageTab.Page;
                page.Children.Add(child.Page);
            }

            SetPageDefaults(this.PageController, data, tab);
            Initialize();
        }
    }

    internal class TopTabbedPage : Xamarin.Forms.TabbedPage
    {
        public static readonly BindableProperty BarIndicatorColorProperty = BindableProperty.Create(nameof(BarIndicatorColor), typeof(Color), typeof(TopTabbedPage), Color.Default);

        /// <summary>
        /// The colour of the line under the selected tab.
        /// </summary>
        public Color BarIndicatorColor
        {
            get { return (Color)GetValue(BarIndicatorColorProperty); }
            set { SetValue(BarIndicatorColorProperty, value); }
        }
    }

    internal class BottomTabbedPage : Xamarin.Forms.TabbedPage
    {
        public BottomTabbedPage()
        {
            On<Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);
        }
    }
}
