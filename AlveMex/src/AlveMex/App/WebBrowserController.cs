using AlveMex.App.PropertyControllers;
using AlveMex.App.Views;
using AlveMex.Data;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using WebBrowser = AlveMex.App.Views.WebBrowser;

namespace AlveMex.App
{
    /// <summary>
    /// Drives a WebBrowser view from a URL or HTML source, optionally reloading it on a timer; the
    /// timer runs only while the control is loaded and the app is awake.
    /// </summary>
    class WebBrowserController : ViewController
    {
        string _currentUrl;
        bool _initialized;

        public bool AutoRefresh { get; set; }
        public int AutoRefreshInterval { get; set; }

        /// <summary>
        /// Element is created in the constructor as a WebBrowser, so this cast holds for the
        /// controller's lifetime.
        /// </summary>
        private WebBrowser _view => (WebBrowser)Element;

        public WebBrowserController() : base(new WebBrowser())
        {
            AddProperty("Url", new StringPropertyController(WebBrowser.UrlProperty));
            AddProperty("Html", new StringPropertyController(WebBrowser.HtmlProperty));

            // Navigated writes redirect targets back into Url, so the property handler must
            // compare against _currentUrl to avoid restarting on its own echo.
            _view.Navigated += _view_Navigated;
            _view.PropertyChanged += _view_PropertyChanged;
        }

