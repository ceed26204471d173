using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Data;
using AlveMex.Upnp;

namespace AlveMex.Communication
{
    /// <summary>
    /// A UPnP BinaryLight: power is the SwitchPower service's Status ("0"/"1"), set with SetTarget.
    /// </summary>
    internal class UpnpBinaryLight1 : UpnpRootDeviceChild
    {
        protected SwitchPowerService SwitchPower { get; }

        public UpnpBinaryLight1(UpnpRootDevice client, Net.Upnp.Data.Device data) : base(client, data)
        {
            SwitchPower = new SwitchPowerService(data);
            SwitchPower.AddStateChangedHandler(OnStateChanged);
        }

        public override async Task Connect(Uri baseUri, CancellationToken cancellationToken)
        {
            await SwitchPower.Connect(baseUri, cancellationToken);
        }

        public override async Task Disconnect(CancellationToken cancellationToken)
        {
            await SwitchPower.Disconnect(cancellationToken);
        }

        public override async Task SetAttribute(UpnpDeviceAttribute attribute, string value, CancellationToken cancellationToken)
        {
            if (attribute != UpnpDeviceAttribute.power)
                throw new NotSupportedException(attribute.ToString());
            await SwitchPower.SetTarget(value, cancellationToken);
        }

        protected virtual string GetValue(UpnpDeviceAttribute attribute)
        {
            return attribute == UpnpDeviceAttribute.power ? SwitchPower.Status : null;
        }

        protected void OnStateChanged(object sender, EventArgs e)
        {
            foreach (var variable in Variables)
            {
                string value = GetValue(variable.Attribute);
                if (value != null)
                    variable.SetVariable(value);
            }
        }
    }

    /// <summary>
    /// A UPnP DimmableLight: a BinaryLight whose level is the Dimming service's LoadLevelStatus.
    /// </summary>
    internal class UpnpDimmableLight1 : UpnpBinaryLight1
    {
        readonly DimmingService _dimming;

        public UpnpDimmableLight1(UpnpRootDevice client, Net.Upnp.Data.Device data) : base(client, data)
        {
            _dimming = new DimmingService(data);
            _dimming.AddStateChangedHandler(OnStateChanged);
        }

        public override async Task Connect(Uri baseUri, CancellationToken cancellationToken)
        {
            await base.Connect(baseUri, cancellationToken);
            await _dimming.Connect(baseUri, cancellationToken);
        }

        public override async Task Disconnect(CancellationToken cancellationToken)
        {
            await base.Disconnect(cancellationToken);
            await _dimming.Disconnect(cancellationToken);
        }

        public override async Task SetAttribute(UpnpDeviceAttribute attribute, string value, CancellationToken cancellationToken)
        {
            if (attribute == UpnpDeviceAttribute.level)
                await _dimming.SetLoadLevelTarget(value, cancellationToken);
            else
                await base.SetAttribute(attribute, value, cancellationToken);
        }

        protected override string GetValue(UpnpDeviceAttribute attribute)
        {
            return attribute == UpnpDeviceAttribute.level ? _dimming.LoadLevelStatus : base.GetValue(attribute);
        }
    }

    /// <summary>
    /// A UPnP MediaRenderer: transport state, track data and play modes come from its AVTransport
    /// service, volume and mute from RenderingControl. Items chosen in a media browser are played
    /// by handing their address to the renderer.
    /// </summary>
    internal class UpnpMediaRenderer1 : UpnpRootDeviceChild, IMediaRenderer
    {
        readonly AVTransportService _avTransport;
        readonly RenderingControlService _renderingControl;

        public UpnpMediaRenderer1(UpnpRootDevice client, Net.Upnp.Data.Device data, string tileGroup) : base(client, data)
        {
            Name = tileGroup;
            _avTransport = new AVTransportService(data);
            _renderingControl = new RenderingControlService(data);
            _avTransport.AddStateChangedHandler(OnStateChanged);
            _avTransport.DurationUpdated += OnStateChanged;
            _renderingControl.AddStateChangedHandler(OnStateChanged);
        }

        public string Name { get; }

        public bool IsConnected => _avTransport.IsConnected;

        public event EventHandler Connected;

        public override async Task Connect(Uri baseUri, CancellationToken cancellationToken)
        {
            await _avTransport.Connect(baseUri, cancellationToken);
            await _renderingControl.Connect(baseUri, cancellationToken);
            Connected?.Invoke(this, EventArgs.Empty);
        }

