using Xamarin.Forms;

namespace AlveMex.App.Views
{
    /// <summary>
    /// The view of the WebBrowser element: a web view with the Url and Html it shows as bindable
    /// properties (the controller turns them into the web view's Source).
    /// </summary>
    class WebBrowser : WebView
    {
        public static readonly BindableProperty UrlProperty = BindableProperty.Create(nameof(Url), typeof(string), typeof(WebBrowser), null);
        public static readonly BindableProperty HtmlProperty = BindableProperty.Create(nameof(Html), typeof(string), typeof(WebBrowser), null);

        public string Url
        {
            get { return (string)GetValue(UrlProperty); }
            set { SetValue(UrlProperty, value); }
        }

        public string Html
        {
            get { return (string)GetValue(HtmlProperty); }
            set { SetValue(HtmlProperty, value); }
        }
    }
}
