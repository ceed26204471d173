/*
 * Builds a customer login screen whose state turns on whether AppSettings.FtpUrl is set. The
 * constructor lays out the logo, both credential entries, both login and logout buttons and a
 * sign-up link once. OnAppearing then switches which controls are editable and visible each time
 * the page is shown. Login hands the typed credentials and this page to FtpService, and logout
 * resets the user and reloads the current project; errors from either path appear as an alert with
 * the exception message.
 */
using AlveMex.App.Icons;
using AlveMex.Settings;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace AlveMex.App.Pages
{
    class CustomerSettingsPage : ISettingsPage
    {
        private Entry _userEntry;
        private Entry _passwordEntry;
        private ExtendedButton _loginButton;
        private ExtendedButton _logoutButton;
        private ExtendedButton _hyperlink;

        public CustomerSettingsPage(string appName, string companyName, string signUpUrl)
        {
            // Safe area is enabled twice, once through the iOS platform setting and once through
            // the extended attached property.
            this.SetUseSafeArea();
            SetValue(PageAttachedProperties.IsSafeAreaEnabledProperty, true);

            // The sign-up URL is opened in the external launcher only when the alert returns true;
            // choosing Close leaves the page as it is.
            Action onOpenWeb =  async () =>
            {
                if (true == await App.Current.Manager.DisplayAlert(
                    null,
                    $"{appName} is a product of {companyName}.  Contact us to learn how to get {appName} for your home.", 
                    "Contact Us", 
                    "Close"))
                {
                    await Xamarin.Essentials.Launcher.OpenAsync(new Uri(signUpUrl));
                }
            };

            BackgroundColor = Color.Transparent;
            var panel = new StackLayout
            {
                WidthRequest = ControlFactory.GetHeightInDevicePixels(380),
                Padding = ControlFactory.CreateThickness(12),
            };
            var image = new ColoredImage
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = ControlFactory.CreateThickness(0, 0, 0, 4),
                HeightRequest = ControlFactory.GetHeightInDevicePixels(90),
                Source = ImageSourceCreator.CreateAssetImageSource("logo.png"),
            };
            _userEntry = ControlFactory.CreateEntry("User");
            _passwordEntry = ControlFactory.CreatePasswordEntry("Password");
            _loginButton = ControlFactory.CreateButton("Log in", HandleLoginButtonClicked);
            _logoutButton = ControlFactory.CreateButton("Log out", HandleLogoutButtonClicked);
            _hyperlink = ControlFactory.CreateHyperlinkButton($"Get {appName}", onOpenWeb);
            _hyperlink.HorizontalContentAlignment = LayoutAlignment.Center;
            _hyperlink.Margin = ControlFactory.CreateThickness(0, 12, 0, 0);

            panel.HorizontalOptions = LayoutOptions.Center;
            panel.VerticalOptions = LayoutOptions.Center;
            panel.Children.Add(image);
            panel.Children.Add(_userEntry);
            panel.Children.Add(_passwordEntry);
            // Both buttons are added here, but OnAppearing keeps exactly one of them visible, so
            // they share the slot between the password entry and the link.
            panel.Children.Add(_logoutButton);
            panel.Children.Add(_loginButton);
            panel.Children.Add(_hyperlink);
            panel.Spacing = ControlFactory.GetHeightInDevicePixels(10);
            Content = panel;
        }


        /// <summary>
        /// Runs on every appearance, so the form follows login state changed since it was last
        /// shown: a stored FtpUrl locks the form and offers logout, and an empty one clears and
        /// unlocks it.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (!string.IsNullOrEmpty(AppSettings.FtpUrl))
            {
                // The user name comes from the URL path: the fixed server prefix is stripped and
                // the text up to the next slash is kept, so prefix plus "ab12/project/" gives
                // "ab12". A slash must remain, since IndexOf returns -1 otherwise and Substring
                // rejects that length.
                string ftpUrl = AppSettings.FtpUrl.Replace("ftp://ftp.vendor.example/", "");
                string hex = ftpUrl.Substring(0, ftpUrl.IndexOf("/"));
                _userEntry.Text = hex;
                // The masked field gets fixed text, not a stored password, and is locked along
                // with the login button.
                _passwordEntry.Text = "12345678";
                _userEntry.IsEnabled = false;
                _passwordEntry.IsEnabled = false;
                _loginButton.IsEnabled = false;
                _loginButton.IsVisible = false;
                _logoutButton.IsVisible = true;
                _logoutButton.IsEnabled = true;
            }
            else
            {
                _userEntry.Text = "";
                _passwordEntry.Text = "";
                _userEntry.IsEnabled = true;
                _passwordEntry.IsEnabled = true;
                _loginButton.IsEnabled = true;
                _loginButton.IsVisible = true;
                _logoutButton.IsVisible = false;
                _logoutButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// An async void click handler has no caller to observe errors, so exceptions are caught
        /// and shown. The reload starts only after ResetUser completes, and a failure in ResetUser
        /// skips it.
        /// </summary>
        private async void HandleLogoutButtonClicked(ExtendedButton button)
        {
            try
            {
                await AppManagerBase.Current.ResetUser();
                await AppManagerBase.Current.ReloadCurrentProject(true);
            }
            catch (Exception ex)
            {
                await App.Current.Manager.DisplayAlert(null, ex.Message, null, "OK");
            }
        }

        /// <summary>
        /// The entry texts are passed unchecked, so they may be empty. Any error thrown by
        /// FtpService is reported through the same alert path as logout.
        /// </summary>
        private async void HandleLoginButtonClicked(ExtendedButton button)
        {
            try
            {
                string username = _userEntry.Text;
                string password = _passwordEntry.Text;
                await FtpService.OpenProjectForCustomerApp(this, username, password);
            }
            catch (Exception ex)
            {
                await App.Current.Manager.DisplayAlert(null, ex.Message, null, "OK");
            }
        }
    }
}
