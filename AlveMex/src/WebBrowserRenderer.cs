/*
 * Binds a WebBrowser view's Url and Html properties through parsers and keeps its page loaded.
 * Property changes, app resume and appearing call Reload, while sleep and disappearing cancel it.
 * When loaded is true and reloadDelay is not negative, Reload starts a background loop that
 * reloads the page again after every pause of at least one second. Otherwise it loads the page
 * once on the main thread. Each Reload cancels the previous loop through reloadCancellation before
 * starting.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

using Xamarin.Forms;

sealed class WebBrowserRenderer : BindableRenderer
{
    bool loaded;
    int reloadDelay;
    /// <summary>
    /// The URL reached by the last navigation. It lets OnBrowserPropertyChanged ignore the Url that
    /// OnNavigated writes back, so a navigation does not trigger another reload.
    /// </summary>
    string currentUrl;
    /// <summary>
    /// The first appearance always loads; later appearances reload only while loaded is true.
    /// </summary>
    bool hasAppeared;

    CancellationTokenSource reloadCancellation;

    public WebBrowserRenderer() : base(new global::AlveMex.App.Views.WebBrowser())
    {
        base.AddParser("Url", new StringDataSource(global::AlveMex.App.Views.WebBrowser.UrlProperty));
        base.AddParser("Html", new StringDataSource(global::AlveMex.App.Views.WebBrowser.HtmlProperty));

        var app = (global::AlveMex.App.App)global::Xamarin.Forms.Application.Current;
        app.Resuming += this.OnResuming;
        app.Sleeping += this.OnSleeping;

        this.GetBrowser().Navigated += this.OnNavigated;
        this.GetBrowser().PropertyChanged += this.OnBrowserPropertyChanged;
    }

    public bool IsLoaded()
    {
        return this.loaded;
    }

    public void SetLoaded(bool value)
    {
        this.loaded = value;
    }

    public int GetReloadDelay()
    {
        return this.reloadDelay;
    }

    public void SetReloadDelay(int value)
    {
        this.reloadDelay = value;
    }

    global::AlveMex.App.Views.WebBrowser GetBrowser()
    {
        return (global::AlveMex.App.Views.WebBrowser)base.GetElement();
    }

    void OnBrowserPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == global::AlveMex.App.Views.WebBrowser.UrlProperty.PropertyName)
        {
            if (this.GetBrowser().Url != this.currentUrl)
            {
                if (this.IsActive())
                {
                    this.Reload();
                }
            }
        }
        else if (e.PropertyName == global::AlveMex.App.Views.WebBrowser.HtmlProperty.PropertyName)
        {
            if (this.IsActive())
            {
                this.Reload();
            }
        }
    }

    void OnNavigated(object sender, WebNavigatedEventArgs e)
    {
        if (GetBrowser().Source is UrlWebViewSource)
        {
            var src = (UrlWebViewSource)GetBrowser().Source;
            this.currentUrl = src.Url;
            // Copies the navigated URL back into the view and the Url parser, so links the user
            // follows show up in the binding.
            this.GetBrowser().Url = this.currentUrl;

            this.GetParsers()["Url"].SetValue(GetBrowser().Url, false);
        }
    }

    void OnResuming(object sender, EventArgs e)
    {
        if (this.IsActive())
        {
            this.Reload();
        }
    }

    void OnSleeping(object sender, EventArgs e)
    {
        this.CancelReload();
    }

    public bool CanGoBack
    {
        get
        {
            return this.GetBrowser().CanGoBack;
        }
    }

    public void GoBack()
    {
        this.GetBrowser().GoBack();
    }

    public bool CanGoForward
    {
        get
        {
            return this.GetBrowser().CanGoForward;
        }
    }

    public void GoForward()
    {
        this.GetBrowser().GoForward();
    }

    public void Refresh()
    {
        this.Reload();
    }

    void LoadSource()
    {
        // Url takes precedence over Html; when both are empty, the current source is left as it
        // is.
        if (!string.IsNullOrEmpty(this.GetBrowser().Url))
        {
            this.GetBrowser().Source = new UrlWebViewSource()
            {
                Url = this.GetBrowser().Url
            };

            return;
        }

        if (!string.IsNullOrEmpty(this.GetBrowser().Html))
        {
            this.GetBrowser().Source = new HtmlWebViewSource()
            {
                Html = this.GetBrowser().Html
            };
        }
    }

    CancellationTokenSource GetReloadCancellation()
    {
        return this.reloadCancellation;
    }

    void SetReloadCancellation(CancellationTokenSource value)
    {
        this.reloadCancellation = value;
    }

    protected async Task LoadAsync(CancellationToken cancellationToken)
    {
        try
        {
            do
            {
                if (!string.IsNullOrEmpty(this.GetBrowser().Url))
                {
                    // Completes on the next navigation. The wait is bounded by the 30000 timeout,
                    // timeout and cancellation are swallowed, and the handler is detached either
                    // way.
                    var tcs = new TaskCompletionSource<bool>();

                    EventHandler<WebNavigatedEventArgs> handler = null;
                    handler = new EventHandler<WebNavigatedEventArgs>((s, e) => tcs.TrySetResult(true));

                    this.GetBrowser().Navigated += handler;

                    Device.BeginInvokeOnMainThread(() => this.LoadSource());

                    try
                    {
                        await TaskExtensions.WithTimeout(tcs.Task, 30000, cancellationToken);
                    }
                    catch { }

                    this.GetBrowser().Navigated -= handler;
                    handler = null;
                }
                else
                {
                    // Html sources are not awaited; the loop goes straight to its pause.
                    Device.BeginInvokeOnMainThread(() => this.LoadSource());
                }

                // Pauses at least 1000 ms, so a reloadDelay of 0 gives 1000 and 5000 gives 5000.
                // Cancellation throws here, and the outer catch ends the loop.
                await Task.Delay(Math.Max(1000, this.GetReloadDelay()), cancellationToken);
            }
            while (!cancellationToken.IsCancellationRequested);
        }
        catch { }
    }

    /// <summary>
    /// A Url must be a well-formed absolute URI, so text without a scheme fails and shows a toast.
    /// Non-empty Html is accepted, and when both are empty nothing is loaded.
    /// </summary>
    bool ValidateSource()
    {
        if (!string.IsNullOrEmpty(this.GetBrowser().Url))
        {
            if (Uri.IsWellFormedUriString(this.GetBrowser().Url, UriKind.Absolute))
            {
                return true;
            }

            string message = $"'{this.GetBrowser().Url}' is not a valid URL.\nPlease be sure to include a scheme (i.e. http://)";

            global::AlveMex.App.App.Current.DisplayToast(message);

            return false;
        }

        if (!string.IsNullOrEmpty(this.GetBrowser().Html))
        {
            return true;
        }

        return false;
    }

    async void Reload()
    {
        this.CancelReload();

        if (this.ValidateSource())
        {
            // A reloadDelay of 0 or more loops; a negative value loads once.
            if (this.IsLoaded() && this.GetReloadDelay() > -1)
            {
                this.SetReloadCancellation(new CancellationTokenSource());

                try
                {
                    // Awaited so that exceptions from the loop are caught here.
                    await Task.Run(() => this.LoadAsync(this.GetReloadCancellation().Token));
                }
                catch { }
            }
            else
            {
                Device.BeginInvokeOnMainThread(() => this.LoadSource());
            }
        }
    }

    protected override void OnAppearing(EventArgs e)
    {
        base.OnAppearing(e);

        if (this.IsLoaded() || !this.hasAppeared)
        {
            this.hasAppeared = true;
            this.Reload();
        }
    }

    protected override void OnDisappearing(EventArgs e)
    {
        base.OnDisappearing(e);

        this.CancelReload();
    }

    /// <summary>
    /// Exceptions are swallowed, so repeated calls from sleep, disappearing and Reload are
    /// harmless.
    /// </summary>
    void CancelReload()
    {
        try
        {
            if (this.GetReloadCancellation() != null)
            {
                this.GetReloadCancellation().Cancel();
                this.GetReloadCancellation().Dispose();
                this.SetReloadCancellation(null);
            }
        }
        catch { }
    }
}
