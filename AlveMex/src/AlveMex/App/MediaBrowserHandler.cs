using AlveMex.Communication;
using AlveMex.Exceptions;
using AlveMex.Upnp;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Net;
using Variable = AlveMex.App.Interactivity.Variable;

namespace AlveMex.App
{
    class MediaBrowserHandler
    {
        private Stack<IMediaObject> _history = new Stack<IMediaObject>();
        private Dictionary<string, NowPlayingInfo> _clickHistory = new Dictionary<string, NowPlayingInfo>();
        private readonly SemaphoreSlim _browsingSemaphore = new SemaphoreSlim(1, 1);
        private readonly SemaphoreSlim _goBackSemaphore = new SemaphoreSlim(1, 1);
        private string _containerID;
        private string _rendererKey;
        private readonly object _cancelLock = new object();
        private MediaBrowserController _controller;

        /// <summary>
        /// Next container to change browsing to
        /// </summary>
        private string _nextContainerId;

        /// <summary>
        /// Next container to change browsing to
        /// </summary>
        private IMediaObject _nextContainer;

        /// <summary>
        /// Cancellation token used when requesting container items
        /// </summary>
        private CancellationTokenSource _browseCancellationTokenSource;

        /// <summary>
        /// The server requested by the user.
        /// This server may not be connected.
        /// </summary>
        private string _requestedServer;

        internal class MediaBrowserCommand
        {
            /// <summary>
            /// Command used to clear selection
            /// </summary>
            internal const string ClearSelection = "ClearSelection";

            /// <summary>
            /// Command used to set current renderer
            /// </summary>
            internal const string SetRenderer = "SetRenderer";

            /// <summary>
            /// Command used to set current server
            /// </summary>
            internal const string SetServer = "SetServer";

            /// <summary>
            /// Command used to go back
            /// </summary>
            internal const string GoBack = "GoBack";

            /// <summary>
            /// Command used to go to the container of the content currently played
            /// </summary>
            internal const string GoToNowPlaying = "GoToNowPlaying";

            /// <summary>
            /// Command used to go to the root page
            /// </summary>
            internal const string GoToRoot = "GoToRoot";

            /// <summary>
            /// Command used to play the selected item
            /// </summary>
            internal const string PlayNow = "PlayNow";

            /// <summary>
            /// Command used to play the selected item after the current item
            /// </summary>
            internal const string PlayNext = "PlayNext";

            ///<summary>
            /// Command used to play the selected item
            /// </summary>
            internal const string SonosPlayNow = "SonosPlayNow";

            /// <summary>
            /// Command used to play the selected item after the current item
            /// </summary>
            internal const string SonosPlayNext = "SonosPlayNext";

            /// <summary>
            /// Command used add the selected item to the queue
            /// </summary>
            internal const string SonosAddToQueue = "SonosAddToQueue";

            /// <summary>
            /// Command used when replacing the current queue with the selected item
            /// </summary>
            internal const string SonosReplaceQueue = "SonosReplaceQueue";

            internal const string SonosPlayTrack = "SonosPlayTrack";

            internal const string SonosRemoveTrack = "SonosRemoveTrack";

            internal const string SonosClearQueue = "SonosClearQueue";

            internal const string SonosPlayLineIn = "SonosPlayLineIn";

            /// <summary>
            /// Command used to refresh the list
            /// </summary>
            internal const string Refresh = "Refresh";
        }

        /// <summary>
        /// Fired when browsing will start.
        /// </summary>
        public event EventHandler<CancelEventArgs> Browsing;

        /// <summary>
        /// Fired when browsing is over
        /// </summary>
        public event EventHandler Browsed;

        /// <summary>
        /// Fired when browsing was terminated
        /// </summary>
        public event EventHandler BrowsingTerminated;

        /// <summary>
        /// Fired when the selected item should be reset
        /// </summary>
        public event EventHandler SelectionReset;

        /// <summary>
        /// Fired when current children are updated.
        /// </summary>
        public event EventHandler ChildrenUpdated;

        public MediaBrowserHandler(MediaBrowserController controller)
        {
            _controller = controller;
        }

        /// <summary>
        /// True if browsing for new items.
        /// </summary>
        public bool IsBrowsing
        {
            get
            {
                // A count of 0 means BrowseInternal or CancelAndWaitForBrowseToFinish holds the
                // semaphore.
                return _browsingSemaphore.CurrentCount == 0;
            }
        }

