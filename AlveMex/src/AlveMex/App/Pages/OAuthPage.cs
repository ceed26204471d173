/*
 * Runs an OAuth sign-in in an embedded web view and catches the redirect that carries the
 * authorization code. The Navigating and Navigated events share one handler. It matches the
 * redirect URL under http or https, reads the "code" query parameter, cancels further loading when
 * it can, and pops the page once. Code starts as "-1" and IsClosed guards the pop.
 */
using System;
using Xamarin.Forms;

namespace AlveMex.App.Pages
{
    class OAuthPage : ContentPage
    {
        public string Code { get; private set; }
        public bool IsClosed { get; private set; }

        public string RedirectUrl { get; }
        public string RedirectHttpsUrl { get; }

        private object eventLock = new object();

        public OAuthPage(string title, string url, string redirectUrl)
        {
            this.Title = title;
            this.Content = this.CreateContent(url);
            this.RedirectUrl = redirectUrl;
            this.RedirectHttpsUrl = this.RedirectUrl.Replace("http://", "https://");
            this.Code = "-1";
            this.IsClosed = false;

            // The app bar is hidden on every platform except iOS.
            if (Device.RuntimePlatform != "iOS")
            {
                PageAttachedProperties.SetIsAppBarVisible(this, false);
            }
        }

        private async void Close()
        {
            await App.Current.Manager.PopPage();
        }

        Xamarin.Forms.View CreateContent(string url)
        {
            var webView = new Xamarin.Forms.WebView();
            // Navigating allows the redirect to be cancelled before it loads; Navigated catches a
            // redirect whose code was not handled there.
            webView.Navigating += HandleNavigationEvent;
            webView.Navigated += HandleNavigationEvent;
            webView.Source = new Xamarin.Forms.UrlWebViewSource() { Url = url };
            return webView;
        }

        void HandleNavigationEvent(object sender, Xamarin.Forms.WebNavigationEventArgs e)
        {
            // The lock lets only one event check and set Code and IsClosed at a time.
            lock (this.eventLock)
            {
                if (e.Url.StartsWith(RedirectUrl) || e.Url.StartsWith(RedirectHttpsUrl))
                {
                    var query = System.Net.HttpUtility.GetQueryString(e.Url);

                    if(query != null)
                    {
                        var parameters = System.Net.HttpUtility.ParseQueryString(query);
                        if (parameters.ContainsKey("code"))
                        {
                            var code = parameters["code"];
                            // The same code reported by both events is handled only once, because
                            // the second sees it already stored; the first real code differs from
                            // the initial "-1".
                            if (this.Code != code)
                            {
                                this.Code = code;

                                // Only the Navigating arguments carry Cancel, which stops the web
                                // view loading the redirect URL.
                                if (e is Xamarin.Forms.WebNavigatingEventArgs)
                                {
                                    (e as Xamarin.Forms.WebNavigatingEventArgs).Cancel = true;
                                }

                                if (this.IsClosed == false)
                                {
                                    this.IsClosed = true;
                                    this.Close();
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
