using AlveMex.Net.Http;
using AlveMex.Net.Upnp;
using AlveMex.Upnp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
    /// <summary>
    /// Runtime source for Data.Sonos (DeviceFactory finds it by the data name): the players of
    /// the household, one SonosDevice for each UDN its variables name. Players are located by
    /// SSDP (UpnpLocations); state comes in by UPnP events.
    /// </summary>
    internal class Sonos : BaseDeviceSource
    {
        readonly Dictionary<string, SonosDevice> _players = new Dictionary<string, SonosDevice>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Set once all variables are loaded, so the players are rebuilt at the next PrepareWorker.
        /// </summary>
        bool _isDirty;

        public new Data.Sonos Data
        {
            get { return base.Data as Data.Sonos; }
        }

        public Sonos(Data.Sonos data)
            : base(data, new SonosVariableGenerator())
        {
        }

        /// <summary>
        /// One source serves every player of the household.
        /// </summary>
        public override bool CanMerge(BaseDeviceSource source)
        {
            return source is Sonos;
        }

        protected override bool CanConnect => true;

        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
        {
            return new SonosVariable(data as AlveMex.Data.SonosVariable);
        }

        internal override IEnumerable<IMediaRenderer> GetMediaRenderers()
        {
            return _players.Values;
        }

        internal override IEnumerable<IMediaServer> GetMediaServers()
        {
            return _players.Values.SelectMany(x => x.SubscribedServices ?? new SonosMusicService[0]);
        }

        public override void FinishedLoadingAllVariables()
        {
            _isDirty = true;
        }

        /// <summary>
        /// Searches for the players when a player of a variable has no known location yet.
        /// </summary>
        protected override async Task Connect(CancellationToken cancellationToken)
        {
            var udns = Variables.OfType<SonosVariable>().Select(x => x.Id).Where(x => x != null).Distinct();

            if (udns.Any(x => UpnpLocations.GetLocationUri(x) == null))
            {
                await new UpnpDiscovery(AlveMex.Data.Sonos.Urn).Search(cancellationToken, 5);
            }
        }

        protected override async Task PrepareWorker(CancellationToken cancellationToken)
        {
            await base.PrepareWorker(cancellationToken);

            if (_isDirty)
            {
                _players.Clear();

                foreach (SonosVariable variable in Variables.OfType<SonosVariable>())
                {
                    if (variable.Id == null)
                        continue;

                    SonosDevice player;
                    if (!_players.TryGetValue(variable.Id, out player))
                    {
                        player = new SonosDevice(this, variable.Id);
                        _players.Add(variable.Id, player);
                    }
                    player.Variables.Add(variable);
                }
                _isDirty = false;
            }

            foreach (SonosDevice player in _players.Values)
            {
                Uri location = UpnpLocations.GetLocationUri(player.Udn);

                // A player that did not answer the search stays unconnected.
                if (location != null)
                {
                    await player.Connect(location, cancellationToken);
                }
            }
        }

        protected override async Task Disconnect(CancellationToken cancellationToken)
        {
            foreach (SonosDevice player in _players.Values)
            {
                try
                {
                    await player.Disconnect(cancellationToken);
                }
                catch { }
            }
        }

        protected override Task DoWork(CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }

        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            SonosVariable sonosVariable = (SonosVariable)variable;
            SonosDevice player = _players[sonosVariable.Id];

            await player.SetAttribute(sonosVariable.Attribute, value, cancellationToken);
        }

        internal override async Task<IEnumerable<AlveMex.Data.Device>> GetAutoGenObjects(AlveMex.Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            var discovery = (SonosDiscoveryService)DiscoveryServices.Get(typeof(AlveMex.Data.Sonos));

            return await discovery.GetDeviceObjects(cancellationToken);
        }
    }

    /// <summary>
    /// Routes a value to one player (Id = its UDN) and one of its attributes.
    /// </summary>
    internal class SonosVariable : BaseDeviceVariable
    {
        public string Id
        {
            get { return Data.Id; }
        }

        public AlveMex.Data.SonosAttribute Attribute
        {
            get { return Data.Attribute; }
        }

        public new AlveMex.Data.SonosVariable Data
        {
            get { return base.Data as AlveMex.Data.SonosVariable; }
        }

        public SonosVariable(AlveMex.Data.SonosVariable data)
            : base(data)
        {
        }
    }

    /// <summary>
    /// One Sonos player: transport and volume on its MediaRenderer, the music services and
    /// accounts of the household on the player itself.
    /// </summary>
    internal class SonosDevice : IMediaRenderer
    {
        readonly Sonos _client;
        readonly HttpClient _httpClient = HttpClientManager.Get();

        SonosAVTransportService _avTransport;
        RenderingControlService _renderingControl;
        SonosMusicServicesService _musicServices;
        SonosSystemPropertiesService _systemProperties;
        ZoneGroupTopologyService _zoneGroupTopology;

        public SonosDevice(Sonos client, string udn)
        {
            _client = client;
            Udn = udn;
            Variables = new List<SonosVariable>();
        }

        public string Udn { get; }

        public List<SonosVariable> Variables { get; }

        /// <summary>
        /// The room name, else the friendly name of the player.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// http://host:port of the player.
        /// </summary>
        public string BaseUrl { get; private set; }

        public string SoftwareVersion { get; private set; }

        /// <summary>
        /// The player's serial number, the device id music services are given.
        /// </summary>
        public string SonosDeviceId { get; private set; }

        public SonosMusicService[] SubscribedServices { get; private set; }

        public bool IsConnected => _avTransport != null && _avTransport.IsConnected;

        public event EventHandler Connected;

        public async Task Connect(Uri location, CancellationToken cancellationToken)
        {
            AlveMex.Net.Upnp.Data.Root root = await UpnpLocations.GetRootData(location, cancellationToken);
            AlveMex.Net.Upnp.Data.Device device = root.RootDevice;

            Name = !string.IsNullOrEmpty(device.RoomName) ? device.RoomName : device.FriendlyName;
            SoftwareVersion = device.SoftwareVersion;
            SonosDeviceId = device.SerialNumber;

            Uri baseUri = location.GetBaseUri();
            BaseUrl = baseUri.GetLeftPart(UriPartial.Authority);

            if (_avTransport == null)
            {
                // Transport and volume live on the embedded MediaRenderer.
                AlveMex.Net.Upnp.Data.Device renderer = device.Devices?.FirstOrDefault(x => x.DeviceType != null && x.DeviceType.StartsWith("urn:schemas-upnp-org:device:MediaRenderer:")) ?? device;

                _avTransport = new SonosAVTransportService(renderer);
                _renderingControl = new RenderingControlService(renderer);
                _musicServices = new SonosMusicServicesService(device);
                _systemProperties = new SonosSystemPropertiesService(device);
                _zoneGroupTopology = new ZoneGroupTopologyService(device);

                _avTransport.AddStateChangedHandler(OnStateChanged);
                _avTransport.DurationUpdated += OnStateChanged;
                _renderingControl.AddStateChangedHandler(OnStateChanged);
            }

            await _avTransport.Connect(baseUri, cancellationToken);
            await _renderingControl.Connect(baseUri, cancellationToken);
            await _zoneGroupTopology.Connect(baseUri, cancellationToken);
            await _musicServices.Connect(baseUri, cancellationToken);
            await _systemProperties.Connect(baseUri, cancellationToken);

            try
            {
                SubscribedServices = await GetSubscribedServices(cancellationToken);

                foreach (SonosMusicService service in SubscribedServices)
                {
                    service.OnConnected(EventArgs.Empty);
                }
            }
            catch (Exception ex) when (!(ex is OperationCanceledException))
            {
                // Playback control works without the music services.
                DeviceService.Current?.LogMessage(string.Format("Sonos '{0}': music services not loaded: {1}", Name, ex.Message));
            }

            Connected?.Invoke(this, EventArgs.Empty);
        }

        public async Task Disconnect(CancellationToken cancellationToken)
        {
            if (_avTransport == null)
                return;

            await _avTransport.Disconnect(cancellationToken);
            await _renderingControl.Disconnect(cancellationToken);
            await _zoneGroupTopology.Disconnect(cancellationToken);
            await _musicServices.Disconnect(cancellationToken);
            await _systemProperties.Disconnect(cancellationToken);
        }

        public Task<string> GetSessionId(SonosMusicService service, SonosAccount account, CancellationToken cancellationToken)
        {
            return _musicServices.GetSessionId(service, account, cancellationToken);
        }

        /// <summary>
        /// The music services the household subscribed to: the available services of the player,
        /// its accounts (/status/accounts; the ones also listed as third-party media servers of the
        /// zone group are third-party accounts) and the radio location for TuneIn.
        /// </summary>
        public async Task<SonosMusicService[]> GetSubscribedServices(CancellationToken cancellationToken)
        {
            if (SubscribedServices != null)
                return SubscribedServices;

            string availableServices = await _musicServices.GetAvailableServices(cancellationToken);

            SonosAccount[] accounts;
            using (var response = await _httpClient.GetAsync(BaseUrl + "/status/accounts", cancellationToken))
            {
                response.EnsureSuccessStatusCode();
                accounts = SonosAccount.Parse(await response.Content.ReadAsStringAsync());
            }

            string thirdPartyMediaServers = null;
            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                // The list comes with the first ZoneGroupTopology event; a player that sends none
                // has no third-party accounts.
                cts.CancelAfter(5000);
                try
                {
                    thirdPartyMediaServers = await _zoneGroupTopology.FetchThirdPartyMediaServersAsync(cts.Token);
                }
                catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
                {
                }
            }

            foreach (SonosAccount account in accounts)
            {
                account.IsThirdParty = thirdPartyMediaServers != null && thirdPartyMediaServers.Contains("SA_RINCON" + account.ServiceType + "_");
            }

            string radioLocation = null;
            try
            {
                radioLocation = await _systemProperties.GetString("R_RadioLocation", cancellationToken);
            }
            catch (ServiceException)
            {
                // No radio location stored: TuneIn shows no local radio.
            }

            return SonosMusicService.GetSubscribedServices(this, accounts, availableServices, radioLocation);
        }

        public async Task SetAttribute(AlveMex.Data.SonosAttribute attribute, string value, CancellationToken cancellationToken)
        {
            switch (attribute)
            {
                case AlveMex.Data.SonosAttribute.transport_state:
                case AlveMex.Data.SonosAttribute.player_playback:
                    await _avTransport.SetPlayback(value, cancellationToken);
                    break;
                case AlveMex.Data.SonosAttribute.play:
                case AlveMex.Data.SonosAttribute.pause:
                case AlveMex.Data.SonosAttribute.next:
                case AlveMex.Data.SonosAttribute.previous:
                case AlveMex.Data.SonosAttribute.stop:
                    await _avTransport.SetPlayback(attribute.ToString(), cancellationToken);
                    break;
                case AlveMex.Data.SonosAttribute.record:
                    await _avTransport.Record(cancellationToken);
                    break;
                case AlveMex.Data.SonosAttribute.current_play_mode:
                    await _avTransport.SetPlayMode(value, cancellationToken);
                    break;
                case AlveMex.Data.SonosAttribute.player_repeat:
                    await _avTransport.SetRepeat(value, cancellationToken);
                    break;
                case AlveMex.Data.SonosAttribute.player_shuffle:
                    await _avTransport.SetShuffle(value, cancellationToken);
                    break;
                case AlveMex.Data.SonosAttribute.relative_time_position:
                    await _avTransport.SetRelativeTimePositionFromTime(value, cancellationToken);
                    break;
                case AlveMex.Data.SonosAttribute.relative_time_position_total_seconds:
                    await _avTransport.SetRelativeTimePositionFromSeconds(value, cancellationToken);
                    break;
                case AlveMex.Data.SonosAttribute.av_transport_uri:
                    await _avTransport.SetAvTransportUriAsync(value, string.Empty, null, cancellationToken);
                    break;
                case AlveMex.Data.SonosAttribute.volume:
                case AlveMex.Data.SonosAttribute.player_volume:
                    await _renderingControl.SetVolume(value, cancellationToken);
                    break;
                case AlveMex.Data.SonosAttribute.mute:
                case AlveMex.Data.SonosAttribute.player_mute:
                    await _renderingControl.SetMute(value == "true" || value == "1" ? "1" : "0", cancellationToken);
                    break;
                case AlveMex.Data.SonosAttribute.feedback:
                case AlveMex.Data.SonosAttribute.player_feedback:
                    await _avTransport.SetFeedback(this, value, cancellationToken);
                    break;
                case AlveMex.Data.SonosAttribute.group_command:
                    // An empty value leaves the group; otherwise the value is the coordinator's UDN.
                    if (string.IsNullOrEmpty(value))
                        await _avTransport.Unjoin(cancellationToken);
                    else
                        await _avTransport.Join(value.StartsWith("uuid:") ? value.Substring(5) : value, cancellationToken);
                    break;
                default:
                    throw new NotSupportedException(attribute.ToString());
            }
        }

        string GetValue(AlveMex.Data.SonosAttribute attribute)
        {
            switch (attribute)
            {
                case AlveMex.Data.SonosAttribute.av_transport_uri: return _avTransport.AVTransportURI;
                case AlveMex.Data.SonosAttribute.current_play_mode: return _avTransport.CurrentPlayMode;
                case AlveMex.Data.SonosAttribute.current_track: return _avTransport.CurrentTrack.ToString();
                case AlveMex.Data.SonosAttribute.number_of_tracks: return _avTransport.NumberOfTracks.ToString();
                case AlveMex.Data.SonosAttribute.current_track_album:
                case AlveMex.Data.SonosAttribute.player_album: return _avTransport.CurrentTrackAlbum;
                case AlveMex.Data.SonosAttribute.current_track_album_art_uri:
                case AlveMex.Data.SonosAttribute.player_albumart_url: return _avTransport.CurrentTrackAlbumArtUri;
                case AlveMex.Data.SonosAttribute.current_track_creator:
                case AlveMex.Data.SonosAttribute.player_artist: return _avTransport.CurrentTrackCreator;
                case AlveMex.Data.SonosAttribute.current_track_title:
                case AlveMex.Data.SonosAttribute.player_track: return _avTransport.CurrentTrackTitle;
                case AlveMex.Data.SonosAttribute.current_track_duration: return _avTransport.CurrentTrackDuration;
                case AlveMex.Data.SonosAttribute.current_track_duration_total_seconds: return _avTransport.CurrentTrackDurationTotalSeconds;
                case AlveMex.Data.SonosAttribute.relative_time_position: return _avTransport.RelativeTimePosition;
                case AlveMex.Data.SonosAttribute.relative_time_position_total_seconds: return _avTransport.RelativeTimePositionTotalSeconds;
                case AlveMex.Data.SonosAttribute.current_transport_actions:
                case AlveMex.Data.SonosAttribute.player_playback_actions: return _avTransport.CurrentTransportActions;
                case AlveMex.Data.SonosAttribute.player_play_modes: return _avTransport.CurrentValidPlayModes;
                case AlveMex.Data.SonosAttribute.transport_state: return _avTransport.CurrentTransportState;
                case AlveMex.Data.SonosAttribute.player_playback: return _avTransport.Playback;
                case AlveMex.Data.SonosAttribute.player_repeat: return _avTransport.Repeat;
                case AlveMex.Data.SonosAttribute.player_shuffle: return _avTransport.Shuffle;
                case AlveMex.Data.SonosAttribute.player_source: return _avTransport.Source;
                case AlveMex.Data.SonosAttribute.feedback:
                case AlveMex.Data.SonosAttribute.player_feedback: return _avTransport.Feedback;
                case AlveMex.Data.SonosAttribute.volume:
                case AlveMex.Data.SonosAttribute.player_volume: return _renderingControl.Volume;
                case AlveMex.Data.SonosAttribute.mute:
                case AlveMex.Data.SonosAttribute.player_mute:
                    // The service reports "0"/"1".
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

        public string GetDefaultItemClickCommand(IMediaServer server, string containerId) => "SonosPlayNow";

        /// <summary>
        /// Line-in plays the player's own input; any other command plays the chosen item now.
        /// </summary>
        public async Task InvokeMediaBrowserCommand(string command, IMediaServer server, IMediaObject container, IMediaObject item, int track)
        {
            var cancellationToken = _client.CurrentCancellationToken;

            if (command == "SonosPlayLineIn")
            {
                await _avTransport.SetAvTransportUriAsync("x-rincon-stream:" + _avTransport.RootUDNMinusUUID, string.Empty, null, cancellationToken);
                await _avTransport.Play(cancellationToken);
                return;
            }

            if (item == null || string.IsNullOrEmpty(item.ResourceUri))
                throw new NotSupportedException("This item cannot be played.");

            string albumArt = (item as UpnpMediaObject)?.AlbumArtUri ?? item.IconUri;
            await _avTransport.SetAvTransportUriAsync(item.ResourceUri, string.Empty, albumArt, cancellationToken);
            await _avTransport.Play(cancellationToken);
        }

        /// <summary>
        /// The player's media comes from the music services (GetMediaServers of the source): each
        /// is a folder that opens its service at its root.
        /// </summary>
        public async Task<MediaBrowserItemCollection> GetSources(CancellationToken cancellationToken)
        {
            var sources = MediaBrowserItemCollection.Create();
            foreach (SonosMusicService service in await GetSubscribedServices(cancellationToken))
                sources.Items.Add(new MediaObject { Id = "root", Server = service.Name, Title = service.ServiceName, MediaType = MediaType.Container, FontIcon = AlveMex.Data.FontSymbol.Folder });
            return sources;
        }

        public NowPlayingInfo GetNowPlaying(NowPlayingInfo info) => info;
    }

    /// <summary>
    /// The player's SystemProperties service: stored household strings such as the TuneIn radio
    /// location.
    /// </summary>
    internal class SonosSystemPropertiesService : UpnpServiceBase
    {
        public const string ID = "urn:upnp-org:serviceId:SystemProperties";

        public SonosSystemPropertiesService(AlveMex.Net.Upnp.Data.Device device) : base(device, ID)
        {
        }

        protected override void ProcessEventProperty(string serviceId, System.Xml.XmlReader reader)
        {
        }

        public async Task<string> GetString(string variableName, CancellationToken cancellationToken)
        {
            var paramsDictionary = new Dictionary<string, object>();
            paramsDictionary["VariableName"] = variableName;

            var result = await InvokeActionProtected("GetString", paramsDictionary, cancellationToken);

            string value;
            return result.TryGetValue("StringValue", out value) ? value : null;
        }
    }
}