        public string ContainerTitle
        {
            get
            {
                return Container != null && Container.Title != null ? Container.Title : string.Empty;
            }
        }

        public string ContainerID
        {
            get
            {
                return _containerID;
            }
            set
            {
                _containerID = value;
            }
        }

        /// <summary>
        /// The children to the current container.
        /// </summary>
        public MediaBrowserItemCollection Children
        {
            get;
            private set;
        }

        /// <summary>
        /// The object that represents the current container.
        /// </summary>
        public IMediaObject Container
        {
            get; private set;
        }

        /// <summary>
        /// Renderer to use.
        /// </summary>
        public IMediaRenderer Renderer
        {
            get; private set;
        }

        /// <summary>
        /// The current server to use.
        /// </summary>
        public IMediaServer Server
        {
            get; private set;
        }

        public Variable RendererVariable
        {
            get; set;
        }

        public Variable ServerVariable
        {
            get; set;
        }

        /// <summary>
        /// Splits "name?a=1&amp;b=2" into the name "name" and its parsed query; with no '?' the
        /// parameters are null, so commands that read parameters need a query.
        /// </summary>
        private static void GetAppCommand(string commandText, out string name, out Dictionary<string, string> parameters)
        {
            var commandSplitIndex = commandText.IndexOf('?');
            if (commandSplitIndex != -1)
            {
                var parameterList = commandText.Substring(commandSplitIndex + 1, commandText.Length - (commandSplitIndex + 1));
                name = commandText.Substring(0, commandSplitIndex);
                parameters = HttpUtility.ParseQueryString(parameterList);
            }
            else
            {
                name = commandText;
                parameters = null;
            }
        }

        /// <summary>
        /// Remember the last clicked container for the current renderer
        /// </summary>
        /// <param name="containerId"></param>
        public void UpdateRendererLastClicked(string containerId)
        {
            // Nothing is stored until SetRenderer has set a key, which needs both a renderer name
            // and a RendererVariable name.
            if (!string.IsNullOrEmpty(_rendererKey))
            {
                // Stores the requested server, which may not be connected yet, so GoToLastLocation
                // can reopen it.
                var newLastClickInfo = new NowPlayingInfo(_requestedServer, containerId);
                _clickHistory[_rendererKey] = newLastClickInfo;
            }
        }

        private void AddToHistory(IMediaObject obj)
        {
            // Only containers from a connected server are kept for going back.
            if (Server != null && Server.IsConnected)
                _history.Push(obj);
        }

        public void Browse(IMediaObject obj, bool addToHistory = false)
        {
            Browse(obj.Id, obj, false, null, addToHistory);
        }

        public void Browse(string containerID = null, IMediaObject container = null, bool updateServerOnError = false, string targetServerOnError = null, bool addToHistory = false)
        {
            // Cancelled here as well as in BrowseInternal, so a running browse stops before the
            // Browsing handlers are asked.
            CancelBrowse();
            // Browsing handlers run on the main thread and may cancel; a cancelled request is kept
            // for the next call rather than dropped.
            Device.BeginInvokeOnMainThread(() =>
            {
                CancelEventArgs e = new CancelEventArgs();
                OnBrowsing(e);
                if (!e.Cancel)
                {
                    _ = Task.Run(() =>
                      {
                          BrowseInternal(containerID, container, updateServerOnError, targetServerOnError, addToHistory);
                      });
                }
                else
                {
                    if (containerID != null)
                        _nextContainerId = containerID;
                    if (container != null)
                        _nextContainer = container;
                }
            });
        }

