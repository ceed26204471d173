using Xamarin.Forms;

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
}
