using System;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.App.Icons;
using AlveMex.Upnp;
using Xamarin.Forms;

namespace AlveMex.App.Views
{
    /// <summary>
    /// The grid of a media browser: the items of the current container with their pictures (loaded
    /// for the rows on screen), the container's title, whether there is a way back, and the item
    /// clicked last. Navigated and ItemClicked are the page's events of the browser.
    /// </summary>
    public class MediaBrowserElement : GridViewWithScrollManager
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(MediaBrowserElement), null, BindingMode.TwoWay);
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(MediaBrowserElement), null, BindingMode.TwoWay);
        public static readonly BindableProperty CanGoBackProperty = BindableProperty.Create(nameof(CanGoBack), typeof(bool), typeof(MediaBrowserElement), false, BindingMode.TwoWay);

        public event EventHandler Navigated;
        public event EventHandler ItemClicked;

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public bool CanGoBack
        {
            get { return (bool)GetValue(CanGoBackProperty); }
            set { SetValue(CanGoBackProperty, value); }
        }

        /// <summary>
        /// When set, the selection is cleared again right after a click.
        /// </summary>
        public bool ClearSelection { get; set; }

        /// <summary>
        /// Font icons are drawn with padding (all but event browsers), read by the platform renderer.
        /// </summary>
        public bool PadFontIcons { get; set; }

        /// <summary>
        /// The platform reports scrolling (SendScroll), which loads the pictures on screen.
        /// </summary>
        public bool EnableScrollEvents { get; set; }

        /// <summary>
        /// The controller, which also decides whether downloads may run (while it is loaded).
        /// </summary>
        internal MediaBrowserController ViewController
        {
            get { return (MediaBrowserController)GetSettings(); }
            set { SetSettings(value); }
        }

        internal MediaBrowserHandler Handler { get; set; }

        /// <summary>
        /// An item with a picture shows its font icon until the picture is downloaded.
        /// </summary>
        internal ImageSource GetBrowserItemImage(IMediaObject mediaObject)
        {
            // A symbol that has no glyph in the icon fonts (a receiver's input: Music, Server ...)
            // shows no icon.
            if (!FontIconFactory.TryGetFontIcon(mediaObject.FontIcon.ToString(), out _, out _))
                return null;
            if (!string.IsNullOrEmpty(mediaObject.IconUri))
                return FontIconFactory.GetPlaceholderIconSource(mediaObject.IconUri, mediaObject.FontIcon);

            return FontIconFactory.GetFontIconSource(mediaObject.FontIcon);
        }

        /// <summary>
        /// The server fills in the items on screen that it listed as placeholders (a receiver's
        /// list, read a page at a time); those that changed are shown again.
        /// </summary>
        protected override async Task UpdateDataAfterScroll(int firstVisibleItem, int visibleItemCount, CancellationToken cancellationToken)
        {
            var server = Handler?.Server;
            var children = Handler?.Children;
            if (server == null || children == null)
                return;
            await server.UpdateMediaItemsOnScroll(children, firstVisibleItem, visibleItemCount, cancellationToken);
            Device.BeginInvokeOnMainThread(() =>
            {
                bool changed = false;
                foreach (var item in ItemsSource)
                {
                    if (item is MediaBrowserItem browserItem && browserItem.Text != browserItem.MediaObject.Title)
                    {
                        browserItem.Text = browserItem.MediaObject.Title;
                        browserItem.Icon = GetBrowserItemImage(browserItem.MediaObject);
                        changed = true;
                    }
                }
                if (changed)
                    UpdateViewItems();
            });
        }

        /// <summary>
        /// The items changed in place (e.g. the one playing now): the platform shows them again.
        /// </summary>
        public void UpdateViewItems()
        {
            OnPropertyChanged(nameof(ItemsSource));
        }

        public void SendNavigated()
        {
            Navigated?.Invoke(this, EventArgs.Empty);
        }

        public void SendItemClicked()
        {
            ItemClicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
