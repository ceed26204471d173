/*
 * Runs an OAuth sign-in in a modal WebView2 window and captures the authorization code.
 * ShowDialog(url, redirectUrl, deleteCookies) stores the start URL, and OnLoaded then optionally
 * clears cookies and navigates. Every navigation start is checked, and one that reaches the
 * redirect URL with a code query value sets Code and closes the window. Code starts as "-1", so if
 * that value remains, no code arrived.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using AlveMex.App;
using Microsoft.Web.WebView2.Core;
using Xamarin.Forms.Platform.WPF;

namespace AlveMex.Dialogs
{
    public partial class OAuthDialog
    {
        private Uri? _source;
        private bool _deleteCookies;

        public OAuthDialog()
        {
            InitializeComponent();

            Code = "-1";
            _source = null;
        }

        public string? Code { get; private set; }
        public string? RedirectUrl { get; private set; }
        public string? RedirectHttpsUrl { get; private set; }

        public bool? ShowDialog(string url, string redirectUrl, bool deleteCookies)
        {
            if (!WebView2Helper.IsInstalled()) {
                WebView2Helper.ShowInstallMessage();
                return false;
            }

            RedirectUrl = redirectUrl;
            RedirectHttpsUrl = RedirectUrl.Replace("http://", "https://");
            Owner = Application.Current.MainWindow;
            _source = new Uri(url);
            _deleteCookies = deleteCookies;
            // Blocks until the window closes. This class never sets DialogResult, so Code, not
            // this result, shows whether sign-in finished.
            var result = ShowDialog();

            this.webView.Dispose();

            _source = null;

            return result;
        }

        void HandleNavigationEvent(object sender, string url)
        {
            if (url != null)
            {
                if (url.StartsWith(RedirectUrl) || url.StartsWith(RedirectHttpsUrl))
                {
                    var qs = DesignerExtensions.GetQueryString(url);
                    if (qs != null)
                    {
                        var d = DesignerExtensions.ParseQueryString(qs);
                        if (d.ContainsKey("code")) {
                            Code = d["code"];
                            Close();
                        }
                    }
                }
            }
        }

        [SuppressMessage("Usage", "VSTHRD100:Avoid async void methods", Justification = "Required for Designer")]
        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_source == null)
                return;

            if (_deleteCookies)
            {
                // CoreWebView2 is only usable after this initialization. Cookies are cleared
                // before Source is set, so the sign-in page loads without a prior session.
                await webView.EnsureCoreWebView2Async();
                webView.CoreWebView2.CookieManager.DeleteAllCookies();
            }
            this.webView.Source = _source;
        }

        private void webView_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            HandleNavigationEvent(sender, e.Uri);
        }
    }
}
