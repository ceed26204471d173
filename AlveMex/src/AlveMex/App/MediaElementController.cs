/*
 * Drives a media view that shows either a video player or a polled image view, chosen from stream
 * properties resolved for a source string. Sources arrive from the configured default, a bound
 * variable, a script-set Source property or a media browser command, and all of them funnel into
 * UpdateSource. UpdateSource resolves a camera connection through App.CommService, derives
 * StreamProperties and a URL, and swaps the view's Content only when that URL changes.
 * FinishedLoadingExtraProperties creates the source variable and wires the child-view events, so
 * variable switching does nothing before it runs. Transport state changes from the shown child
 * view are marshalled to the main thread and mirrored into PlaybackState.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.App.PropertyControllers;
using AlveMex.App.Views;
using AlveMex.Communication;
using AlveMex.Data;
using AlveMex.Upnp;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Device = Xamarin.Forms.Device;
using MediaElement = Xamarin.Forms.Extended.MediaElement;
using Variable = AlveMex.App.Interactivity.Variable;

namespace AlveMex.App
{
    /// <summary>
    /// Implements IMediaRenderer so a media browser can push items into this view; the renderer
    /// members near the end of the class mostly return fixed answers.
    /// </summary>
    class MediaElementController : ViewController, IMediaRenderer
    {
        public event EventHandler Connected;

        /// <summary>
        /// Created in FinishedLoadingExtraProperties and null until then, so UpdateSourceVariable's
        /// null-conditional Switch is skipped for earlier calls; its VariableChanged event feeds
        /// new values back into UpdateSource.
        /// </summary>
        Variable _sourceVariable;

        MediaElementContentView _view
        {
            get { return (MediaElementContentView)Element; }
        }

        /// <summary>
        /// Null whenever the current Content is not an IMediaElement, which is why every playback
        /// command uses the null-conditional call and quietly does nothing in that state.
        /// </summary>
        protected IMediaElement MediaElementView
        {
            get { return _view.Content as IMediaElement; }
        }

        public Aspect Aspect { get; set; }

        public bool IsLooping { get; set; }

        public bool DefaultIsMuted { get; set; }

        public bool DefaultAreTransportControlsEnabled { get; set; }

        public string SourceVariable { get; set; }

        public string DefaultSource { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Both child views live as long as the controller and are reused; UpdateSource assigns one
        /// of them as _view.Content for each new source.
        /// </summary>
        MediaElement _mediaElement = new MediaElement();

        WebImageView _webImageView = new WebImageView();

        /// <summary>
        /// Last resolved stream URL; UpdateSource compares against it to skip restarting the same
        /// stream.
        /// </summary>
        string Url { get; set; }

        /// <summary>
        /// Its Connected event is subscribed to App_Resuming, and UpdateSource moves that
        /// subscription whenever the connection changes.
        /// </summary>
        ICameraConnection UrlConnection { get; set; }

        StreamProperties StreamProperties { get; set; }

        /// <summary>
        /// Always reports true, whatever the state of UrlConnection.
        /// </summary>
        public bool IsConnected
        {
            get { return true; }
        }

        /// <summary>
        /// Registers property controllers by name so scripts can read and write these values;
        /// PlaybackState is keyed by this controller's own property name while the others use the
        /// view's.
        /// </summary>
        public MediaElementController() : base(new MediaElementContentView())
        {
            AddProperty(nameof(PlaybackState), new PlaybackStatePropertyController(MediaElementContentView.PlaybackStateProperty));
            AddProperty(nameof(_view.AreTransportControlsEnabled), new BooleanPropertyController(MediaElementContentView.AreTransportControlsEnabledProperty));
            AddProperty(nameof(_view.AutoPlay), new BooleanPropertyController(MediaElementContentView.AutoPlayProperty));
            AddProperty(nameof(_view.IsMuted), new BooleanPropertyController(MediaElementContentView.IsMutedProperty));
            AddProperty(nameof(_view.Source), new MediaElementSourcePropertyController(MediaElementContentView.SourceProperty));

            // Forwards script-side changes on the content view to the child views and to source
            // handling.
            _view.PropertyChanged += _view_PropertyChanged;
        }

        void _view_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Transport controls and mute are copied onto _mediaElement only; _webImageView does
            // not receive them.
            if (e.PropertyName == nameof(_view.Source))
            {
                UpdateSourceFromScript(_view.Source);
            }
            else if (e.PropertyName == nameof(_view.AreTransportControlsEnabled))
            {
                _mediaElement.AreTransportControlsEnabled = _view.AreTransportControlsEnabled;
            }
            else if (e.PropertyName == nameof(_view.IsMuted))
            {
                _mediaElement.IsMuted = _view.IsMuted;
            }
        }

        /// <summary>
        /// Values that are not a VariableValueWithName unbind the source variable first, so a later
        /// change of that variable cannot overwrite the explicitly set source; null becomes a null
        /// source.
        /// </summary>
        void UpdateSourceFromScript(object value)
        {
            if (value is VariableValueWithName)
            {
                var actionValue = value as VariableValueWithName;

                UpdateSourceVariable(actionValue.Name);
                UpdateSource(actionValue.Value, actionValue.Name);
            }
            else if (value is MediaItemUri)
            {
                // override cached image connection so that it uses proper element refreshRate in the StreamProperties
                ICameraConnection connection = null;
                var mediaItemUri = value as MediaItemUri;
                ElementController controller;
                // If no browser is named, the name is not a child, the child is not a
                // MediaBrowserController or the image is not cached, connection stays null and
                // UpdateSource resolves one through CommService instead.
                if (!string.IsNullOrEmpty(mediaItemUri.MediaBrowserName) && ContextController.Children.TryGetValue(mediaItemUri.MediaBrowserName, out controller))
                {
                    var mediaBrowserController = controller as MediaBrowserController;
                    if (mediaBrowserController != null && mediaBrowserController.HasImageCached(mediaItemUri.Value))
                    {
                        connection = mediaBrowserController;
                    }
                }

                ResetSourceVariable();
                // Video items request FFmpeg and every other media type JPEG, before
                // GetOverrideCodec gets a chance to change it.
                UpdateSource(
                    mediaItemUri.Value,
                    mediaItemUri.Source,
                    mediaItemUri.MediaType == MediaType.Video ? IPCameraCodec.FFmpeg : IPCameraCodec.JPEG,
                    connection);
            }
            else
            {
                ResetSourceVariable();
                UpdateSource(value != null ? value.ToString() : null);
            }
        }

        /// <summary>
        /// Copies the configured Aspect, IsLooping and Default* values onto both child views once
        /// here, so changing those properties afterwards has no effect on the views.
        /// </summary>
        public override void FinishedLoadingExtraProperties()
        {
            base.FinishedLoadingExtraProperties();

            var app = ((App)Application.Current);
            app.Sleeping += App_Sleeping;

            _mediaElement.TransportStateChanged += View_TransportStateChanged;
            _mediaElement.Error += View_Error;
            _mediaElement.AreTransportControlsEnabled = DefaultAreTransportControlsEnabled;
            _mediaElement.IsLooping = IsLooping;
            _mediaElement.IsMuted = DefaultIsMuted;
            _mediaElement.Aspect = Aspect;

            _webImageView.TransportStateChanged += View_TransportStateChanged;
            _webImageView.Error += View_Error;
            _webImageView.SetAspect(Aspect);

            _sourceVariable = new Variable(null, false);
            _sourceVariable.Initialize(ContextController);
            _sourceVariable.VariableChanged += HandleSourceVariableChanged;

            // A configured SourceVariable takes precedence over DefaultSource for the initial
            // source.
            if (!string.IsNullOrEmpty(SourceVariable))
            {
                UpdateSourceVariable(SourceVariable);
                UpdateSource(_sourceVariable.VariableValue, _sourceVariable.VariableName);
            }
            else
            {
                UpdateSource(DefaultSource);
            }
        }

        [Obfuscation(Feature = "renaming", Exclude = true)]
        public void Play()
        {
            MediaElementView?.Play();
        }

        [Obfuscation(Feature = "renaming", Exclude = true)]
        public void Pause()
        {
            MediaElementView?.Pause();
        }

        [Obfuscation(Feature = "renaming", Exclude = true)]
        public void Refresh()
        {
            // RTSP sources are restarted through the async RefreshRtsp; any other source only has
            // the view refreshed, and nothing happens without a source.
            var rtspSource = MediaElementView?.Source as RtspMediaSource;
            if (rtspSource != null)
            {
                RefreshRtsp(rtspSource);
            }
            else if (MediaElementView?.Source != null)
            {
                MediaElementView?.Refresh();
            }
        }

        bool _startingSource;

        RtspMediaSource _startingRtspSource;

        async void RefreshRtsp(RtspMediaSource rtspSource)
        {
            // Refresh, source updates and resume can all call this. The flag stops a second start
            // of the same RTSP source while one is still awaited, and finally clears it even on failure.
            if (_startingSource && _startingRtspSource == rtspSource)
                return;

            try
            {
                _startingSource = true;
                _startingRtspSource = rtspSource;
                // Stop acts on whatever source the view currently holds, which halts it before the
                // new start is awaited.
                Stop();

                await rtspSource.Start();

                MediaElementView?.Refresh();
            }
            catch (OperationCanceledException)
            {
                // user stopped
            }
            catch (Exception exc)
            {
                // Failures are shown as a toast only when loaded on the WPF platform; elsewhere
                // they are swallowed.
                if (IsLoaded && Device.RuntimePlatform == "WPF")
                    AppManagerBase.Current.ShowToast(exc.Message);
            }
            finally
            {
                // Clears the guard only if no newer source took it over; e.g. if source A is
                // awaiting and source B starts, the fields hold B, so A finishing leaves B's guard
                // in place.
                if (_startingRtspSource == rtspSource)
                {
                    _startingSource = false;
                    _startingRtspSource = null;
                }
            }
        }

        [Obfuscation(Feature = "renaming", Exclude = true)]
        public void Stop()
        {
            // Stops the RTSP source itself before the view, since the view's Stop alone does not
            // reach the source object.
            var rtspSource = MediaElementView?.Source as RtspMediaSource;
            if (rtspSource != null)
            {
                rtspSource.Stop();
            }
            MediaElementView?.Stop();
        }

        public void StopImmediately()
        {
            // Same order as Stop, but ends with the view's StopImmediately; used for source
            // switches and app sleep.
            var rtspSource = MediaElementView?.Source as RtspMediaSource;
            if (rtspSource != null)
            {
                rtspSource.Stop();
            }
            MediaElementView?.StopImmediately();
        }

        /// <summary>
        /// Hook for subclasses; UpdateSource applies it before the connection lookup, so the
        /// overridden codec is what CommService sees.
        /// </summary>
        protected virtual IPCameraCodec GetOverrideCodec(IPCameraCodec codec)
        {
            return codec;
        }

        /// <summary>
        /// Hook applied to the RefreshRate of freshly obtained StreamProperties; the base returns
        /// the value unchanged.
        /// </summary>
        protected virtual int GetOverrideRefreshRate(int refreshRate)
        {
            return refreshRate;
        }

        private void ResetSourceVariable()
        {
            UpdateSourceVariable(null);
        }

        void UpdateSourceVariable(string variableName)
        {
            _sourceVariable?.Switch(variableName);
        }

        /// <summary>
        /// When two calls resolve to the same URL, the connection swap and StreamProperties update
        /// still happen, but playback is not restarted.
        /// </summary>
        void UpdateSource(string source, string sourceVariable = null, IPCameraCodec defaultCodec = IPCameraCodec.FFmpeg, ICameraConnection newSource = null)
        {
            defaultCodec = GetOverrideCodec(defaultCodec);

            if (newSource == null)
                newSource = App.CommService.GetUrlConnection(source, sourceVariable, defaultCodec);

            // Moves the Connected subscription from the old connection to the new one, so only the
            // current connection can trigger resume handling.
            if (UrlConnection != newSource)
            {
                if (UrlConnection != null)
                    UrlConnection.Connected -= App_Resuming;
                
                UrlConnection = newSource;
            
                if (UrlConnection != null)
                    UrlConnection.Connected += App_Resuming;
            }

            if (UrlConnection != null)
            {
                StreamProperties = UrlConnection.GetStreamProperties(source);
                if (StreamProperties != null)
                {
                    StreamProperties.RefreshRate = GetOverrideRefreshRate(StreamProperties.RefreshRate);
                }
            }
            else
            {
                StreamProperties = null;
            }

            // Null when there is no connection or it returned no stream properties.
            string newUrl = StreamProperties?.Url;

            // Null equals null here too, so repeated unresolvable sources do nothing after the
            // first.
            if (Url == newUrl)
            {
                return;
            }

            Url = newUrl;
            // The old stream is stopped before any child view gets a new source; an empty URL then
            // returns with the child views left as they were.
            StopImmediately();
            if (UrlConnection != null && StreamProperties != null)
            {
                if (string.IsNullOrEmpty(Url))
                    return;


                // Rtsp-decoded streams use _mediaElement: local files are combined with the
                // project path, URLs whose lowercase form starts with "rt" become RtspMediaSource,
                // and anything else a plain MediaUriSource.
                if (StreamProperties.Codec == StreamDecoder.Rtsp)
                {
                    _view.Content = _mediaElement;

                    if (UrlConnection is LocalMediaFile)
                    {
                        _mediaElement.Source = new MediaUriSource(System.IO.Path.Combine(DeviceService.Current.AppManager.GetProjectPath(), Url), true);
                    }
                    else if (Url.ToLower().StartsWith("rt"))
                    {
                        _mediaElement.Source = new RtspMediaSource(Url, StreamProperties);
                    }
                    else
                    {
                        _mediaElement.Source = new MediaUriSource(Url, false);
                    }
                }
                else
                {
                    // Every other decoder goes to _webImageView, which receives the properties,
                    // URL and connection before ResetView.
                    _view.Content = _webImageView;
                    _webImageView.Source = new MediaUriSource(Url, false);
                    _webImageView.StreamProperties = StreamProperties;
                    _webImageView.Url = Url;
                    _webImageView.UrlConnection = UrlConnection;
                    _webImageView.ResetView();

                    // A poster is shown only when playback will not start by itself and the stream
                    // asks for one.
                    if (!AutoPlayOnSourceChanges && StreamProperties.ShowPoster)
                    {
                        _webImageView.UpdatePoster();
                    }
                }

                // When not yet loaded, OnLoaded performs the autoplay instead.
                if (IsLoaded && AutoPlayOnSourceChanges)
                {
                    Refresh();
                }
            }
            else
            {
                // Clears both child views but leaves _view.Content unchanged.
                _mediaElement.Source = null;
                _webImageView.StreamProperties = null;
                _webImageView.Url = null;
                _webImageView.UrlConnection = null;
                _webImageView.ResetView();
            }
        }

        /// <summary>
        /// The three autoplay hooks all default to the view's AutoPlay; subclasses can make each
        /// case differ.
        /// </summary>
        protected virtual bool AutoPlayOnSourceChanges { get { return _view.AutoPlay; } }

        protected virtual bool AutoPlayOnLoaded { get { return _view.AutoPlay; } }

        protected virtual bool AutoPlayOnResuming { get { return _view.AutoPlay; } }

        /// <summary>
        /// False when no child view is shown, so load and resume never Refresh an empty view.
        /// </summary>
        bool IsStopped
        {
            get
            {
                var mediaElement = MediaElementView;
                if (mediaElement == null)
                    return false;

                return mediaElement.TransportState == MediaTransportState.Stopped;
            }
        }

        /// <summary>
        /// Starts playback on load only when autoplay is on and nothing is already playing.
        /// </summary>
        protected override void OnLoaded(EventArgs e)
        {
            base.OnLoaded(e);

            if (AutoPlayOnLoaded && IsStopped)
            {
                Refresh();
            }
        }

        protected override void OnUnloaded(EventArgs e)
        {
            base.OnUnloaded(e);

            Stop();
        }

        /// <summary>
        /// Starts as Stopped and changes only through UpdateTransportState.
        /// </summary>
        [Obfuscation(Feature = "renaming", Exclude = true)]
        public MediaTransportState PlaybackState { get; private set; } = MediaTransportState.Stopped;

        /// <summary>
        /// Reached on the main thread through App_Resuming when the connection reports Connected;
        /// an unloaded controller is stopped rather than restarted.
        /// </summary>
        void HandleAppResuming()
        {
            if (IsLoaded)
            {
                if (AutoPlayOnResuming && IsStopped)
                {
                    Refresh();
                }
            }
            else
            {
                Stop();
            }
        }

        /// <summary>
        /// Every error stops playback; on WPF while loaded the message gets a codec prefix, e.g.
        /// "timeout" from an H264 RTSP source becomes "[H.264 Error] timeout".
        /// </summary>
        void View_Error(object sender, string e)
        {
            Stop();

            if (IsLoaded && Device.RuntimePlatform == "WPF")
            {
                var rtspSource = MediaElementView?.Source as RtspMediaSource;
                if (rtspSource != null)
                {
                    if (rtspSource.VideoCodec == VideoCodec.H264)
                    {
                        e = $"[H.264 Error] {e}";
                    }
                    else if (rtspSource.VideoCodec == VideoCodec.MJPEG)
                    {
                        e = $"[MJPEG Error] {e}";
                    }
                }
                AppManagerBase.Current.ShowToast(e);
            }
        }

        void View_TransportStateChanged(object sender, EventArgs e)
        {
            var currentView = MediaElementView;
            // Events from a child view that is no longer shown, or that repeat the current
            // PlaybackState, are ignored.
            if (currentView == sender && currentView != null && currentView.TransportState != PlaybackState)
            {
                App.TryRunOnMainThread(() =>
                {
                    // Reads TransportState again inside the callback, so the value may be newer
                    // than the one that passed the check.
                    UpdateTransportState(currentView.TransportState);
                });
            }
        }

        void UpdateTransportState(MediaTransportState mediaTransportState)
        {
            // Sets the script-visible view property as well as this controller's own
            // PlaybackState.
            _view.PlaybackState = mediaTransportState;
            PlaybackState = mediaTransportState;
        }

        void HandleSourceVariableChanged(object sender, string e)
        {
            // Passes the new value with the variable's current name so CommService can resolve it
            // in that variable's context.
            UpdateSource(e, _sourceVariable.VariableName);
        }

        private void App_Sleeping(object sender, EventArgs e)
        {
            // Sleep stops at once; restarting is driven by the connection's Connected event, not
            // by an app resume event.
            StopImmediately();
        }

        private void App_Resuming(object sender, EventArgs e)
        {
            App.TryRunOnMainThread(() =>
            {
                HandleAppResuming();
            });
        }

        public Task InvokeMediaBrowserCommand(string command, IMediaServer server, IMediaObject container, IMediaObject item, int track)
        {
            // Ignores the command, server, container and track, plays the item's ResourceUri and
            // completes synchronously; item must not be null.
            ResetSourceVariable();
            UpdateSource(item.ResourceUri);
            return Task.FromResult(0);
        }

        public Task<MediaBrowserItemCollection> GetSources(CancellationToken cancellationToken)
        {
            // This renderer cannot list sources, so callers always get NotSupportedException.
            throw new NotSupportedException();
        }

        public string GetDefaultItemClickCommand(IMediaServer server, string containerId)
        {
            // Every item click in any container maps to this one command.
            return "PlayNow";
        }

        public NowPlayingInfo GetNowPlaying(NowPlayingInfo info)
        {
            // Adds nothing and returns the given info unchanged.
            return info;
        }

    }
}