        public override async Task Disconnect(CancellationToken cancellationToken)
        {
            await _avTransport.Disconnect(cancellationToken);
            await _renderingControl.Disconnect(cancellationToken);
        }

        public override async Task SetAttribute(UpnpDeviceAttribute attribute, string value, CancellationToken cancellationToken)
        {
            switch (attribute)
            {
                case UpnpDeviceAttribute.transport_state:
                    await _avTransport.SetPlayback(value, cancellationToken);
                    break;
                case UpnpDeviceAttribute.current_play_mode:
                    await _avTransport.SetRepeat(value, cancellationToken);
                    break;
                case UpnpDeviceAttribute.shuffle:
                    await _avTransport.SetShuffle(value, cancellationToken);
                    break;
                case UpnpDeviceAttribute.relative_time_position:
                    await _avTransport.SetRelativeTimePositionFromTime(value, cancellationToken);
                    break;
                case UpnpDeviceAttribute.volume:
                    await _renderingControl.SetVolume(value, cancellationToken);
                    break;
                case UpnpDeviceAttribute.mute:
                    await _renderingControl.SetMute(value == "true" ? "1" : "0", cancellationToken);
                    break;
                default:
                    throw new NotSupportedException(attribute.ToString());
            }
        }

        string GetValue(UpnpDeviceAttribute attribute)
        {
            switch (attribute)
            {
                case UpnpDeviceAttribute.transport_state: return _avTransport.Playback;
                case UpnpDeviceAttribute.current_play_mode: return _avTransport.Repeat;
                case UpnpDeviceAttribute.shuffle: return _avTransport.Shuffle;
                case UpnpDeviceAttribute.current_track_album: return _avTransport.CurrentTrackAlbum;
                case UpnpDeviceAttribute.current_track_album_art_uri: return _avTransport.CurrentTrackAlbumArtUri;
                case UpnpDeviceAttribute.current_track_creator: return _avTransport.CurrentTrackCreator;
                case UpnpDeviceAttribute.current_track_title: return _avTransport.CurrentTrackTitle;
                case UpnpDeviceAttribute.current_track_duration: return _avTransport.CurrentTrackDuration;
                case UpnpDeviceAttribute.relative_time_position: return _avTransport.RelativeTimePosition;
                case UpnpDeviceAttribute.current_transport_actions: return _avTransport.CurrentTransportActions;
                case UpnpDeviceAttribute.current_valid_play_modes: return _avTransport.CurrentValidPlayModes;
                case UpnpDeviceAttribute.volume: return _renderingControl.Volume;
                case UpnpDeviceAttribute.mute:
                    // The service reports "0"/"1" (some devices "false"/"true").
                    string mute = _renderingControl.Mute;
                    return mute == null ? null : (mute == "1" || mute.Equals("true", StringComparison.OrdinalIgnoreCase) ? "true" : "false");
                default: return null;
            }
        }

        void OnStateChanged(object sender, EventArgs e)
        {
            foreach (var variable in Variables)
            {
                string value = GetValue(variable.Attribute);
                if (value != null)
                    variable.SetVariable(value);
            }
        }

        public string GetDefaultItemClickCommand(IMediaServer server, string containerId) => "PlayNow";

        /// <summary>
        /// Any command plays the chosen item now; a container or an item without an address is
        /// not playable.
        /// </summary>
        public async Task InvokeMediaBrowserCommand(string command, IMediaServer server, IMediaObject container, IMediaObject item, int track)
        {
            if (item == null || string.IsNullOrEmpty(item.ResourceUri))
                throw new NotSupportedException("This item cannot be played.");

            var cancellationToken = Client.CurrentCancellationToken;
            string albumArt = (item as UpnpMediaObject)?.AlbumArtUri ?? item.IconUri;
            await _avTransport.SetAvTransportUriAsync(item.ResourceUri, string.Empty, albumArt, cancellationToken);
            await _avTransport.Play(cancellationToken);
        }

        /// <summary>
        /// A renderer brings no media of its own.
        /// </summary>
        public Task<MediaBrowserItemCollection> GetSources(CancellationToken cancellationToken)
        {
            return Task.FromResult(MediaBrowserItemCollection.Create());
        }

        public NowPlayingInfo GetNowPlaying(NowPlayingInfo info) => info;
    }
}
