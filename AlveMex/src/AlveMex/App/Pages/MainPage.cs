/*
 * Hosts the app's flyout menu and detail area and decides what the detail area shows. Update
 * builds a navigation controller from stored page data, applies idle settings, fills the flyout
 * menu and shows its first item. If pages are not loaded, building fails, or the menu is empty, it
 * falls back to the login page, then the settings page, then an empty page. The size handler
 * reports orientation to the app manager.
 */
using AlveMex.Data;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace AlveMex.App.Pages
{
    class MainPage : Xamarin.Forms.FlyoutPage
    {
        /// <summary>
        /// The getter casts with `as`, so it returns null if the base Detail holds a page of
        /// another type; the same holds for Flyout below.
        /// </summary>
        public MainDetailPage Detail
        {
            get { return base.Detail as MainDetailPage; }
            set { base.Detail = value; }
        }

        public MainMasterPage Flyout
        {
            get { return base.Flyout as MainMasterPage; }
            set { base.Flyout = value; }
        }

        public MainPage()
        {
            this.Title = "Home";

            // The flyout receives this page so it can reach back to the host.
            this.Flyout = new MainMasterPage(this);
            this.Detail = new MainDetailPage();

            this.FlyoutLayoutBehavior = FlyoutLayoutBehavior.Popover;
            this.BackgroundColor = Color.Transparent;
        }

        public async Task Update()
        {
            // Cache and toolbar are cleared before anything is chosen, so nothing from an earlier
            // call stays on screen.
            this.Detail.ClearCache();
            this.RefreshMasterToolbar();
            Page page;

            if (App.Current.Manager.PagesLoaded)
            {
                try
                {
                    // If the data is not a navigation page, the `as` cast gives null and reading
                    // IdleTimeout below throws; the catch then shows the message and falls through
                    // to the fallback pages.
                    var navData = PageCreator.GetPageData("MainPage.xaml") as AlveMex.Data.NavigationPage;
                    var builder = new NavigationPageBuilder(navData);

                    var navController = builder.PageController;
                    this.Detail.Controller = navController;

                    // The timeout is multiplied by 1000, so a value of 30 is passed as 30000.
                    App.Current.IdleTimerChange(navData.IdleTimeout * 1000);
                    App.Current.IdleDimEnable(navData.IdleDim == BooleanEnum.True);
                    App.Current.UpdateAppIsIdle(false);

                    // On WPF the method returns here, after the controller and idle settings are
                    // applied; the flyout menu is not filled and the root is not replaced.
                    if (Device.RuntimePlatform == "WPF")
                        return;

                    this.Flyout.Update(navData);

                    // With an empty menu, control leaves the try block and reaches the login
                    // fallback below.
                    if (this.Flyout.MenuItems.Count > 0)
                    {
                        var menuName = this.Flyout.MenuItems[0];
                        this.Flyout.SelectItem(menuName);
                        await this.Detail.ReplaceRoot(menuName);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // After the alert, execution continues into the fallback choice instead of
                    // returning.
                    await this.DisplayAlert("", ex.Message, null, "OK");
                }
            }

            if(App.Current.LoginPage != null)
            {
                Xamarin.Forms.NavigationPage.SetHasNavigationBar(App.Current.LoginPage, false);
                PageAttachedProperties.SetIsAppBarVisible(App.Current.LoginPage, false);
                page = App.Current.LoginPage;
            }
            else if(App.Current.SettingsPage != null)
            {
                page = App.Current.SettingsPage;
            }
            else
            {
                page = new ContentPage();
            }

            await this.Detail.ReplaceRoot(page);

            // A signed-in user whose project shows no page chooses one of their projects.
            if (page == App.Current.LoginPage && !string.IsNullOrEmpty(AlveMex.Settings.AppSettings.FtpUrl))
            {
                // The project opening is queued rather than awaited, so Update can return first;
                // errors are shown on the login page instead of reaching the caller.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        await FtpService.OpenProjectForCurrentUser(page);
                    }
                    catch (Exception ex)
                    {
                        await page.DisplayAlert("", ex.Message, null, "OK");
                    }
                });
            }
        }

        private void RefreshMasterToolbar()
        {
            this.ToolbarItems.Clear();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Equal width and height match neither branch, so the previous orientation stays in
            // effect; 800 by 600 reports Landscape.
            if (width > height)
            {
                AppManagerBase.Current.UpdateAppOrientation("Landscape");
            }
            else if (height > width)
            {
                AppManagerBase.Current.UpdateAppOrientation("Portrait");
            }

            base.OnSizeAllocated(width, height);
        }
    }
}
