/*
 * Builds the Business Edition login screen, whose state turns on whether AppSettings.FtpUrl is
 * set. The constructor builds a font-icon logo, the credential entries, login and logout buttons
 * and a contact link once. OnAppearing switches which controls are editable and visible on each
 * appearance. Login forwards the typed credentials and this page to
 * FtpService.OpenProjectForBusinessEdition, and logout resets the user and reloads the current
 * project; errors from either path appear as an alert with the exception message.
 */
using AlveMex.App.Icons;
using AlveMex.Data;
using AlveMex.Settings;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using AppSettings = AlveMex.Settings.AppSettings;

namespace AlveMex.App.Pages
{
    class LoginPageBE : ISettingsPage
    {
        private Entry _userEntry;
        private Entry _passwordEntry;
        private ExtendedButton _loginButton;
        private ExtendedButton _logoutButton;
        private ExtendedButton _hyperlink;

        public LoginPageBE()
        {
            this.SetUseSafeArea();
            // Safe area is set through both the iOS platform setting and the extended attached
            // property.
            SetValue(PageAttachedProperties.IsSafeAreaEnabledProperty, true);

            // The fixed support address opens only when the alert returns true; choosing Close
            // does nothing.
            Action onOpenWeb =  async () =>
            {
                if (true == await App.Current.Manager.DisplayAlert(null, "Business Edition gives companies & institutions the tools that make project licensing and deployment easier to manage. Contact us for more information.", "Contact Us", "Close"))
                {
                    await Xamarin.Essentials.Launcher.OpenAsync(new Uri("https://vendor.example/support"));
                }
            };

            BackgroundColor = Color.Transparent;
            var panel = new StackLayout
            {
                WidthRequest = ControlFactory.GetHeightInDevicePixels(380),
                Padding = ControlFactory.CreateThickness(12),
            };
            var logo = new IconAndTextControl
            {
                Icon = FontIconFactory.GetFontIconSource(FontSymbol.TabletDevice),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Theme.AccentColor,
                IconSize = 150,
                Margin = new Thickness(0, 0, 0, 25),
            };

            _userEntry = ControlFactory.CreateEntry("User");
            _passwordEntry = ControlFactory.CreatePasswordEntry("Password");
            _loginButton = ControlFactory.CreateButton("Log in", HandleLoginButtonClicked);
            _logoutButton = ControlFactory.CreateButton("Log out", HandleLogoutButtonClicked);
            _hyperlink = ControlFactory.CreateHyperlinkButton("Get AlveMex - Business Edition", onOpenWeb);
            _hyperlink.HorizontalContentAlignment = LayoutAlignment.Center;
            _hyperlink.Margin = ControlFactory.CreateThickness(0,12,0,0);

            panel.HorizontalOptions = LayoutOptions.Center;
            panel.VerticalOptions = LayoutOptions.Center;
            panel.Children.Add(logo);
            panel.Children.Add(_userEntry);
            panel.Children.Add(_passwordEntry);
            // Both buttons are added, but OnAppearing keeps exactly one visible, so they occupy
            // the same place in the layout.
            panel.Children.Add(_logoutButton);
            panel.Children.Add(_loginButton);
            panel.Children.Add(_hyperlink);
            panel.Spacing = ControlFactory.GetHeightInDevicePixels(10);
            Content = panel;
        }


        /// <summary>
        /// Runs on every appearance. When logged in, the stored FtpUsername is shown read-only and
        /// logout is offered; otherwise the fields are cleared and login is enabled.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            
            if (!string.IsNullOrEmpty(AppSettings.FtpUrl))
            {
                _userEntry.Text = AppSettings.FtpUsername;
                // The masked field gets fixed text rather than a stored password and is locked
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
        /// An async void handler has no caller to observe errors, so exceptions are caught and
        /// shown. The reload runs only after ResetUser completes, and a failure there skips it.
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
        /// The entry texts are passed unchecked and may be empty; any error from FtpService shows
        /// up as an alert.
        /// </summary>
        private async void HandleLoginButtonClicked(ExtendedButton button)
        {
            try
            {
                string username = _userEntry.Text;
                string password = _passwordEntry.Text;
                await FtpService.OpenProjectForBusinessEdition(this, username, password);
            }
            catch (Exception ex)
            {
                await App.Current.Manager.DisplayAlert(null, ex.Message, null, "OK");
            }
        }
    }
}