        /// <summary>
        /// Compares ids only, position by position; changed titles or other fields with the same
        /// ids count as equal.
        /// </summary>
        private bool AreEqual(MediaBrowserItemCollection oldItems, MediaBrowserItemCollection newItems)
        {
            if (oldItems.Items.Count == newItems.Items.Count)
            {
                for (int i = 0; i < newItems.Items.Count; i++)
                {
                    IMediaObject oldItem = oldItems.Items[i];
                    IMediaObject newItem = newItems.Items[i];
                    if (oldItem.Id != newItem.Id)
                        return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// The lock keeps two callers from cancelling and disposing the same source at once;
        /// exceptions from a source already disposed are ignored.
        /// </summary>
        private void CancelBrowse()
        {
            lock (_cancelLock)
            {
                if (_browseCancellationTokenSource != null)
                {
                    try
                    {
                        if (!_browseCancellationTokenSource.IsCancellationRequested)
                            _browseCancellationTokenSource.Cancel();
                        _browseCancellationTokenSource.Dispose();
                        _browseCancellationTokenSource = null;
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Runs on a pool thread with no caller awaiting it, so every failure must end inside the
        /// catch below; each path either raises Browsed or BrowsingTerminated on the main thread,
        /// and the semaphore is always released in finally.
        /// </summary>
        private async void BrowseInternal(string containerID, IMediaObject container, bool updateServerOnError, string targetServerOnError, bool addToHistory)
        {
            // Cancels a browse still running so it lets go of the semaphore sooner; only one
            // browse holds the semaphore at a time.
            CancelBrowse();
            await _browsingSemaphore.WaitAsync();
            // Created while holding the semaphore, so the source belongs to the browse that now
            // runs.
            _browseCancellationTokenSource = new CancellationTokenSource();
            // A browse gives up after 15000 ms, so a server that never answers ends in
            // BrowsingTerminated rather than leaving IsBrowsing true.
            _browseCancellationTokenSource.CancelAfter(15000);
            var cancellationToken = _browseCancellationTokenSource.Token;
            try
            {
                // A null id falls back first to the container saved while a Browsing handler
                // cancelled, then to the current one.
                if (containerID == null)
                {
                    if (_nextContainerId != null)
                        containerID = _nextContainerId;
                    else
                        containerID = ContainerID;
                }
                if (container == null)
                {
                    if (_nextContainer != null)
                        container = _nextContainer;
                    else
                        container = Container;
                }
                // The saved target is used once; clearing it keeps a later plain Browse from going
                // back to an old deferred container.
                _nextContainerId = null;
                _nextContainer = null;
                UpdateRendererLastClicked(containerID);
                // An empty requested server means the start page, which lists the renderer's
                // sources rather than a server's items.
                if (!string.IsNullOrEmpty(_requestedServer))
                {
                    // _server is the server that was after the last selection.
                    if (Server != null && Server.IsConnected)
                    {
                        // "*" asks the server for its current container: history is dropped and
                        // the id is taken from the object it returns, so it may become null.
                        if (containerID == "*")
                        {
                            ClearHistory();
                            container = await GetCurrentContainer(containerID, cancellationToken);
                            containerID = container?.Id;
                        }
                        else
                        {
                            // An empty id is browsed as "0", the container id this code uses for
                            // the top level.
                            if (string.IsNullOrEmpty(containerID))
                                containerID = "0";
                            if (container == null)
                                container = await GetCurrentContainer(containerID, cancellationToken);
                        }
                        var newItems = await Server.CreateMediaItems(containerID, cancellationToken);

                        // This check is done to make sure we don't browse when we already are browsing the latest version.
                        if (Server.CanReuseMediaItems() && Children != null && AreEqual(Children, newItems))
                        {
                            // Did somebody call "Browsed" with the correct container while we were doing all that data retrieval?
                            // if not we might end up in a wrong state so reset the selected item.
                            OnSelectionReset(EventArgs.Empty);
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                BrowsingTerminated?.Invoke(this, EventArgs.Empty);
                            });
                            return;
                        }

                        Children = newItems;
                    }
                    else
                    {
                        // A server that is named but not connected shows an empty list;
                        // HandleServerConnected browses again once it connects.
                        Children = MediaBrowserItemCollection.Create();
                    }
                }
                else
                {
                    if (Renderer != null)
                    {
                        // The start page is stored with an empty id, so GoBackAsync and
                        // GoToContainer treat it as a container of its own.
                        containerID = string.Empty;
                        var connectedRenderer = Renderer;
                        if (!connectedRenderer.IsConnected)
                            await ConditionWaiter.WaitUntilAsync(() =>
                            {
                                return connectedRenderer.IsConnected;
                            }, "Waiting for connection", 10, cancellationToken);
                        var newItems = await connectedRenderer.GetSources(cancellationToken);
                        Children = newItems;
                    }
                }

                // The old container goes on the history only after the new items came back, so a
                // failed browse leaves the history as it was.
                var oldContainer = Container;
                if (addToHistory && oldContainer != null)
                    AddToHistory(oldContainer);

                if (Children == null)
                {
                    Children = MediaBrowserItemCollection.Create();
                }
                if (Children.CustomTitle != null && container != null)
                {
                    // A title from the server's item list replaces the container's own title and
                    // is shown by ContainerTitle.
                    container.Title = Children.CustomTitle;
                }

                // The id and container change only on success; after an error both still name the
                // last folder shown.
                ContainerID = containerID;
                Container = container;
                Device.BeginInvokeOnMainThread(() =>
                {
                    Browsed?.Invoke(this, EventArgs.Empty);
                });
            }
            catch (Exception e)
            {
                // Cancelled and timed out browses and HiddenException end quietly; any other error
                // shows its message. It is told before going back, whose browse cancels this one.
                if (!cancellationToken.IsCancellationRequested && !(e is HiddenException) && !(e is TaskCanceledException) && !(e is OperationCanceledException))
                    App.Current.Manager.ShowToast(e.Message);
                // Going back to the server that was used before the failed switch;
                // updateServerOnError is false there so a second failure cannot loop.
                if (updateServerOnError)
                    SetServer(targetServerOnError, ContainerID, false, true, false);
                OnSelectionReset(EventArgs.Empty);
                Device.BeginInvokeOnMainThread(() =>
                {
                    BrowsingTerminated?.Invoke(this, EventArgs.Empty);
                });
            }
            finally
            {
                _browsingSemaphore.Release();
            }
        }

        /// <summary>
        /// Inform the current media source to clear current selection.
        /// </summary>
        public void ClearSelection()
        {
            OnSelectionReset(EventArgs.Empty);
        }

        /// <summary>
        /// Execute one media browser specific command.
        /// </summary>
        /// <param name="didlItem">The currently selected item in the extensions.</param>
        /// <param name="commandText">The command to execute</param>
        /// <param name="selectedIndex">The index of the selected item.</param>
        public async void ExecuteCommand(IMediaObject didlItem, string commandText, int selectedIndex)
        {
            string commandName;
            try
            {
                // Commands not handled here go to the renderer, which gets a 1-based position
                // (selectedIndex + 1).
                GetAppCommand(commandText, out commandName, out Dictionary<string, string> parameters);
                switch (commandName)
                {
                    case MediaBrowserCommand.ClearSelection:
                        ClearSelection();
                        return;
                    case MediaBrowserCommand.GoToRoot:
                        GoToRoot();
                        return;
                    case MediaBrowserCommand.GoToNowPlaying:
                        GoToNowPlaying();
                        return;
                    case MediaBrowserCommand.GoBack:
                        await GoBackAsync();
                        return;
                    case MediaBrowserCommand.SetRenderer:
                        // A missing key throws here and ends as a toast in the catch below.
                        SetRenderer(parameters["renderer"]);
                        return;
                    case MediaBrowserCommand.SetServer:
                        SetServer(parameters["server"], parameters["container"], true);
                        return;
                    case MediaBrowserCommand.Refresh:
                        ClearHistory();
                        Browse();
                        // Refresh drops the history and browses the current container again.
                        break;
                    default:
                        await Task.Run(() => Renderer.InvokeMediaBrowserCommand(commandName, Server, Container, didlItem, selectedIndex + 1));
                        return;
                }
            }
            catch (Exception e)
            {
                App.Current.DisplayToast(e.Message);
            }
        }

        public void ClearHistory()
        {
            Container = null;
            _history.Clear();
        }

        public void Start(string rendererName, string serverName, string containerId)
        {
            SetRenderer(rendererName);
            SetServer(serverName, containerId);
        }

        /// <summary>
        /// Retrieve the container object for the given container id.
        /// </summary>
        /// <param name="containerId"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task<IMediaObject> GetCurrentContainer(string containerId, CancellationToken cancellationToken)
        {
            if (!string.IsNullOrEmpty(containerId))
            {
                return await Server.GetMediaObject(containerId, cancellationToken);
            }
            return null;
        }

        /// <summary>
        /// Go to the container for the content currently played
        /// </summary>
        public void GoToNowPlaying()
        {
            // This and GoToLastLocation throw when no renderer is set; ExecuteCommand shows the
            // message as a toast.
            if (Renderer == null)
                throw new NullReferenceException("Renderer is null");
            // With no key or no entry clickInfo stays default (Server and Container null), and
            // GetNowPlaying gets that.
            NowPlayingInfo clickInfo = default;
            if (_rendererKey != null)
                _clickHistory.TryGetValue(_rendererKey, out clickInfo);
            var lastNowPlaying = Renderer.GetNowPlaying(clickInfo);
            SetServer(lastNowPlaying.Server, lastNowPlaying.Container, true, true, true);
        }

        /// <summary>
        /// Go to the container last clicked for the current renderer
        /// </summary>
        public void GoToLastLocation()
        {
            if (Renderer == null)
                throw new NullReferenceException("Renderer is null");
            NowPlayingInfo clickInfo = default;
            if (_rendererKey != null)
                _clickHistory.TryGetValue(_rendererKey, out clickInfo);
            SetServer(clickInfo.Server, clickInfo.Container, true, true, true);
        }

        /// <summary>
        /// Go to the root page.
        /// </summary>
        public void GoToRoot()
        {
            // Empty server and container lead to the start page that lists the renderer's sources.
            SetServer(string.Empty, string.Empty, true);
        }

        /// <summary>
        /// Go back one level.
        /// </summary>
        public async void GoBack()
        {
            try
            {
                await GoBackAsync();
            }
            catch { }
        }

        /// <summary>
        /// Go forward one level (only used by EventBrowsers).
        /// </summary>
        public void GoForward()
        {
            if (Server != null && Server.IsConnected && Server.IsEventBrowser)
            {
                // Event browsers count ids down toward "0"; going forward subtracts one, so "3"
                // becomes "2". An id that is not a number is read as 0.
                int.TryParse(ContainerID, out var currentIndex);
                GoToContainer((currentIndex - 1).ToString());
            }
        }
        /// <summary>
        /// Taking and at once releasing the semaphore waits only for the browse that is running now
        /// to finish.
        /// </summary>
        private async Task CancelAndWaitForBrowseToFinish()
        {
            CancelBrowse();
            await _browsingSemaphore.WaitAsync();
            _browsingSemaphore.Release();
        }

        private async Task GoBackAsync()
        {
            // A second back press while one is running is turned away with a message rather than
            // queued, so one press goes back one level.
            if (_goBackSemaphore.CurrentCount == 0)
            {
                App.Current.DisplayToast("Please wait...");
                return;
            }
            // Checking the count and then waiting is not one step, so two presses at the same
            // moment can both get here; the second then waits its turn.
            await _goBackSemaphore.WaitAsync();
            try
            {
                await CancelAndWaitForBrowseToFinish();
                
                var currentContainerId = ContainerID;
                if (Server.IsEventBrowser)
                {
                    // For EventBrowsers we count back down to "0" which indiates that we are
                    // in the root container.
                    int.TryParse(currentContainerId, out var nextIndex);
                    // Going back adds one, so "2" becomes "3".
                    GoToContainer((nextIndex + 1).ToString());
                }
                else
                {
                    if (_history.Count > 0)
                    {
                        var history = _history.Pop();
                        if (history.Server != null)
                        {
                            // An entry from another server switches back to it, keeps the history
                            // already built, and passes the entry as the container.
                            SetServer(history.Server, history.Id, true, true, false, history);
                            if (ServerVariable != null)
                                ServerVariable.SetVariableValue(history.Server, false);
                        }
                        else
                        {
                            Browse(history);
                        }
                    }
                    else
                    {
                        // Without history the parent is looked up from the server; ContainerID is
                        // dropped first so the parent is fetched anew.
                        if (Server.CanGoBack(currentContainerId))
                        {
                            var container = await Task.Run(() => GetCurrentContainer(currentContainerId, DeviceService.Current.StopCancellationToken));
                            if (container == null)
                            {
                                App.Current.DisplayToast("Cannot go back!");
                                return;
                            }

                            Container = null;
                            Browse(container.ParentId);
                        }
                        else
                        {
                            // A server that cannot go further back leads to the start page.
                            SetServer(null, string.Empty, true);
                        }
                    }
                }
            }
            finally
            {
                _goBackSemaphore.Release();
            }
        }

        /// <summary>
        /// Change container (if we are not already browsing it).
        /// </summary>
        /// <param name="container">Container to browse</param>
        public void GoToContainer(string container)
        {
            // The same id does nothing, which keeps event browsers from running again on a
            // repeated request.
            if (container != ContainerID)
            {
                ClearHistory();
                Browse(container);
            }
        }

        private void HandleServerConnected(object sender, EventArgs e)
        {
            // Servers with ResetContainerOnConnected browse "*" to follow their current container
            // once they connect.
            var containerId = Server?.ResetContainerOnConnected == true ? "*" : ContainerID;
            Browse(containerId);
        }

        private void HandleServerSelectionReset(object sender, EventArgs e)
        {
            OnSelectionReset(EventArgs.Empty);
        }

        private void HandleServerUpdated(object sender, ServerChangedEventArgs e)
        {
            switch (e.RequiredAction)
            {
                case ServerAction.OpenContainer:
                    var container = e.Container;
                    // Only a change to the container on screen, or to all of them ("*"), starts a
                    // browse.
                    if (container == ContainerID || container == "*")
                    {
                        Browse(container);
                    }
                    return;
                case ServerAction.Reconfigure:
                    // Items are updated in place, with no browse; the view is told afterwards on
                    // the main thread.
                    Server.UpdateMediaItems(Children);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ChildrenUpdated?.Invoke(this, EventArgs.Empty);
                    });
                    break;
            }
        }

        /// <summary>
        /// Send browsing event.
        /// (Used to check if a new browsing is allowed).
        /// </summary>
        private void OnBrowsing(CancelEventArgs e)
        {
            Browsing?.Invoke(this, e);
        }

        /// <summary>
        /// Inform the media source to clear current selection.
        /// </summary>
        protected virtual void OnSelectionReset(EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                SelectionReset?.Invoke(this, e);
            });
        }

        public void SetRenderer(string rendererName, bool browseOnChange = false)
        {
            var name = RendererVariable?.VariableName;
            IMediaRenderer newRenderer = null;
            if (!string.IsNullOrEmpty(rendererName))
            {
                newRenderer = App.CommService.GetMediaRenderer(rendererName, name);
                if (newRenderer == null)
                {
                    // It might be a renderer that is local to the running extension...
                    _controller.ContextController.Children.TryGetValue(rendererName, out var element);
                    newRenderer = element as IMediaRenderer;
                }
            }

            // The key joins the renderer name and the variable name; when there is no variable
            // name it stays null and no last click is kept.
            _rendererKey = name != null ? rendererName + name : name;
            // Picking the same renderer again does not browse.
            if (Renderer != newRenderer)
            {
                Renderer = newRenderer;
                if (browseOnChange)
                {
                    if (newRenderer != null)
                        GoToLastLocation();
                    else
                        SetServer(null, null, true);
                }
            }
        }

        /// <summary>
        /// The requested name is always stored, even when the server is not found, so
        /// BrowseInternal shows an empty list rather than the start page.
        /// </summary>
        public void SetServer(string newServer, string containerId, bool updateServerOnError = true, bool skipDeviceObjCheck = false, bool clearHistory = true, IMediaObject obj = null, bool addToHistory = false)
        {
            var oldServer = Server?.Name;
            _requestedServer = newServer;
            // Handlers move to the new server only when the name changes, so the same server never
            // gets its handlers added twice.
            if (newServer != oldServer)
            {
                // Unregister old server
                if (Server != null)
                {
                    Server.Connected -= HandleServerConnected;
                    Server.SelectionReset -= HandleServerSelectionReset;
                    Server.ServerChanged -= HandleServerUpdated;
                }
                // Get new server
                if (newServer != null)
                {
                    Server = App.CommService.GetMediaServer(newServer, skipDeviceObjCheck, ServerVariable?.VariableName);
                }
                else
                {
                    Server = null;
                }
                // Register new server
                if (Server != null)
                {
                    _controller._view.PadFontIcons = !Server.IsEventBrowser;
                    Server.Connected += HandleServerConnected;
                    Server.SelectionReset += HandleServerSelectionReset;
                    Server.ServerChanged += HandleServerUpdated;
                }
                else
                {
                    _controller._view.PadFontIcons = true;
                }
            }
            if (clearHistory)
                ClearHistory();
            // oldServer is passed as the server to return to if browsing the new one fails.
            Browse(containerId, obj, updateServerOnError, oldServer, addToHistory);
        }
    }
}
