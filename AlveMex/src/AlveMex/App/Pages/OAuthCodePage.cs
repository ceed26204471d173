/*
 * Collects an access code that the user copies from an external browser. On each appearance it
 * explains the step and, if the user confirms, opens Url. The OK button copies the entry text into
 * Code and pops the page. Code starts as "-1" and IsClosed guards against a second pop, so callers
 * can read both after the page closes.
 */
using System;
using Xamarin.Forms;

namespace AlveMex.App.Pages
{
    class OAuthCodePage : DefaultContentPage
    {
        Entry _codeEntry;
        public string Code { get; private set; }
        public string Url { get; private set; }
        public bool IsClosed { get; private set; }

        public OAuthCodePage(string title, string url)
        {
            this.BackgroundColor = Color.Transparent;

            _codeEntry = ControlFactory.CreateEntry();

            _stackPanel = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = ControlFactory.CreateThickness(19, 0, 19, 16),
                Spacing = 0
            };

            _stackPanel.Children.Add(ControlFactory.CreateSectionLabel("Code"));
            _stackPanel.Children.Add(_codeEntry);
            _stackPanel.Children.Add(ControlFactory.CreateRectangle(20));
            _stackPanel.Children.Add(ControlFactory.CreateButton("OK", (x) => 
            {
                OnSaveButtonClick();
            }));

            this.Title = title;
            // "-1" stays until OK is pressed; the entry text that replaces it may be empty or
            // null.
            this.Code = "-1";
            this.IsClosed = false;
            this.Url = url;
            this.Content = new ScrollView
            {
                VerticalOptions = LayoutOptions.Start,
                Content = _stackPanel
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, so the alert and browser can show again if the page
            // reappears.
            AlertUserAndOpenBrowser();
        }

        /// <summary>
        /// Being async void, it cannot be awaited, and the empty catch drops any failure from the
        /// alert or from opening the URI.
        /// </summary>
        private async void AlertUserAndOpenBrowser()
        {
            try
            {
                var msg = "We need an access code to control your lights.  Click the button below to sign into your Lightify account & generate a code.  Then copy & paste that value into the AlveMex app.";
                var result = await App.Current.Manager.DisplayAlert(null, msg, "OK", "Cancel");

                // Only OK opens the browser; Cancel leaves the page open for typing a code.
                if (result == true)
                    Device.OpenUri(new Uri(Url));
            }
            catch { }
        }

        private async void Close()
        {
            await App.Current.Manager.PopPage();
        }

        private StackLayout _stackPanel;
        protected void OnSaveButtonClick()
        {
            // Code is overwritten on every press, but only the first press closes the page.
            this.Code = _codeEntry.Text;

            if (this.IsClosed == false)
            {
                // The flag is set before Close runs, so a quick second press does not pop a second
                // page.
                this.IsClosed = true;
                this.Close();
            }
        }
    }
}
