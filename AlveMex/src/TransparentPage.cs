/*
 * A content page with a transparent background that hides the navigation bar, back button and app
 * bar.
 */
using Xamarin.Forms;
using AlveMex.App;

internal sealed class TransparentPage : ContentPage
{
    public TransparentPage()
    {
        base.BackgroundColor = Color.Transparent;

        NavigationPage.SetHasNavigationBar(this, false);
        NavigationPage.SetHasBackButton(this, false);
        PageAttachedProperties.SetIsAppBarVisible(this, false);
    }
}
