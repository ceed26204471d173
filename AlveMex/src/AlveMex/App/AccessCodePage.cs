/*
 * Shows a page that collects an access code. On each appearance it raises an alert offering to
 * open Url in the browser, and tapping OK copies the entry's text into Code and pops the page
 * through the app manager. Callers read Code and IsClosed after the page closes.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using AlveMex.App.Pages;

namespace AlveMex.App
{
    internal sealed class AccessCodePage : BasePage
    {
        private Entry codeEntry;
        private StackLayout layout;
        private string code;
        private string url;
        private bool isClosed;

        public AccessCodePage(string title, string url)
        {
            BackgroundColor = Color.Transparent;

            codeEntry = ControlFactory.CreateEntry(null);
            layout = new StackLayout()
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = ControlFactory.CreateThickness(19, 0, 19, 16),
                Spacing = 0
            };

            layout.Children.Add(ControlFactory.CreateSectionLabel("Code"));
            layout.Children.Add(codeEntry);
            layout.Children.Add(ControlFactory.CreateRectangle(20));
            layout.Children.Add(ControlFactory.CreateButton("OK", (button) => 
            {
                Submit();
            }));

            Title = title;
            // Code stays "-1" until Submit copies the entry text, so a caller can tell that no
            // submission happened.
            Code = "-1";
            IsClosed = false;
            Url = url;

            ScrollView scrollView = new ScrollView()
            {
                VerticalOptions = LayoutOptions.Start,
                Content = layout
            };

            Content = scrollView;
        }

        public string Code
        {
            get { return code; }
            private set { code = value; }
        }

        public string Url
        {
            get { return url; }
            private set { url = value; }
        }

        public bool IsClosed
        {
            get { return isClosed; }
            private set { isClosed = value; }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // This runs on every appearance, not only the first.
            ShowAccessCodeAlert();
        }

        async private void ShowAccessCodeAlert()
        {
            // Any exception from the alert, or from building or opening the Uri, is swallowed,
            // because an async void method has no caller that could observe it.
            try
            {
                if (await AlveMex.App.App.Current.Manager.DisplayAlert(null, "We need an access code to control your lights.  Click the button below to sign into your Lightify account & generate a code.  Then copy & paste that value into the AlveMex app.", "OK", "Cancel") == true)
                {
                    Device.OpenUri(new Uri(Url));
                }
            }
            catch
            {
            }
        }

        async private void ClosePage()
        {
            await AlveMex.App.App.Current.Manager.PopPage();
        }

        protected void Submit()
        {
            Code = codeEntry.Text;

            // The flag lets only the first OK tap pop the page. Later taps still overwrite Code
            // but do not call ClosePage again.
            if (!IsClosed)
            {
                IsClosed = true;

                ClosePage();
            }
        }
    }
}
