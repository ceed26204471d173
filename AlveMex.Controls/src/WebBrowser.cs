/*
 * Declares the bindable settings of a SimpleControl-based web view: a URL string, an Html value,
 * and an auto-refresh flag with an interval. Each is grouped under "Common" in property browsers.
 */
using System.Windows;
using System.ComponentModel;

namespace AlveMex.Controls
{
    public class WebBrowser : SimpleControl
    {
        public static readonly DependencyProperty UrlProperty =
            DependencyProperty.Register("Url", typeof(string), typeof(WebBrowser));

        [Category("Common")]
        public string Url
        {
            get => (string)GetValue(UrlProperty);
            set => SetValue(UrlProperty, value);
        }

        /// <summary>
        /// Html takes a value of the Html type and has no default, so it is null until set.
        /// </summary>
        public static readonly DependencyProperty HtmlProperty =
            DependencyProperty.Register("Html", typeof(Html), typeof(WebBrowser));

        [Category("Common")]
        public Html Html
        {
            get => (Html)GetValue(HtmlProperty);
            set => SetValue(HtmlProperty, value);
        }

        /// <summary>
        /// Auto refresh is off by default and the interval defaults to -1; the properties take any
        /// value, with no validation here.
        /// </summary>
        public static readonly DependencyProperty AutoRefreshProperty =
            DependencyProperty.Register("AutoRefresh", typeof(bool), typeof(WebBrowser), new PropertyMetadata(false));

        [Category("Common")]
        public bool AutoRefresh
        {
            get => (bool)GetValue(AutoRefreshProperty);
            set => SetValue(AutoRefreshProperty, value);
        }

        public static readonly DependencyProperty AutoRefreshIntervalProperty =
            DependencyProperty.Register("AutoRefreshInterval", typeof(int), typeof(WebBrowser), new PropertyMetadata(-1));

        [Category("Common")]
        public int AutoRefreshInterval
        {
            get => (int)GetValue(AutoRefreshIntervalProperty);
            set => SetValue(AutoRefreshIntervalProperty, value);
        }

        public bool CanGoBack { get; }

        public bool CanGoForward { get; }
    }
}
