/*
 * Presents a media browsing view and turns its events into navigation through a
 * MediaBrowserHandler, which holds the current server, renderer, container and child list. The
 * constructor binds the view to the handler and registers named properties that map to the view's
 * bindable properties or to its item and selected-item appearances. FinishedLoadingExtraProperties
 * must run next: it picks the start container, subscribes to the handler's events, binds optional
 * renderer and server variables, and starts the handler. A browse starting while the view is
 * unloaded is cancelled and marked dirty so OnLoaded can repeat it; a finished browse is wrapped
 * into MediaBrowserItem objects and pushed to the view. As an ICameraConnection it serves the
 * view's cached images as MJPEG streams.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using System.Reflection;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Net.Http;

using Newtonsoft.Json;

using Xamarin.Forms;
using Xamarin.Essentials;
using Xamarin.Forms.Extended;

using AlveMex.Communication;
using AlveMex.Data;
using AlveMex.Upnp;
using GridView = Xamarin.Forms.Extended.GridView;
using Variable = AlveMex.App.Interactivity.Variable;

namespace AlveMex.App
{
    class MediaBrowserController : ViewController, ICameraConnection
    {
        /// <summary>
        /// Created only when RendererVariable names a variable; a non-null value is also what lets
        /// HandleRendererVariableChanged act.
        /// </summary>
        Variable _rendererVariable;
        Variable _serverVariable;
        /// <summary>
        /// Built in the constructor with this controller and shared with the view; the view items
        /// are built from its Children list.
        /// </summary>
        MediaBrowserHandler _handler;
        /// <summary>
        /// Set when a browse was cancelled because the view was not loaded, so OnLoaded knows to
        /// browse again; cleared when a browse is allowed to proceed.
        /// </summary>
        bool _isDirty;
        /// <summary>
        /// Casts Element on each access; the cast holds because the constructor hands a
        /// MediaBrowserElement to the base class.
        /// </summary>
        internal new Views.MediaBrowserElement _view { get { return (Views.MediaBrowserElement)Element; } }

        /// <summary>
        /// Holds layout settings only: sizes and spacings are doubles, while alignments and margins
        /// are kept as strings.
        /// </summary>
        internal class MediaItemLayout
        {
            public double ItemWidth { get; set; }
            public double HorizontalSpacing { get; set; }
            public double VerticalSpacing { get; set; }
            public string ItemAlignment { get; set; }
            public string TitleAlignment { get; set; }
            public string ImageAlignment { get; set; }
            public double ItemHeight { get; set; }
            public string ImageMargin { get; set; }
            public string TitleMargin { get; set; }
        }

        /// <summary>
        /// The handler is created and given to the view before any property is registered, and the
        /// renderer's selection event is subscribed here so taps are handled from the start.
        /// </summary>
        public MediaBrowserController(string name) : base(new Views.MediaBrowserElement())
        {
            _name = name;
            _view.ViewController = this;
            _handler = new MediaBrowserHandler(this);
            _view.Handler = _handler;
            _view.ShowIconAsMonochrome = false;
            _view.EnableScrollEvents = true;
            _view.SelectedIndexChangedByRenderer += HandleSelectedIndexChanged;
            _view.PadFontIcons = true;

            AddProperty("Title", new PropertyControllers.StringPropertyController(Views.MediaBrowserElement.TitleProperty));
            AddProperty("SelectedItem", new PropertyControllers.ObjectPropertyController(Views.MediaBrowserElement.SelectedItemProperty));
            AddProperty("CanGoBack", new PropertyControllers.BooleanPropertyController(Views.MediaBrowserElement.CanGoBackProperty));

            AddProperty("ItemWidth", new PropertyControllers.ScaledDoublePropertyController(Selector.ItemWidthProperty));
            AddProperty("Columns", new PropertyControllers.IntegerPropertyController(GridView.ColumnsProperty));
            AddProperty("HorizontalSpacing", new PropertyControllers.ScaledDoublePropertyController(GridView.HorizontalSpacingProperty));
            AddProperty("VerticalSpacing", new PropertyControllers.ScaledDoublePropertyController(GridView.VerticalSpacingProperty));
            AddProperty("ItemHeight", new PropertyControllers.ScaledDoublePropertyController(Selector.ItemHeightProperty));

            AddProperty("ItemPadding", new PropertyControllers.ThicknessPropertyController(Selector.ItemPaddingProperty));
            AddProperty("HorizontalContentAlignment", new PropertyControllers.HorizontalContentAlignmentPropertyController(GridView.HorizontalContentAlignmentProperty));
            AddProperty("VerticalContentAlignment", new PropertyControllers.VerticalContentAlignmentPropertyController(Selector.VerticalContentAlignmentProperty));
            AddProperty("IconPosition", new PropertyControllers.IconPositionPropertyController(Selector.IconPositionProperty));
            AddProperty("IconSpacing", new PropertyControllers.ScaledDoublePropertyController(Selector.IconSpacingProperty));
            AddProperty("IconSize", new PropertyControllers.ScaledDoublePropertyController(Selector.IconSizeProperty));
            AddProperty("ShowAsMonochrome", new PropertyControllers.BooleanPropertyController(Selector.ShowIconAsMonochromeProperty));
            AddProperty("Border", new PropertyControllers.ColorPropertyController(Selector.BorderColorProperty, Xamarin.Forms.Color.Transparent));
            AddProperty("BorderThickness", new PropertyControllers.ScaledDoublePropertyController(Selector.BorderWidthProperty, 0));
            AddProperty("CornerRadius", new PropertyControllers.ScaledIntPropertyController(Selector.CornerRadiusProperty, 0));
            AddProperty("Foreground", new PropertyControllers.ColorPropertyController(Selector.ForegroundColorProperty, Xamarin.Forms.Extended.Theme.ForegroundColor));
            AddProperty("FontFamily", new PropertyControllers.StringPropertyController(Selector.FontFamilyProperty));
            AddProperty("FontSize", new PropertyControllers.FontSizePropertyController(Selector.FontSizeProperty));
            AddProperty("FontStyle", new PropertyControllers.FontStylePropertyController(Selector.FontStyleProperty));
            AddProperty("FontWeight", new PropertyControllers.FontWeightPropertyController(Selector.FontWeightProperty));

            // The same ExtendedAppearance keys are registered twice below; the third argument
            // decides whether a name writes to the normal item appearance or to the selected item
            // appearance.
            AddProperty("ItemBackground", new PropertyControllers.ColorPropertyController(ExtendedAppearance.BackgroundColorProperty, Xamarin.Forms.Color.Transparent), _view.ItemAppearance);
            AddProperty("ItemForeground", new PropertyControllers.ColorPropertyController(ExtendedAppearance.ForegroundColorProperty, Xamarin.Forms.Extended.Theme.ForegroundColor), _view.ItemAppearance);
            AddProperty("ItemFontFamily", new PropertyControllers.StringPropertyController(ExtendedAppearance.FontFamilyProperty), _view.ItemAppearance);
            AddProperty("ItemFontSize", new PropertyControllers.FontSizePropertyController(ExtendedAppearance.FontSizeProperty), _view.ItemAppearance);
            AddProperty("ItemFontStyle", new PropertyControllers.FontStylePropertyController(ExtendedAppearance.FontStyleProperty), _view.ItemAppearance);
            AddProperty("ItemFontWeight", new PropertyControllers.FontWeightPropertyController(ExtendedAppearance.FontWeightProperty), _view.ItemAppearance);

            AddProperty("SelectedItemBackground", new PropertyControllers.ColorPropertyController(ExtendedAppearance.BackgroundColorProperty, Xamarin.Forms.Color.Transparent), _view.SelectedItemAppearance);
            AddProperty("SelectedItemForeground", new PropertyControllers.ColorPropertyController(ExtendedAppearance.ForegroundColorProperty, Xamarin.Forms.Extended.Theme.ForegroundColor), _view.SelectedItemAppearance);
            AddProperty("SelectedItemFontFamily", new PropertyControllers.StringPropertyController(ExtendedAppearance.FontFamilyProperty), _view.SelectedItemAppearance);
            AddProperty("SelectedItemFontSize", new PropertyControllers.FontSizePropertyController(ExtendedAppearance.FontSizeProperty), _view.SelectedItemAppearance);
            AddProperty("SelectedItemFontStyle", new PropertyControllers.FontStylePropertyController(ExtendedAppearance.FontStyleProperty), _view.SelectedItemAppearance);
            AddProperty("SelectedItemFontWeight", new PropertyControllers.FontWeightPropertyController(ExtendedAppearance.FontWeightProperty), _view.SelectedItemAppearance);
        }

        /// <summary>
        /// Starting container for FinishedLoadingExtraProperties, so it must be set before that
        /// call.
        /// </summary>
        public string DefaultContainerID { get; set; } = "0";

        /// <summary>
        /// Overwritten by the variable's current value when RendererVariable is set.
        /// </summary>
        public string DefaultRenderer { get; set; }

        public string DefaultServer { get; set; }

        /// <summary>
        /// Name of a variable to follow; when non-empty, FinishedLoadingExtraProperties takes the
        /// renderer from it and reacts to its later changes.
        /// </summary>
        public string RendererVariable { get; set; }

        public string ServerVariable { get; set; }

        public bool HasImageCached(string url)
        {
            return _view.HasImageCached(url);
        }

        string _name;

        /// <summary>
        /// IsConnected returns true on every call, and nothing in this class raises Connected.
        /// </summary>
        public bool IsConnected { get { return true; } }

        public event EventHandler Connected;

        /// <summary>
        /// Every source is described as MJPEG with RefreshRate -1, and its URL is passed through
        /// unchanged; GetStream later uses that URL as the key into the view's image cache.
        /// </summary>
        public StreamProperties GetStreamProperties(string source)
        {
            return new StreamProperties
            {
                Codec = StreamDecoder.Mjpeg,
                RefreshRate = -1,
                Url = source
            };
        }

        /// <summary>
        /// Throws NotSupportedException on every call.
        /// </summary>
        public Task<CameraStream> GetPoster(CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Completes at once without taking anything.
        /// </summary>
        public Task TakeSnapshot(CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// Wraps the view's cached image for the URL; the cancellation token is not passed on.
        /// </summary>
        public async Task<CameraStream> GetStream(string url, CancellationToken cancellationToken)
        {
            return new CameraStream(await _view.GetCachedImage(url));
        }

        /// <summary>
        /// This and the following navigation methods only forward to the handler; in this class the
        /// view items change only in its event handlers.
        /// </summary>
        [ObfuscationAttribute(Feature = "renaming", Exclude = true)]
        public void ClearSelection()
        {
            _handler.ClearSelection();
        }

        [ObfuscationAttribute(Feature = "renaming", Exclude = true)]
        public void GoToNowPlaying()
        {
            _handler.GoToNowPlaying();
        }

        [ObfuscationAttribute(Feature = "renaming", Exclude = true)]
        public void GoToRoot()
        {
            _handler.GoToRoot();
        }

        [ObfuscationAttribute(Feature = "renaming", Exclude = true)]
        public void GoBack()
        {
            _handler.GoBack();
        }

        [ObfuscationAttribute(Feature = "renaming", Exclude = true)]
        public void GoForward()
        {
            _handler.GoForward();
        }

        [ObfuscationAttribute(Feature = "renaming", Exclude = true)]
        public string Title {
            get
            {
                return _handler.ContainerTitle;
            }
        }

        void UpdateAppearance(ExtendedAppearance calculatedAppearance)
        {
        }

        /// <summary>
        /// Back is offered only when a container ID is set and a server is chosen: ContainerID "0"
        /// with a server gives true, while an empty ID or a null server gives false.
        /// </summary>
        void UpdateBackButton()
        {
            _view.CanGoBack = !String.IsNullOrEmpty(_handler.ContainerID) && _handler.Server != null;
        }

        /// <summary>
        /// Order matters: the start container and back button are set before subscribing, and every
        /// handler event is subscribed before Start so the first Browsing and Browsed events are
        /// caught.
        /// </summary>
        public override void FinishedLoadingExtraProperties()
        {
            base.FinishedLoadingExtraProperties();

            _handler.ContainerID = DefaultContainerID;
            UpdateBackButton();

            _handler.Browsing += HandleControllerBrowsing;
            _handler.Browsed += HandleControllerBrowsed;
            _handler.BrowsingTerminated += _controller_BrowsingTerminated;
            _handler.SelectionReset += _controller_SelectionReset;
            _handler.ChildrenUpdated += _handler_ChildrenUpdated;

            if (!string.IsNullOrEmpty(RendererVariable))
            {
                // The handler receives the variable before Initialize, and the variable's current
                // value then replaces DefaultRenderer, so a configured default is overridden.
                _rendererVariable = new Variable(RendererVariable, false);
                _handler.RendererVariable = _rendererVariable;
                _rendererVariable.Initialize(ContextController);
                _rendererVariable.VariableChanged += HandleRendererVariableChanged;
                DefaultRenderer = _rendererVariable.VariableValue;
            }

            if (!string.IsNullOrEmpty(ServerVariable))
            {
                _serverVariable = new Variable(ServerVariable, false);
                _handler.ServerVariable = _serverVariable;
                _serverVariable.Initialize(ContextController);
                _serverVariable.VariableChanged += HandleServerVariableChanged;
                DefaultServer = _serverVariable.VariableValue;
            }

            // With neither a renderer nor a server the handler is not started here; it waits for a
            // variable change or a navigation call.
            if (!string.IsNullOrEmpty(DefaultRenderer) || !string.IsNullOrEmpty(DefaultServer))
            {
                _handler.Start(DefaultRenderer, DefaultServer, null);
            }
        }

        /// <summary>
        /// Refreshes the items already shown instead of rebuilding the list from the handler's
        /// children.
        /// </summary>
        void _handler_ChildrenUpdated(object sender, EventArgs e)
        {
            _view.UpdateViewItems();
        }

        /// <summary>
        /// A browse cancelled while unloaded is repeated only if none is running, using null
        /// arguments; otherwise downloads stopped by OnUnloaded or by a browse start are resumed.
        /// </summary>
        protected override void OnLoaded(EventArgs e)
        {
            base.OnLoaded(e);

            if (_isDirty && !_handler.IsBrowsing)
            {
                _handler.Browse(null, null, false, null, false);
            }
            else
            {
                _view.ResumeDownloads();
            }
        }

        /// <summary>
        /// Pairs with ResumeDownloads in OnLoaded so an unloaded view does not keep fetching
        /// images.
        /// </summary>
        protected override void OnUnloaded(EventArgs e)
        {
            base.OnUnloaded(e);

            _view.CancelDownloads();
        }

        void _controller_SelectionReset(object sender, EventArgs e)
        {
            // Writes only when something is selected, so an unchanged -1 is not assigned again.
            if (_view.SelectedIndex != -1)
            {
                _view.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Undoes the state set when a browse proceeds: the view is enabled again, downloads resume
        /// and the back button is re-evaluated.
        /// </summary>
        void _controller_BrowsingTerminated(object sender, EventArgs e)
        {
            UpdateBackButton();
            _view.IsEnabled = true;
            _view.ResumeDownloads();
        }

        /// <summary>
        /// Also sets ParentId on the media object itself, so the object records the container it
        /// was listed under.
        /// </summary>
        MediaBrowserItem CreateMediaBrowserItem(IMediaObject mediaObject, string parentId)
        {
            MediaBrowserItem item = new MediaBrowserItem(_view);
            item.Text = mediaObject.Title;
            item.MediaObject = mediaObject;
            item.Icon = _view.GetBrowserItemImage(mediaObject);
            item.DefaultIcon = mediaObject.FontIcon;
            mediaObject.ParentId = parentId;
            return item;
        }

        /// <summary>
        /// The new variable value is passed to the handler unchanged, including null.
        /// </summary>
        void HandleRendererVariableChanged(object sender, string e)
        {
            if (_rendererVariable != null)
            {
                _handler.SetRenderer(e);
            }
        }

        /// <summary>
        /// A null value is ignored; otherwise SetServer runs only when the name differs from the
        /// current server's or is empty. With current server "A", a new "A" does nothing and "B"
        /// switches; with no server, any non-null name switches.
        /// </summary>
        void HandleServerVariableChanged(object sender, string e)
        {
            string newServer = e;

            if (_serverVariable != null && newServer != null)
            {
                string devName = newServer;
                string oldServer = _handler.Server != null ? _handler.Server.Name : null;
                if (devName != oldServer || devName == string.Empty)
                {
                    _handler.SetServer(devName, _handler.ContainerID, true, false, true, null, false);
                }
            }
        }

        /// <summary>
        /// Each child is wrapped with the current ContainerID as its parent, and the back button is
        /// updated before the new items are shown at the handler's initial position.
        /// </summary>
        void HandleControllerBrowsed(object sender, EventArgs e)
        {
            _view.IsScrollManagerEnabled = true;
            List<MediaBrowserItem> viewItems = new List<MediaBrowserItem>();
            foreach (IMediaObject mediaObject in _handler.Children.Items)
            {
                viewItems.Add(CreateMediaBrowserItem(mediaObject, _handler.ContainerID));
            }
            UpdateBackButton();
            UpdateViewItems(viewItems, _handler.Children.InitialPosition, Title);
        }

        /// <summary>
        /// Downloads are cancelled whether or not the browse goes ahead; an unloaded view cancels
        /// the browse and keeps only the dirty flag.
        /// </summary>
        void HandleControllerBrowsing(object sender, CancelEventArgs e)
        {
            e.Cancel = (!IsLoaded);
            _view.CancelDownloads();

            if (e.Cancel)
            {
                _isDirty = true;
                _view.CanGoBack = false;

                // Unless the server can reuse its media items, the handler's child list is cleared
                // and the view is emptied with no title, which UpdateViewItems does not report as
                // a navigation.
                if (!(_handler?.Server?.CanReuseMediaItems() == true))
                {
                    if (_handler?.Children?.Items != null)
                    {
                        _handler.Children.Items.Clear();
                    }

                    UpdateViewItems(new List<MediaBrowserItem>(), -1, String.Empty);
                }
            }
            else
            {
                // The view stays disabled until Browsed or BrowsingTerminated enables it again.
                _isDirty = false;
                _view.IsEnabled = false;
            }
        }
        /// <summary>
        /// Returns the object's position among the items of the same runtime type before it,
        /// matched by reference, or -1 if it is absent. For items [Audio a, Video v, Audio b], b
        /// gives 1 and v gives 0.
        /// </summary>
        int GetIndexByType(IMediaObject mediaObject)
        {
            int index = 0;
            foreach (MediaBrowserItem item in _view.ItemsSource)
            {
                if (item.MediaObject == mediaObject)
                {
                    return index;
                }

                if (item.MediaObject.GetType() == mediaObject.GetType())
                {
                    index++;
                }
            }

            return -1;
        }
        /// <summary>
        /// The index is read before ClearSelection may reset it to -1, so the tap is still handled
        /// after the highlight is cleared.
        /// </summary>
        void HandleSelectedIndexChanged(object sender, EventArgs e)
        {
            int selectedIndex = _view.SelectedIndex;

            if (_view.ClearSelection)
            {
                _view.SelectedIndex = -1;
            }

            // Taps are ignored while unloaded or when the index falls outside the current items.
            if (IsLoaded && selectedIndex >= 0 && selectedIndex < _view.ItemsSource.Count)
            {
                IMediaObject mediaObject = ((MediaBrowserItem)_view.ItemsSource[selectedIndex]).MediaObject;

                switch (mediaObject.MediaType)
                {
                    case MediaType.Unknown:
                        {
                            App.Current.DisplayToast("Unknown media type");
                            break;
                        }
                    // A container with its own server switches the handler to that server and
                    // container, then updates the server variable; without one it is browsed on
                    // the current server.
                    case MediaType.Container:
                        {
                            if (mediaObject.Server != null)
                            {
                                _handler.SetServer(mediaObject.Server, mediaObject.Id, true, true, false, mediaObject, true);
                                if (_serverVariable !=  null)
                                {
                                    _serverVariable.SetVariableValue(mediaObject.Server, false);
                                }
                            }
                            else
                            {
                                _handler.Browse(mediaObject);
                            }
                            break;
                        }
                    // A playable item runs the renderer's default click command, with the item's
                    // index counted among items of its type; the URI and click event are sent even
                    // when no renderer is set.
                    default:
                        {
                            int index = GetIndexByType(mediaObject);
                            if (_handler.Renderer != null)
                            {
                                string command = _handler.Renderer.GetDefaultItemClickCommand(_handler.Server, _handler.ContainerID);
                                _handler.ExecuteCommand(mediaObject, command, index);
                            }
                            MediaItemUri uri = new MediaItemUri(mediaObject.ResourceUri, mediaObject.MediaType, mediaObject.SourceVariable, _name);
                            _view.SelectedItem = uri;
                            _view.SendItemClicked();
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// The first item marked IsSelected wins; if there is none, IndexOf(null) gives -1. The
        /// selection is reset before ItemsSource is replaced so the old index never applies to the
        /// new list. With the fourth item selected, FirstVisibleItem and SelectedIndex both become
        /// 3; with none, FirstVisibleItem is firstVisibleItem and SelectedIndex is -1.
        /// </summary>
        void UpdateViewItems(List<MediaBrowserItem> viewItems, int firstVisibleItem, string title)
        {
            MediaBrowserItem selectedItem = viewItems.Where(x => x.MediaObject.IsSelected).FirstOrDefault();
            int selectedIndex = viewItems.IndexOf(selectedItem);
            _view.SelectedIndex = -1;

            List<SelectorItem> selectorItems = new List<SelectorItem>();
            foreach (MediaBrowserItem item in viewItems)
            {
                selectorItems.Add(item);
            }
            _view.FirstVisibleItem = selectedIndex != -1 ? selectedIndex : firstVisibleItem;
            _view.ItemsSource = selectorItems;
            _view.SelectedIndex = selectedIndex;
            _view.IsEnabled = true;
            _view.Title = title;

            // Navigation is reported only when there is a title or at least one item, so the empty
            // reset done for a cancelled browse stays silent.
            if (!string.IsNullOrEmpty(title) || viewItems.Count > 0)
            {
                _view.SendNavigated();
            }
        }
    }

    /// <summary>
    /// A selector entry that carries the media object it shows and a font icon kept as its default
    /// icon.
    /// </summary>
    class MediaBrowserItem : SelectorItem
    {
        public FontSymbol DefaultIcon { get; set; }
        public IMediaObject MediaObject { get; set; }

        public MediaBrowserItem(Views.MediaBrowserElement mediaBrowser) : base(mediaBrowser)
        {
        }
    }
}
