/*
 * Base content page that shows the app bar and uses the iOS safe area.
 */
using Xamarin.Forms;

namespace AlveMex.App.Pages
{
    class DefaultContentPage : ContentPage
    {
        public DefaultContentPage()
        {
            this.SetIsAppBarVisible(true);
            this.SetUseSafeArea();
        }
    }
}