        private void _view_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == WebBrowser.UrlProperty.PropertyName)
            {
                // This fires when the app sets the URL property.
                // _currentUrl can be stale do to redirects or Javascript navigation (window.location.href = ...), and if we aren't loaded / don't have an IP address yet            
                if (_view.Url != _currentUrl && IsLoaded)
                    Start();
            }
            else if (e.PropertyName == WebBrowser.HtmlProperty.PropertyName)
            {
                if (IsLoaded)
                    Start();
            }
        }

        private void _view_Navigated(object sender, Xamarin.Forms.WebNavigatedEventArgs e)
        {
            // This fires when the view's source changes via Java script or on the iOS platform when the ListView cell contains the webview gets unloaded        
            if (_view.Source is UrlWebViewSource)
            {
                UrlWebViewSource source = (UrlWebViewSource)_view.Source;
                // Recorded before setting Url so the resulting PropertyChanged sees a match and
                // does not call Start again.
                _currentUrl = source.Url;

                // Keep track of redirect URL
                _view.Url = _currentUrl;
                // The false argument is passed through unchanged; the variable is updated with the
                // redirect target.
                Properties["Url"].SetVariable(_view.Url, false);
            }
        }

        private void WebBrowser_Resuming(object sender, EventArgs e)
        {
            if (IsLoaded) Start();
        }

        private void WebBrowser_Sleeping(object sender, EventArgs e)
        {
            Stop();
        }

        [Obfuscation(Feature = "renaming", Exclude = true)]
        public bool CanGoBack => _view.CanGoBack;

        [Obfuscation(Feature = "renaming", Exclude = true)]
        public void GoBack()
        {
            _view.GoBack();
        }

        [Obfuscation(Feature = "renaming", Exclude = true)]
        public bool CanGoForward => _view.CanGoForward;

        [Obfuscation(Feature = "renaming", Exclude = true)]
        public void GoForward()
        {
            _view.GoForward();
        }

        [Obfuscation(Feature = "renaming", Exclude = true)]
        public void Refresh()
        {
            Start();
        }

        private void Navigate()
        {
            if (!string.IsNullOrEmpty(_view.Url))
            {
                // Load URL
                _view.Source = new UrlWebViewSource()
                {
                    Url = _view.Url
                };
            }
            else if (!string.IsNullOrEmpty(_view.Html))
            {
                // Load HTML
                _view.Source = new HtmlWebViewSource()
                {
                    Html = _view.Html
                };
            }
        }

        /// <summary>
        /// Non-null only while a refresh loop runs; Stop cancels, disposes and clears it.
        /// </summary>
        private CancellationTokenSource StopCancellationTokenSource { get; set; }

        protected async Task RefreshTask(CancellationToken stopCancellationToken)
        {
            try
            {
                do
                {
                    if (!string.IsNullOrEmpty(_view.Url))
                    {
                        TaskCompletionSource<bool> completionSource = new TaskCompletionSource<bool>();

                        EventHandler<WebNavigatedEventArgs> handler = (s, e) =>
                        {
                            completionSource.TrySetResult(true);
                        };

                        // Subscribed before navigating so a fast Navigated event is not missed;
                        // removed after each pass so handlers do not pile up.
                        _view.Navigated += handler;

                        Device.BeginInvokeOnMainThread(() => { Navigate(); });

                        // Wait for current page to finish loading (but do not wait longer than 30 seconds)
                        try
                        {
                            // A timeout or stop cancellation throws here and is swallowed, so a
                            // page that never finishes loading still lets the loop continue.
                            await completionSource.Task.TimeoutAfter(30000, stopCancellationToken);
                        }
                        catch 
                        {

                        }

                        _view.Navigated -= handler;
                    }
                    else
                    {
                        // If the loaded page contains no navigation (i.e. it has static HTML and no Javascript is performing redirects), then the navigation event never fires
                        Device.BeginInvokeOnMainThread(() => { Navigate(); });
                    }

                    // The interval is floored at one second, e.g. 0 or 250 waits 1000 ms;
                    // cancellation throws here and ends the loop through the outer catch.
                    await Task.Delay(Math.Max(1000, AutoRefreshInterval), stopCancellationToken);
                }
                while (!stopCancellationToken.IsCancellationRequested);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Returns false with no toast when both Url and Html are empty, so nothing is loaded.
        /// </summary>
        private bool ValidateSource()
        {
            if (!string.IsNullOrEmpty(_view.Url))
            {
                // Url takes precedence; a relative address such as "example.com" fails and Html is
                // not tried.
                if (!Uri.IsWellFormedUriString(_view.Url, UriKind.Absolute))
                {
                    // The address is not a well-formed absolute URL, so produce an error
                    string message = string.Format("'{0}' is not a valid URL.\nPlease be sure to include a scheme (i.e. http://)", _view.Url);
                    App.Current.DisplayToast(message);
                    return false;
                }

                return true;
            }

            if (!string.IsNullOrEmpty(_view.Html))
            {
                return true;
            }

            return false;
        }

        private async void Start()
        {
            // Any running refresh loop is cancelled first, so at most one loop exists per
            // controller.
            Stop();

            if (ValidateSource())
            {
                // An interval of -1 or below disables the timer and loads the page once.
                if (AutoRefresh && AutoRefreshInterval > -1)
                {
                    StopCancellationTokenSource = new CancellationTokenSource();

                    try
                    {
                        // Navigate is marshalled to the main thread inside the loop because this
                        // runs on a pool thread.
                        await Task.Run(() => { return RefreshTask(StopCancellationTokenSource.Token); });
                    }
                    catch
                    {

                    }
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() => { Navigate(); });
                }
            }
        }

        private void Stop()
        {
            try
            {
                if (StopCancellationTokenSource != null)
                {
                    StopCancellationTokenSource.Cancel();
                    StopCancellationTokenSource.Dispose();
                    StopCancellationTokenSource = null;
                }
            }
            catch
            {

            }
        }

        protected override void OnLoaded(EventArgs e)
        {
            base.OnLoaded(e);

            App app = (App)App.Current;
            app.Resuming -= WebBrowser_Resuming;
            app.Resuming += WebBrowser_Resuming;
            app.Sleeping -= WebBrowser_Sleeping;
            app.Sleeping += WebBrowser_Sleeping;

            // Automatically start if autoRefresh is true, or if Url or Html property was set BEFORE this control was loaded (i.e. indirect binding using variables).
            // If the Url/Html property is set after the control was loaded, we will start refresh via the property setter event handler
            if (AutoRefresh || _initialized == false)
            {
                _initialized = true;
                Start();
            }
        }

        protected override void OnUnloaded(EventArgs e)
        {
            base.OnUnloaded(e);

            App app = (App)App.Current;
            app.Resuming -= WebBrowser_Resuming;
            app.Sleeping -= WebBrowser_Sleeping;

            Stop();
        }
    }
}
