/*
 * Shows username and password entries with a Save toolbar button and hands the typed values to an
 * async handler supplied by the caller. On save it records the entry text, shows the busy
 * indicator and awaits the handler with the page's cancellation token. On success it sets Saved
 * and pops the page; on an exception it shows the message in an alert and leaves the page open.
 * Callers read Saved, Username and Password afterwards, and CancelRequests cancels the token
 * passed to a running handler.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using static Xamarin.Forms.Extended.Theme;

namespace AlveMex.App.Pages
{
    internal class CredentialsPage : DefaultContentPage
    {
        /// <summary>
        /// Becomes true only after the handler finishes without throwing.
        /// </summary>
        public bool Saved { get; private set; }

        /// <summary>
        /// Taken from the entry on each Save press, even if the handler then fails; null until the
        /// first press.
        /// </summary>
        public string Username { get; private set; }

        public string Password { get; private set; }

        /// <summary>
        /// Receives the username, the password and the page's cancellation token.
        /// </summary>
        public Func<string, string, CancellationToken, Task> UsernameCodeHandler { get; private set; }

        private Entry _usernameView;
        private Entry _passwordView;

        private StackLayout _stackPanel;
        private readonly CancellationTokenSource _cts;
        /// <summary>
        /// Set while a save is awaiting, so repeated clicks are ignored.
        /// </summary>
        private bool _saving;

        public CredentialsPage(string title, 
            Func<string, string, CancellationToken, Task> usernameCodeHandler)
        {
            Saved = false;
            Title = title;
            UsernameCodeHandler = usernameCodeHandler;
            Username = null;
            Password = null;
            _stackPanel = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = ControlFactory.CreateThickness(24, 0, 24, 21),
                Spacing = 0
            };
            // The ScrollView lets the fields scroll when they exceed the page height.
            Content = new ScrollView
            {
                VerticalOptions = LayoutOptions.Start,
                Content = _stackPanel
            };
            BackgroundColor = Color.Transparent;
            AddUsernameSection();
            AddPasswordSection();
            AddSaveButton();
            _cts = new CancellationTokenSource();
        }

        public void CancelRequests()
        {
            // The check makes repeated calls skip cancelling and disposing a second time.
            if (!_cts.IsCancellationRequested)
            {
                _cts.Cancel();
                _cts.Dispose();
            }
        }

        private void AddUsernameSection()
        {
            _usernameView = ControlFactory.CreateEntry();
            _usernameView.IsPassword = false;
            _stackPanel.Children.Add(ControlFactory.CreateSectionLabel(("Username")));
            _stackPanel.Children.Add(_usernameView);
        }

        private void AddPasswordSection()
        {
            _passwordView = ControlFactory.CreateEntry();
            _passwordView.IsPassword = true;
            _stackPanel.Children.Add(ControlFactory.CreateSectionLabel(("Password")));
            _stackPanel.Children.Add(_passwordView);
        }

        private void AddSaveButton()
        {
            var icon = Icons.FontIconFactory.GetFontIconSource(Data.FontSymbol.Save);
            var saveButton = new ExtendedToolbarItem
            {
                Text = "Save",
                IconImageSource = icon
            };
            saveButton.Clicked += (a, b) =>
            {
                OnSaveButtonClick();
            };
            ToolbarItems.Add(saveButton);
        }

        protected async void OnSaveButtonClick()
        {
            // Ignores clicks while an earlier save is still awaiting the handler.
            if (_saving)
                return;
            _saving = true;
            Username = _usernameView.Text;
            Password = _passwordView.Text;
            try
            {
                App.Current.Manager.SetIsBusy(true);
                // Busy is cleared on both the success and failure paths before navigation or the
                // alert.
                await UsernameCodeHandler(Username, Password, _cts.Token);
                App.Current.Manager.SetIsBusy(false);
                Saved = true;
                await App.Current.Manager.PopPage();
            }
            catch (Exception ex)
            {
                App.Current.Manager.SetIsBusy(false);
                // Shows the exception message with a single OK button and keeps the page open for
                // another try.
                await App.Current.Manager.DisplayAlert(null, ex.Message, null, "OK");
            }
            finally
            {
                // Reset on every path so Save works again after a failure.
                _saving = false;
            }
        }
    }
}
