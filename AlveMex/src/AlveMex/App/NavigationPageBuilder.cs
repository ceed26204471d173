/*
 * Builds a navigation page controller with no font family, then applies page defaults and
 * initializes it.
 */
namespace AlveMex.App
{
    internal class NavigationPageBuilder : ViewBuilder<NavigationPageController>
    {
        public NavigationPageBuilder(AlveMex.Data.NavigationPage data) :
            base(new NavigationPageController(), null)
        {
            SetPageDefaults(this.PageController, data);
            Initialize();
        }
    }
}
