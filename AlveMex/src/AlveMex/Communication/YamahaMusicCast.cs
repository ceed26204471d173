/*
 * Drives a networked audio receiver through its HTTP JSON API and exposes it as a polled device
 * source with four zone players. A background worker connects by downloading input and zone names,
 * then repeatedly polls zone, tuner, network-playback and browse-menu state and copies it into
 * bound variables through one large attribute switch. Writes from the view travel the other way:
 * SetVariableFromView maps an attribute to a GET request, sends it through SendCommand and
 * SendGet, and echoes a value back into the variable. Polling is paused for five seconds after any
 * zone request, and the device's address is kept in step with UPnP location announcements keyed by
 * its UDN.
 */
using AlveMex.AutoGen.Objects;
using AlveMex.Data;
using AlveMex.Net.Connectivity;
using AlveMex.Net.Http;
using AlveMex.Net.Upnp;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
    /// <summary>
    /// One instance represents one physical device; the four YamahaMusicCastPlayer objects in
    /// _zones hold per-zone state and call back into this class for HTTP traffic, input lists and
    /// the shared network-playback, tuner and menu data.
    /// </summary>
    internal class YamahaMusicCast : BaseDeviceSource, IUpnpDevice
    {
        /// <summary>
        /// Browse-menu line attribute values that make a line-select send a "select" request
        /// instead of "play"; LineSelectConverter compares each line's attribute string against
        /// these.
        /// </summary>
        private static readonly string[] SelectableAttributes = new[] { "2", "18" };
        /// <summary>
        /// Client used by SendGet for every request; each request's address is resolved against
        /// _baseAddress, so it is only usable after PrepareConnect has set that address.
        /// </summary>
        protected HttpClient Http;

        /// <summary>
        /// Time of the last request sent on behalf of a zone; DoWork skips polling until five
        /// seconds have passed since then, and ResetZoneRequestTimestamp sets it to
        /// DateTime.MinValue so the next poll is not held back.
        /// </summary>
        private DateTime _zoneRequestTimestamp;
        /// <summary>
        /// Network input and track last seen by RefreshDevices; both start as null, so the first
        /// poll that finds a network source with a non-null input counts as a change and reloads
        /// the queue and the menu.
        /// </summary>
        private string _currentNetUsbInput;
        private string _currentTrackName;
        private Uri _baseAddress;

        /// <summary>
        /// Typed view of the settings object passed to the constructor; the "as" cast yields null
        /// if base.Data holds some other type.
        /// </summary>
        public new AlveMex.Data.YamahaMusicCast Data
        {
            get => base.Data as AlveMex.Data.YamahaMusicCast;
        }
        /// <summary>
        /// Queue top-track text and track count that CheckForQueueChanges compares against the
        /// device's play queue; this class only reads them, so whatever sets them decides when a
        /// queue change stops being reported.
        /// </summary>
        public string QueueTopTrack { get; set; }
        public int QueueTrackCount { get; set; }
        public int PlayerMenuLayer { get; set; }

        /// <summary>
        /// Stamps the zone request time before sending so the polling loop holds off for five
        /// seconds while the device settles, then returns the response body; the player argument is
        /// not used here.
        /// </summary>
        public Task<string> SendHttpGetRequestFromPlayer(YamahaMusicCastPlayer method, string uri, CancellationToken cancellationToken)
        {
            _zoneRequestTimestamp = DateTime.Now;
            return SendGet(uri, true, cancellationToken);
        }

        /// <summary>
        /// Same as SendHttpGetRequestFromPlayer, including the five-second polling pause, but sends
        /// through the overload that discards the response body.
        /// </summary>
        public async Task SendHttpRequestFromZone(YamahaMusicCastPlayer method, string uri, CancellationToken cancellationToken)
        {
            _zoneRequestTimestamp = DateTime.Now;
            await SendGet(uri, cancellationToken);
        }

        /// <summary>
        /// Setting DateTime.MinValue makes the elapsed time in DoWork huge, so the next cycle
        /// refreshes immediately; Connect calls this so a fresh connection polls without waiting.
        /// </summary>
        public void ResetZoneRequestTimestamp()
        {
            _zoneRequestTimestamp = DateTime.MinValue;
        }

        /// <summary>
        /// The same zone players serve as both media servers and media renderers, so both methods
        /// return the identical collection of four players, enabled or not.
        /// </summary>
        internal override IEnumerable<IMediaServer> GetMediaServers()
        {
            return _zones.Values;
        }

        internal override IEnumerable<IMediaRenderer> GetMediaRenderers()
        {
            return _zones.Values;
        }

        /// <summary>
        /// Holds exactly four players keyed by the zone ID constants below; the constructor fills
        /// it and nothing in this class adds or removes entries, so the _zones[...] lookups
        /// elsewhere do not fail on a missing key.
        /// </summary>
        private Dictionary<string, YamahaMusicCastPlayer> _zones;

        public const string MainZoneID = "Main";
        public const string Zone2ID = "Zone2";
        public const string Zone3ID = "Zone3";
        public const string Zone4ID = "Zone4";
        /// <summary>
        /// Turns an internal zone ID into the lowercase zone name used in API paths; any unknown or
        /// null ID falls back to "main", so a bad ID addresses the main zone rather than failing.
        /// </summary>
        public string GetZoneParameterName(string zoneId)
        {
            switch (zoneId)
            {
                case MainZoneID:
                    return "main";
                case Zone2ID:
                    return "zone2";
                case Zone3ID:
                    return "zone3";
                case Zone4ID:
                    return "zone4";
                default: return "main";
            }
        }

        /// <summary>
        /// Inverse of GetZoneParameterName: API zone names become internal IDs, and any
        /// unrecognised name maps to MainZoneID, which matters in DownloadConfiguration where an
        /// unknown zone's title therefore lands on the main zone.
        /// </summary>
        public string GetZoneId(string yamahaZoneId)
        {
            switch (yamahaZoneId)
            {
                case "main":
                    return MainZoneID;
                case "zone2":
                    return Zone2ID;
                case "zone3":
                    return Zone3ID;
                case "zone4":
                    return Zone4ID;
                default:
                    return MainZoneID;
            }
        }

        /// <summary>
        /// Fetches the device feature list on first use, then returns the input list for the zone;
        /// a zone absent from the feature response still has a null list, and an ID outside the
        /// four constants throws NotImplementedException.
        /// </summary>
        public async Task<Dictionary<string, string>> GetInputList(string zoneId, CancellationToken cancellationToken)
        {
            await DownloadFeaturesIfNecessary(cancellationToken);
            switch (zoneId)
            {
                case MainZoneID:
                    return Zone1InputList;
                case Zone2ID:
                    return Zone2InputList;
                case Zone3ID:
                    return Zone3InputList;
                case Zone4ID:
                    return Zone4InputList;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Returns the tuner preset type read from the feature list, downloading it first if
        /// needed; it is null when the response has no tuner.preset.type path.
        /// </summary>
        public async Task<string> GetTunerPresetType(CancellationToken cancellationToken)
        {
            await DownloadFeaturesIfNecessary(cancellationToken);
            return TunerPresetType;
        }

        /// <summary>
        /// Polls the first page of the play queue and tells every zone player to refresh its queue
        /// view when the track count or the first track's text differs from QueueTrackCount and
        /// QueueTopTrack.
        /// </summary>
        private async Task CheckForQueueChanges(CancellationToken cancellationToken)
        {
            int attempts = 0;
            string responseCode;
            JObject jsonResponse;
            // Retry loop: response code 0 leaves the loop, code 5 waits one second and asks again,
            // and any other code ends the method without comparing anything.
            do
            {
                jsonResponse = JObject.Parse(await SendGet("/YamahaExtendedControl/v1/netusb/getPlayQueue?index=0", true, cancellationToken));
                responseCode = (string)jsonResponse["response_code"];
                if (responseCode != "0" && responseCode != "5")
                {
                    return;
                }
                // The counter is checked after each fetch, so at most eleven requests and ten
                // one-second waits happen; on the eleventh fetch the method returns even if that
                // response was code 0.
                attempts++;
                if (attempts > 10)
                {
                    // Abort after 10 attempts
                    return;
                }
                if (responseCode == "5")
                {
                    // If the device returns response code 5 retry
                    await Task.Delay(1000, cancellationToken);
                }
            }
            while (responseCode == "5");
            // An empty track_info array gives an empty top-track string; for example, a queue that
            // went from 12 tracks to 0 differs in both count and top text and triggers the update.
            int newMaxLine = (int)jsonResponse["max_line"];
            JArray newTrackInfo = (JArray)jsonResponse["track_info"];
            string newQueueTopTrack = newTrackInfo.Count > 0 ? (string)newTrackInfo[0]["text"] : string.Empty;
            if (QueueTrackCount != newMaxLine || QueueTopTrack != newQueueTopTrack)
            {
                foreach (YamahaMusicCastPlayer zone in _zones.Values)
                {
                    // "Q:0" is passed unchanged to each player's OnUpdated; the comparison values
                    // are not stored here, so repeated calls keep reporting a change until
                    // QueueTrackCount and QueueTopTrack are updated elsewhere.
                    zone.OnUpdated("Q:0");
                }
            }
        }

        /// <summary>
        /// Lets the base class raise its own connected event first, then forwards the same event
        /// arguments to each of the four zone players, enabled or not.
        /// </summary>
        protected override void OnConnected(EventArgs e)
        {
            base.OnConnected(e);
            foreach (YamahaMusicCastPlayer zone in _zones.Values)
            {
                zone.OnConnected(e);
            }
        }

        /// <summary>
        /// Looks up the display name of an input ID in the name list from DownloadConfiguration; a
        /// null ID or an ID not in the list gives an empty string, and calling this before the list
        /// is loaded throws because MainInputList is still null.
        /// </summary>
        public string GetZoneSourceName(string source)
        {
            return source != null && MainInputList.ContainsKey(source) ? MainInputList[source] : string.Empty;
        }

        /// <summary>
        /// Classifies an input ID: "tuner" reads tuner data, the listed streaming, USB, Bluetooth
        /// and server inputs share the network playback data, and everything else, including null,
        /// is Standard.
        /// </summary>
        public YamahaMusicCastSourceType GetSourceType(string source)
        {
            switch (source)
            {
                case "tuner": return YamahaMusicCastSourceType.Tuner;
                case "qobuz":
                case "tidal":
                case "usb_dac":
                case "napster":
                case "pandora":
                case "spotify":
                case "airplay":
                case "usb":
                case "bluetooth":
                case "net_radio":
                case "server":
                case "radiko":
                case "deezer":
                case "rhapsody":
                case "siriusxm":
                case "juke":
                    return YamahaMusicCastSourceType.NetUsb;
                default:
                    return YamahaMusicCastSourceType.Standard;
            }
        }

        /// <summary>
        /// UDN and URI are stored in the settings object, so changes made through these setters
        /// persist with the device configuration.
        /// </summary>
        public string UDN
        {
            get
            {
                return Data.UDN;
            }
            set { Data.UDN = value; }
        }

        internal string URI
        {
            get
            {
                return Data.URI;
            }
            set
            {
                Data.URI = value;
            }
        }

        /// <summary>
        /// Input ID to display name for every input the device reports, filled by
        /// DownloadConfiguration; CreateZoneInputList uses it to give each zone's input IDs their
        /// names.
        /// </summary>
        internal Dictionary<string, string> MainInputList { get; private set; }
        /// <summary>
        /// Per-zone input lists built from the feature response; each stays null until
        /// DownloadFeaturesIfNecessary sees that zone.
        /// </summary>
        private Dictionary<string, string> Zone1InputList { get; set; }
        private Dictionary<string, string> Zone2InputList { get; set; }
        private Dictionary<string, string> Zone3InputList { get; set; }
        private Dictionary<string, string> Zone4InputList { get; set; }
        private string TunerPresetType { get; set; }
        /// <summary>
        /// Sound program ID to display text, or null when the name response has no
        /// sound_program_list; it feeds the sound program list variable, the text lookups in both
        /// directions, and whether the main zone advertises a sound-mode capability.
        /// </summary>
        internal Dictionary<string, string> SoundProgramList { get; private set; }

        /// <summary>
        /// Kept as the strings "true" or "false" by SetNetAudioMenuEnable and reported as the
        /// menu-open attribute on each variable update.
        /// </summary>
        private string NetAudioMenuEnable = "false";

        /// <summary>
        /// Shared data objects filled from tuner, network playback and browse-list responses; they
        /// are read-only properties, so each is reloaded in place rather than replaced.
        /// </summary>
        public MusicCastTuner TunerInfo { get; } = new MusicCastTuner();
        public MusicCastNetUsb NetUsbInfo { get; } = new MusicCastNetUsb();
        public MusicCastNetUsbListInfo NetUsbListInfo { get; } = new MusicCastNetUsbListInfo();
        /// <summary>
        /// Builds all four zone players up front, whatever the device supports, then, when the UDN
        /// is known, applies the last known UPnP location at once and subscribes to later changes
        /// for that UDN.
        /// </summary>
        public YamahaMusicCast(AlveMex.Data.YamahaMusicCast data) : base(data, new YamahaMusicCastVariableGenerator())
        {
            Http = HttpClientManager.Get();
            _zones = new Dictionary<string, YamahaMusicCastPlayer>() {
                { MainZoneID, new YamahaMusicCastPlayer(this, MainZoneID) },
                { Zone2ID, new YamahaMusicCastPlayer(this, Zone2ID) },
                { Zone3ID, new YamahaMusicCastPlayer(this, Zone3ID) },
                { Zone4ID, new YamahaMusicCastPlayer(this, Zone4ID) }
            };
            if (!string.IsNullOrEmpty(UDN))
            {
                OnLocationChanged(this, UpnpLocations.GetLocationUri(UDN));
                UpnpLocations.AddLocationChangedHandler(UDN, OnLocationChanged);
            }
        }

        /// <summary>
        /// Two sources merge only when this one has a UDN and both UDNs are equal; the argument is
        /// cast to this type, so passing another source type throws InvalidCastException.
        /// </summary>
        public override bool CanMerge(BaseDeviceSource source)
        {
            return !string.IsNullOrEmpty(UDN) && UDN == ((YamahaMusicCast)source).UDN;
        }

        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
        {
            return new YamahaMusicCastVariable(data as AlveMex.Data.YamahaMusicCastVariable);
        }

        /// <summary>
        /// Reacts when UPnP reports a new host for this device's UDN; it does nothing unless the
        /// stored URI is absolute and its host differs from the announced one.
        /// </summary>
        private void OnLocationChanged(object sender, Uri location)
        {
            // If host has changed (dynamic IP using DHCP) check if we use a static IP address. If not, change Data.URI
            if (location != null && !string.IsNullOrEmpty(URI) && Uri.TryCreate(URI, UriKind.Absolute, out Uri uri) && uri.Host != location.Host)
            {
                // The stored URI is rewritten only when its host parses as an IP address, keeping
                // scheme, port and path and persisting the settings; a URI using a host name is
                // left unchanged.
                if (IPAddress.TryParse(uri.Host, out IPAddress _)) // is a static IP address
                {
                    URI = uri.ReplaceHost(location.Host).AbsoluteUri;
                    deviceService.OnDeviceSettingsChanged(EventArgs.Empty);
                }
                // in all cases, cancel the thread to re-check the connectivity
                CancelCurrentTask();
            }
        }

        /// <summary>
        /// After the base validation succeeds, the host actually reached is recorded as this UDN's
        /// UPnP location; _baseAddress is read here, so it depends on PrepareConnect having already
        /// run.
        /// </summary>
        public override async Task Validate(CancellationToken cancellationToken)
        {
            await base.Validate(cancellationToken);
            if (!string.IsNullOrEmpty(UDN))
            {
                UpnpLocations.UpdateHost(UDN, _baseAddress.Host);
            }
        }

        /// <summary>
        /// Removes the UPnP location handler registered in the constructor so the disposed instance
        /// no longer receives host changes.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            UpnpLocations.RemoveLocationChangedHandler(UDN, OnLocationChanged);
        }

        #region Worker
        /// <summary>
        /// Reachability test on the current base address; the false argument is passed through to
        /// NetworkInformation.IsAccessible unchanged.
        /// </summary>
        protected override bool CanConnect
        {
            get
            {
                return NetworkInformation.IsAccessible(_baseAddress, false);
            }
        }

        /// <summary>
        /// Rebuilds the base address from the stored URI before each connection attempt; new Uri
        /// throws if URI is empty or not absolute.
        /// </summary>
        protected override void PrepareConnect()
        {
            base.PrepareConnect();
            Uri newBaseAddress = new Uri(URI);
            // Comparing AbsoluteUri strings means a reconnect to the same address keeps the
            // downloaded names, while a new host or port clears _configurationDownloaded so
            // Connect fetches them again.
            if (newBaseAddress.AbsoluteUri != _baseAddress?.AbsoluteUri)
            {
                _baseAddress = newBaseAddress;
                NetUsbInfo.SetBaseUri(_baseAddress);
                _configurationDownloaded = false;
            }
        }

        /// <summary>
        /// Each connection resets the polling pause and forces the menu and the sound program list
        /// variable to be reloaded on the next refresh; input and zone names are downloaded only
        /// when PrepareConnect marked them as stale.
        /// </summary>
        protected override async Task Connect(CancellationToken cancellationToken)
        {
            ResetZoneRequestTimestamp();
            _menuLoaded = false;
            _variablesSet = false;
            if (!_configurationDownloaded)
            {
                await DownloadConfiguration(cancellationToken);
                _configurationDownloaded = true;
            }
        }

        /// <summary>
        /// Returns the input of the first zone found in _zones whose current input is a network
        /// source, enabled or not, or null when none is; RefreshDevices uses a non-null result to
        /// decide whether to query network playback data.
        /// </summary>
        internal string GetCurrentNetworkSource1()
        {
            foreach (YamahaMusicCastPlayer zone in _zones.Values)
            {
                string input = zone.Input;
                if (input != null && GetSourceType(input) == YamahaMusicCastSourceType.NetUsb)
                {
                    return input;
                }
            }
            return null;
        }

        /// <summary>
        /// A full refresh runs once before the polling loop starts, so variables are filled without
        /// waiting for the first RefreshRate delay.
        /// </summary>
        protected override async Task PrepareWorker(CancellationToken cancellationToken)
        {
            await RefreshDevices(cancellationToken);
        }

        /// <summary>
        /// Sleeps RefreshRate and then refreshes only if at least five seconds have passed since
        /// the last zone request; for example, a volume change sent two seconds before the wake-up
        /// skips this cycle.
        /// </summary>
        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            await Task.Delay(Data.RefreshRate, cancellationToken);
            if (DateTime.Now.Subtract(_zoneRequestTimestamp).TotalSeconds >= 5)
            {
                await RefreshDevices(cancellationToken);
            }
        }

        /// <summary>
        /// One refresh pass; zone statuses are read first because the tuner and network checks
        /// below decide what to query from each zone's current Input.
        /// </summary>
        private async Task RefreshDevices(CancellationToken cancellationToken)
        {
            foreach (YamahaMusicCastPlayer zone in _zones.Values)
            {
                if (zone.IsEnabled)
                {
                    await zone.RefreshStatus(cancellationToken);
                }
            }
            // Tuner data is fetched when any zone, enabled or not, has "tuner" as its current
            // input.
            if (_zones.Values.Where(x => x.Input == "tuner").Any())
            {
                JObject json = JObject.Parse(await SendGet("/YamahaExtendedControl/v1/tuner/getPlayInfo", true, cancellationToken));
                TunerInfo.LoadData(json);
            }
            if (GetCurrentNetworkSource1() != null)
            {
                JObject netusbInfo = JObject.Parse(await SendGet("/YamahaExtendedControl/v1/netusb/getPlayInfo", true, cancellationToken));
                NetUsbInfo.LoadData(netusbInfo);
                string currentNetUsbInput = NetUsbInfo.netusb_input;
                string currentTrackName = NetUsbInfo.netusb_track;
                // A new network input resets the browse menu to its top (index 0) and rechecks the
                // queue; a new track on the same input only rechecks the queue.
                if (currentNetUsbInput != _currentNetUsbInput)
                {
                    _currentNetUsbInput = currentNetUsbInput;
                    _currentTrackName = currentTrackName;
                    await CheckForQueueChanges(cancellationToken);
                    await RefreshNetUsbMenu(0, cancellationToken);
                }
                else if (currentTrackName != _currentTrackName)
                {
                    _currentNetUsbInput = currentNetUsbInput;
                    _currentTrackName = currentTrackName;
                    await CheckForQueueChanges(cancellationToken);
                }
                // _menuLoaded is cleared on each Connect, so the first refresh after connecting
                // reloads the menu page at the current index even when input and track are
                // unchanged.
                if (!_menuLoaded)
                {
                    await RefreshNetUsbMenu(NetUsbMenuIndex, cancellationToken);
                }
            }
            // Player properties are derived only after all status, tuner, network and menu data
            // above is current, and the variables are written last from that combined state.
            foreach (YamahaMusicCastPlayer zone in _zones.Values)
            {
                if (zone.IsEnabled)
                {
                    zone.UpdatePlayerProperties();
                }
            }
            UpdateVariables();
        }

        /// <summary>
        /// Builds an ID to text map from a JSON array of objects with "id" and "text";
        /// Dictionary.Add throws ArgumentException if two items share an ID.
        /// </summary>
        private Dictionary<string, string> CreateDictionaryFromList(JArray list)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            foreach (JToken item in list)
            {
                dictionary.Add((string)item["id"], (string)item["text"]);
            }
            return dictionary;
        }

        /// <summary>
        /// _configurationDownloaded is cleared by PrepareConnect when the address changes;
        /// _featuresDownloaded is only ever set to true in this class, so the feature list is
        /// fetched at most once per instance.
        /// </summary>
        private bool _configurationDownloaded;
        private bool _featuresDownloaded;

        /// <summary>
        /// Reads the device's feature description once and builds each zone's input list from it;
        /// zones missing from the response keep a null list.
        /// </summary>
        private async Task DownloadFeaturesIfNecessary(CancellationToken cancellationToken)
        {
            if (!_featuresDownloaded)
            {
                JObject featuresJson = JObject.Parse(await SendGet("/YamahaExtendedControl/v1/system/getFeatures", true, cancellationToken));
                TunerPresetType = (string)featuresJson["tuner"]?["preset"]?["type"];
                // Zone entries with any other ID are ignored; the method throws if the response
                // has no "zone" array.
                foreach (JToken zone in featuresJson["zone"])
                {
                    JToken inputList = zone["input_list"];
                    switch ((string)zone["id"])
                    {
                        case "main":
                            Zone1InputList = CreateZoneInputList(inputList);
                            break;
                        case "zone2":
                            Zone2InputList = CreateZoneInputList(inputList);
                            break;
                        case "zone3":
                            Zone3InputList = CreateZoneInputList(inputList);
                            break;
                        case "zone4":
                            Zone4InputList = CreateZoneInputList(inputList);
                            break;
                    }
                }
                _featuresDownloaded = true;
            }
        }

        /// <summary>
        /// Keeps only those input IDs from the zone's feature list that also appear in
        /// MainInputList, paired with their display names; for example, if the zone lists "tuner"
        /// and "hdmi1" but only "tuner" has a name, the zone gets just "tuner". MainInputList must
        /// already be loaded, which Connect does before polling starts.
        /// </summary>
        private Dictionary<string, string> CreateZoneInputList(JToken inputList)
        {
            var zoneInputList = new Dictionary<string, string>();
            foreach (JToken inputId in inputList)
            {
                string id = (string)inputId;
                if (MainInputList.ContainsKey(id))
                {
                    zoneInputList.Add(id, MainInputList[id]);
                }
            }
            return zoneInputList;
        }

        /// <summary>
        /// Fetches the device's name texts and fills the main input list, the optional sound
        /// program list and the zone titles shown for the generated zone devices.
        /// </summary>
        private async Task DownloadConfiguration(CancellationToken cancellationToken)
        {
            JObject json = JObject.Parse(await SendGet("/YamahaExtendedControl/v1/system/getNameText", true, cancellationToken));
            MainInputList = (json["input_list"] as JArray).ToSafeDictionary(x => (string)x["id"], x => (string)x["text"]);
            SoundProgramList = (json["sound_program_list"] as JArray)?.ToSafeDictionary(x => (string)x["id"], x => (string)x["text"]);
            // Each reported zone title is stored on its matching player; because GetZoneId maps
            // unknown names to MainZoneID, an unrecognised zone entry sets the main zone's title.
            foreach (JToken zone in (json["zone_list"] as JArray))
            {
                string name = (string)zone["id"];
                string value = (string)zone["text"];
                string id = GetZoneId(name);
                if (_zones.TryGetValue(id, out YamahaMusicCastPlayer zoneObject))
                {
                    zoneObject.ZoneTitle = value;
                }
            }
        }
        #endregion

        #region MusicCast Methods
        #region Set Variables
        /// <summary>
        /// Cleared by Connect and set after each UpdateVariables pass, so the sound program list
        /// variable is written once per connection, while every other variable is written on each
        /// refresh.
        /// </summary>
        private bool _variablesSet;

        /// <summary>
        /// Copies the current device state into every bound variable; the sound program list
        /// variable gets the list of display texts instead of a single value.
        /// </summary>
        private void UpdateVariables()
        {
            foreach (YamahaMusicCastVariable variable in Variables)
            {
                if (variable.Attribute == YamahaMusicCastAttribute.main_sound_program_list)
                {
                    if (!_variablesSet)
                    {
                        string[] toArray = SoundProgramList?.Values?.ToArray();
                        if (toArray != null)
                        {
                            // "Pure Direct" is appended whenever the main zone reports any Pure
                            // Direct value, true or false, so it can be chosen like a sound
                            // program; SetVariableFromView recognises that exact text.
                            if (_zones[MainZoneID].PureDirect.HasValue)
                            {
                                toArray = toArray.Concat(new[] { "Pure Direct" }).ToArray();
                            }
                            variable.SetVariable(toArray);
                        }
                    }
                }
                else
                {
                    // All other attributes are read through GetAttributeValue, which returns null
                    // for attributes it does not handle, so such variables are set to null on
                    // every refresh.
                    string value = GetAttributeValue(variable.Attribute);
                    variable.SetVariable(value);
                }
            }
            _variablesSet = true;
        }

        /// <summary>
        /// Maps an attribute to its current string value taken from the browse list, network
        /// playback info, tuner info or the matching zone player; numeric zone values are turned
        /// into strings, with tone and decibel values shown to one decimal place.
        /// </summary>
        private string GetAttributeValue(YamahaMusicCastAttribute attribute)
        {
            switch (attribute)
            {
                case YamahaMusicCastAttribute.netusb_menu_is_open:
                    return NetAudioMenuEnable;
                case YamahaMusicCastAttribute.netusb_menu_layer:
                    return NetUsbListInfo.netusb_menu_layer;
                case YamahaMusicCastAttribute.netusb_menu_max_line:
                    return NetUsbListInfo.netusb_menu_max_line;
                case YamahaMusicCastAttribute.netusb_menu_index:
                    return NetUsbListInfo.netusb_menu_index;
                case YamahaMusicCastAttribute.netusb_menu_playing_index:
                    return NetUsbListInfo.netusb_menu_playing_index;
                case YamahaMusicCastAttribute.netusb_menu_name:
                    return NetUsbListInfo.netusb_menu_name;
                case YamahaMusicCastAttribute.netusb_menu_page_number:
                    return NetUsbListInfo.netusb_menu_page_number;
                case YamahaMusicCastAttribute.netusb_menu_page_count:
                    return NetUsbListInfo.netusb_menu_page_count;
                case YamahaMusicCastAttribute.netusb_menu_line_1_text:
                    return NetUsbListInfo.netusb_menu_line_1_text;
                case YamahaMusicCastAttribute.netusb_menu_line_1_attribute:
                    return NetUsbListInfo.netusb_menu_line_1_attribute;
                case YamahaMusicCastAttribute.netusb_menu_line_1_thumbnail:
                    return NetUsbListInfo.netusb_menu_line_1_thumbnail;
                case YamahaMusicCastAttribute.netusb_menu_line_2_text:
                    return NetUsbListInfo.netusb_menu_line_2_text;
                case YamahaMusicCastAttribute.netusb_menu_line_2_attribute:
                    return NetUsbListInfo.netusb_menu_line_2_attribute;
                case YamahaMusicCastAttribute.netusb_menu_line_2_thumbnail:
                    return NetUsbListInfo.netusb_menu_line_2_thumbnail;
                case YamahaMusicCastAttribute.netusb_menu_line_3_text:
                    return NetUsbListInfo.netusb_menu_line_3_text;
                case YamahaMusicCastAttribute.netusb_menu_line_3_attribute:
                    return NetUsbListInfo.netusb_menu_line_3_attribute;
                case YamahaMusicCastAttribute.netusb_menu_line_3_thumbnail:
                    return NetUsbListInfo.netusb_menu_line_3_thumbnail;
                case YamahaMusicCastAttribute.netusb_menu_line_4_text:
                    return NetUsbListInfo.netusb_menu_line_4_text;
                case YamahaMusicCastAttribute.netusb_menu_line_4_attribute:
                    return NetUsbListInfo.netusb_menu_line_4_attribute;
                case YamahaMusicCastAttribute.netusb_menu_line_4_thumbnail:
                    return NetUsbListInfo.netusb_menu_line_4_thumbnail;
                case YamahaMusicCastAttribute.netusb_menu_line_5_text:
                    return NetUsbListInfo.netusb_menu_line_5_text;
                case YamahaMusicCastAttribute.netusb_menu_line_5_attribute:
                    return NetUsbListInfo.netusb_menu_line_5_attribute;
                case YamahaMusicCastAttribute.netusb_menu_line_5_thumbnail:
                    return NetUsbListInfo.netusb_menu_line_5_thumbnail;
                case YamahaMusicCastAttribute.netusb_menu_line_6_text:
                    return NetUsbListInfo.netusb_menu_line_6_text;
                case YamahaMusicCastAttribute.netusb_menu_line_6_attribute:
                    return NetUsbListInfo.netusb_menu_line_6_attribute;
                case YamahaMusicCastAttribute.netusb_menu_line_6_thumbnail:
                    return NetUsbListInfo.netusb_menu_line_6_thumbnail;
                case YamahaMusicCastAttribute.netusb_menu_line_7_text:
                    return NetUsbListInfo.netusb_menu_line_7_text;
                case YamahaMusicCastAttribute.netusb_menu_line_7_attribute:
                    return NetUsbListInfo.netusb_menu_line_7_attribute;
                case YamahaMusicCastAttribute.netusb_menu_line_7_thumbnail:
                    return NetUsbListInfo.netusb_menu_line_7_thumbnail;
                case YamahaMusicCastAttribute.netusb_menu_line_8_text:
                    return NetUsbListInfo.netusb_menu_line_8_text;
                case YamahaMusicCastAttribute.netusb_menu_line_8_attribute:
                    return NetUsbListInfo.netusb_menu_line_8_attribute;
                case YamahaMusicCastAttribute.netusb_menu_line_8_thumbnail:
                    return NetUsbListInfo.netusb_menu_line_8_thumbnail;
                case YamahaMusicCastAttribute.netusb_input:
                    return NetUsbInfo.netusb_input;
                case YamahaMusicCastAttribute.netusb_playback:
                    return NetUsbInfo.netusb_playback;
                case YamahaMusicCastAttribute.netusb_repeat:
                    return NetUsbInfo.netusb_repeat;
                case YamahaMusicCastAttribute.netusb_shuffle:
                    return NetUsbInfo.netusb_shuffle;
                case YamahaMusicCastAttribute.netusb_play_time:
                    return NetUsbInfo.netusb_play_time;
                case YamahaMusicCastAttribute.netusb_total_time:
                    return NetUsbInfo.netusb_total_time;
                case YamahaMusicCastAttribute.netusb_artist:
                    return NetUsbInfo.netusb_artist;
                case YamahaMusicCastAttribute.netusb_album:
                    return NetUsbInfo.netusb_album;
                case YamahaMusicCastAttribute.netusb_track:
                    return NetUsbInfo.netusb_track;
                case YamahaMusicCastAttribute.netusb_albumart_url:
                    return NetUsbInfo.netusb_albumart_url;
                case YamahaMusicCastAttribute.netusb_albumart_id:
                    return NetUsbInfo.netusb_albumart_id;
                case YamahaMusicCastAttribute.netusb_usb_devicetype:
                    return NetUsbInfo.netusb_usb_devicetype;
                case YamahaMusicCastAttribute.netusb_auto_stopped:
                    return NetUsbInfo.netusb_auto_stopped;
                case YamahaMusicCastAttribute.netusb_attribute:
                    return NetUsbInfo.netusb_attribute;
                case YamahaMusicCastAttribute.netusb_feedback:
                    return NetUsbInfo.netusb_feedback;
                case YamahaMusicCastAttribute.main_power:
                    return _zones[MainZoneID].Power;
                case YamahaMusicCastAttribute.main_volume:
                    return _zones[MainZoneID].Volume.ToString();
                case YamahaMusicCastAttribute.main_volume_decibel:
                    return _zones[MainZoneID].VolumeDecibel.ToString("F1");
                case YamahaMusicCastAttribute.main_mute:
                    return _zones[MainZoneID].Mute;
                case YamahaMusicCastAttribute.main_max_volume:
                    return _zones[MainZoneID].MaxVolume.ToString();
                case YamahaMusicCastAttribute.main_bass:
                    return _zones[MainZoneID].Bass.ToString("F1");
                case YamahaMusicCastAttribute.main_treble:
                    return _zones[MainZoneID].Treble.ToString("F1");
                case YamahaMusicCastAttribute.main_input:
                    return _zones[MainZoneID].Input;
                case YamahaMusicCastAttribute.main_distribution_enable:
                    return _zones[MainZoneID].DistributionEnable;
                case YamahaMusicCastAttribute.main_sound_program:
                    return _zones[MainZoneID].SoundProgram;
                // Builds the text shown for the main zone's sound program: Pure Direct overrides
                // everything, the surround decoder program shows its decoder type, and any other
                // program shows its text from SoundProgramList.
                case YamahaMusicCastAttribute.main_sound_program_text:
                    {
                        if (_zones[MainZoneID].PureDirect == true)
                        {
                            return "Pure Direct";
                        }
                        string soundProgram = _zones[MainZoneID].SoundProgram;
                        if (soundProgram == "surr_decoder")
                        {
                            string surroundDecoderType = _zones[MainZoneID].SurroundDecoderType;
                            // Known decoder types get a readable label; for example "dts_neural_x"
                            // becomes "DTS Neural:X", while an unlisted type or null is returned
                            // as is.
                            switch (surroundDecoderType)
                            {
                                case "dolby_pl2x_movie":
                                    return "PLIIx Movie";
                                case "dolby_pl2x_music":
                                    return "PLIIx Music";
                                case "dolby_pl2x_game":
                                    return "PLIIx Game";
                                case "dts_neo6_cinema":
                                    return "DTS Neo:6 Cinema";
                                case "dolby_surround":
                                    return "Dolby Surround";
                                case "dts_neo6_music":
                                    return "DTS Neo:6 Music";
                                case "dolby_pl":
                                    return "Dolby Pro Logic";
                                case "dts_neural_x":
                                    return "DTS Neural:X";
                            }
                            return surroundDecoderType;
                        }
                        // Falls back to the raw program ID when the list is missing or has no
                        // entry for it, and returns null when the zone reports no program.
                        if (soundProgram != null && SoundProgramList != null && SoundProgramList.TryGetValue(soundProgram, out string soundProgramText))
                        {
                            return soundProgramText;
                        }
                        return soundProgram;
                    }
                case YamahaMusicCastAttribute.main_clear_voice:
                    return _zones[MainZoneID].ClearVoice;
                case YamahaMusicCastAttribute.main_link_control:
                    return _zones[MainZoneID].LinkControl;
                case YamahaMusicCastAttribute.main_link_audio_delay:
                    return _zones[MainZoneID].LinkAudioDelay;
                case YamahaMusicCastAttribute.main_disable_flags:
                    return _zones[MainZoneID].DisableFlags;
                case YamahaMusicCastAttribute.zone2_power:
                    return _zones[Zone2ID].Power;
                case YamahaMusicCastAttribute.zone2_volume:
                    return _zones[Zone2ID].Volume.ToString();
                case YamahaMusicCastAttribute.zone2_volume_decibel:
                    return _zones[Zone2ID].VolumeDecibel.ToString("F1");
                case YamahaMusicCastAttribute.zone2_mute:
                    return _zones[Zone2ID].Mute;
                case YamahaMusicCastAttribute.zone2_max_volume:
                    return _zones[Zone2ID].MaxVolume.ToString();
                case YamahaMusicCastAttribute.zone2_bass:
                    return _zones[Zone2ID].Bass.ToString("F1");
                case YamahaMusicCastAttribute.zone2_treble:
                    return _zones[Zone2ID].Treble.ToString("F1");
                case YamahaMusicCastAttribute.zone2_input:
                    return _zones[Zone2ID].Input;
                case YamahaMusicCastAttribute.zone2_distribution_enable:
                    return _zones[Zone2ID].DistributionEnable;
                case YamahaMusicCastAttribute.zone2_disable_flags:
                    return _zones[Zone2ID].DisableFlags;
                case YamahaMusicCastAttribute.zone3_power:
                    return _zones[Zone3ID].Power;
                case YamahaMusicCastAttribute.zone3_volume:
                    return _zones[Zone3ID].Volume.ToString();
                case YamahaMusicCastAttribute.zone3_volume_decibel:
                    return _zones[Zone3ID].VolumeDecibel.ToString("F1");

                case YamahaMusicCastAttribute.zone3_mute:
                    return _zones[Zone3ID].Mute;
                case YamahaMusicCastAttribute.zone3_max_volume:
                    return _zones[Zone3ID].MaxVolume.ToString();
                case YamahaMusicCastAttribute.zone3_bass:
                    return _zones[Zone3ID].Bass.ToString("F1");
                case YamahaMusicCastAttribute.zone3_treble:
                    return _zones[Zone3ID].Treble.ToString("F1");
                case YamahaMusicCastAttribute.zone3_input:
                    return _zones[Zone3ID].Input;
                case YamahaMusicCastAttribute.zone3_distribution_enable:
                    return _zones[Zone3ID].DistributionEnable;
                case YamahaMusicCastAttribute.zone3_disable_flags:
                    return _zones[Zone3ID].DisableFlags;
                case YamahaMusicCastAttribute.zone4_power:
                    return _zones[Zone4ID].Power;
                case YamahaMusicCastAttribute.zone4_volume:
                    return _zones[Zone4ID].Volume.ToString();
                case YamahaMusicCastAttribute.zone4_volume_decibel:
                    return _zones[Zone4ID].VolumeDecibel.ToString("F1");
                case YamahaMusicCastAttribute.zone4_mute:
                    return _zones[Zone4ID].Mute;
                case YamahaMusicCastAttribute.zone4_max_volume:
                    return _zones[Zone4ID].MaxVolume.ToString();
                case YamahaMusicCastAttribute.zone4_bass:
                    return _zones[Zone4ID].Bass.ToString("F1");
                case YamahaMusicCastAttribute.zone4_treble:
                    return _zones[Zone4ID].Treble.ToString("F1");
                case YamahaMusicCastAttribute.zone4_input:
                    return _zones[Zone4ID].Input;
                case YamahaMusicCastAttribute.zone4_distribution_enable:
                    return _zones[Zone4ID].DistributionEnable;
                case YamahaMusicCastAttribute.zone4_disable_flags:
                    return _zones[Zone4ID].DisableFlags;
                case YamahaMusicCastAttribute.tuner_rds_program_type:
                    return TunerInfo.tuner_rds_program_type;
                case YamahaMusicCastAttribute.tuner_rds_program_service:
                    return TunerInfo.tuner_rds_program_service;
                case YamahaMusicCastAttribute.tuner_rds_radio_text_a:
                    return TunerInfo.tuner_rds_radio_text_a;
                case YamahaMusicCastAttribute.tuner_rds_radio_text_b:
                    return TunerInfo.tuner_rds_radio_text_b;
                case YamahaMusicCastAttribute.tuner_band:
                    return TunerInfo.tuner_band;
                case YamahaMusicCastAttribute.tuner_auto_scan:
                    return TunerInfo.tuner_auto_scan;
                case YamahaMusicCastAttribute.tuner_am_preset:
                    return TunerInfo.tuner_am_preset;
                case YamahaMusicCastAttribute.tuner_am_frequency:
                    return TunerInfo.tuner_am_frequency;
                case YamahaMusicCastAttribute.tuner_am_tuned:
                    return TunerInfo.tuner_am_tuned;
                case YamahaMusicCastAttribute.tuner_fm_preset:
                    return TunerInfo.tuner_fm_preset;
                case YamahaMusicCastAttribute.tuner_fm_frequency:
                    return TunerInfo.tuner_fm_frequency;
                case YamahaMusicCastAttribute.tuner_fm_tuned:
                    return TunerInfo.tuner_fm_tuned;
                case YamahaMusicCastAttribute.tuner_fm_audio_mode:
                    return TunerInfo.tuner_fm_audio_mode;
                case YamahaMusicCastAttribute.tuner_frequency:
                    return TunerInfo.tuner_frequency;
                case YamahaMusicCastAttribute.tuner_frequency_unit:
                    return TunerInfo.tuner_frequency_unit;
                case YamahaMusicCastAttribute.main_player_power:
                    return _zones[MainZoneID].player_power;
                case YamahaMusicCastAttribute.zone2_player_power:
                    return _zones[Zone2ID].player_power;
                case YamahaMusicCastAttribute.zone3_player_power:
                    return _zones[Zone3ID].player_power;
                case YamahaMusicCastAttribute.zone4_player_power:
                    return _zones[Zone4ID].player_power;
                case YamahaMusicCastAttribute.main_player_mute:
                    return _zones[MainZoneID].player_mute;
                case YamahaMusicCastAttribute.zone2_player_mute:
                    return _zones[Zone2ID].player_mute;
                case YamahaMusicCastAttribute.zone3_player_mute:
                    return _zones[Zone3ID].player_mute;
                case YamahaMusicCastAttribute.zone4_player_mute:
                    return _zones[Zone4ID].player_mute;
                case YamahaMusicCastAttribute.main_player_volume:
                    return _zones[MainZoneID].player_volume;
                case YamahaMusicCastAttribute.zone2_player_volume:
                    return _zones[Zone2ID].player_volume;
                case YamahaMusicCastAttribute.zone3_player_volume:
                    return _zones[Zone3ID].player_volume;
                case YamahaMusicCastAttribute.zone4_player_volume:
                    return _zones[Zone4ID].player_volume;
                case YamahaMusicCastAttribute.main_player_albumart_url:
                    return _zones[MainZoneID].player_albumart_url;
                case YamahaMusicCastAttribute.zone2_player_albumart_url:
                    return _zones[Zone2ID].player_albumart_url;
                case YamahaMusicCastAttribute.zone3_player_albumart_url:
                    return _zones[Zone3ID].player_albumart_url;
                case YamahaMusicCastAttribute.zone4_player_albumart_url:
                    return _zones[Zone4ID].player_albumart_url;
                case YamahaMusicCastAttribute.main_player_track:
                    return _zones[MainZoneID].player_track;
                case YamahaMusicCastAttribute.zone2_player_track:
                    return _zones[Zone2ID].player_track;
                case YamahaMusicCastAttribute.zone3_player_track:
                    return _zones[Zone3ID].player_track;
                case YamahaMusicCastAttribute.zone4_player_track:
                    return _zones[Zone4ID].player_track;
                case YamahaMusicCastAttribute.main_player_artist:
                    return _zones[MainZoneID].player_artist;
                case YamahaMusicCastAttribute.zone2_player_artist:
                    return _zones[Zone2ID].player_artist;
                case YamahaMusicCastAttribute.zone3_player_artist:
                    return _zones[Zone3ID].player_artist;
                case YamahaMusicCastAttribute.zone4_player_artist:
                    return _zones[Zone4ID].player_artist;
                case YamahaMusicCastAttribute.main_player_album:
                    return _zones[MainZoneID].player_album;
                case YamahaMusicCastAttribute.zone2_player_album:
                    return _zones[Zone2ID].player_album;
                case YamahaMusicCastAttribute.zone3_player_album:
                    return _zones[Zone3ID].player_album;
                case YamahaMusicCastAttribute.zone4_player_album:
                    return _zones[Zone4ID].player_album;
                case YamahaMusicCastAttribute.main_player_playback_actions:
                    return _zones[MainZoneID].player_playback_actions;
                case YamahaMusicCastAttribute.zone2_player_playback_actions:
                    return _zones[Zone2ID].player_playback_actions;
                case YamahaMusicCastAttribute.zone3_player_playback_actions:
                    return _zones[Zone3ID].player_playback_actions;
                case YamahaMusicCastAttribute.zone4_player_playback_actions:
                    return _zones[Zone4ID].player_playback_actions;
                case YamahaMusicCastAttribute.main_player_playback:
                    return _zones[MainZoneID].player_playback;
                case YamahaMusicCastAttribute.zone2_player_playback:
                    return _zones[Zone2ID].player_playback;
                case YamahaMusicCastAttribute.zone3_player_playback:
                    return _zones[Zone3ID].player_playback;
                case YamahaMusicCastAttribute.zone4_player_playback:
                    return _zones[Zone4ID].player_playback;
                case YamahaMusicCastAttribute.main_player_play_modes:
                    return _zones[MainZoneID].player_play_modes;
                case YamahaMusicCastAttribute.zone2_player_play_modes:
                    return _zones[Zone2ID].player_play_modes;
                case YamahaMusicCastAttribute.zone3_player_play_modes:
                    return _zones[Zone3ID].player_play_modes;
                case YamahaMusicCastAttribute.zone4_player_play_modes:
                    return _zones[Zone4ID].player_play_modes;
                case YamahaMusicCastAttribute.main_player_repeat:
                    return _zones[MainZoneID].player_repeat;
                case YamahaMusicCastAttribute.zone2_player_repeat:
                    return _zones[Zone2ID].player_repeat;
                case YamahaMusicCastAttribute.zone3_player_repeat:
                    return _zones[Zone3ID].player_repeat;
                case YamahaMusicCastAttribute.zone4_player_repeat:
                    return _zones[Zone4ID].player_repeat;
                case YamahaMusicCastAttribute.main_player_shuffle:
                    return _zones[MainZoneID].player_shuffle;
                case YamahaMusicCastAttribute.zone2_player_shuffle:
                    return _zones[Zone2ID].player_shuffle;
                case YamahaMusicCastAttribute.zone3_player_shuffle:
                    return _zones[Zone3ID].player_shuffle;
                case YamahaMusicCastAttribute.zone4_player_shuffle:
                    return _zones[Zone4ID].player_shuffle;
                case YamahaMusicCastAttribute.main_player_source:
                    return _zones[MainZoneID].player_source;
                case YamahaMusicCastAttribute.zone2_player_source:
                    return _zones[Zone2ID].player_source;
                case YamahaMusicCastAttribute.zone3_player_source:
                    return _zones[Zone3ID].player_source;
                case YamahaMusicCastAttribute.zone4_player_source:
                    return _zones[Zone4ID].player_source;
                case YamahaMusicCastAttribute.main_player_feedback:
                    return _zones[MainZoneID].player_feedback;
                case YamahaMusicCastAttribute.zone2_player_feedback:
                    return _zones[Zone2ID].player_feedback;
                case YamahaMusicCastAttribute.zone3_player_feedback:
                    return _zones[Zone3ID].player_feedback;
                case YamahaMusicCastAttribute.zone4_player_feedback:
                    return _zones[Zone4ID].player_feedback;
                default:
                    return null;
            }
        }
        #endregion Set Variables

        #region Http
        /// <summary>
        /// Fire-and-forget form of the GET below; the response is still checked for a success
        /// status, and only the body is not read.
        /// </summary>
        internal async Task SendGet(string uri, CancellationToken cancellationToken)
        {
            await SendGet(uri, false, cancellationToken);
        }

        /// <summary>
        /// Resolves the relative API path against _baseAddress, throws HttpRequestException on a
        /// non-success status, and returns the body only when asked; the response is disposed
        /// either way.
        /// </summary>
        internal async Task<string> SendGet(string uri, bool readResponse, CancellationToken cancellationToken)
        {
            using (HttpResponseMessage response = await Http.GetAsync(new Uri(_baseAddress, uri), cancellationToken))
            {
                response.EnsureSuccessStatusCode();
                if (readResponse)
                {
                    return await response.Content.ReadAsStringAsync();
                }
                return null;
            }
        }

        /// <summary>
        /// Formats a request path from a template and a value, optionally passed through a
        /// converter, sends it and throws when the JSON response_code is not 0.
        /// </summary>
        private async Task SendCommand(string writeUri, Func<string, object> writeConverter, string value, CancellationToken cancellationToken)
        {
            object writeValue;
            if (writeConverter != null)
            {
                writeValue = writeConverter.Invoke(value);
            }
            else
            {
                writeValue = value;
            }
            string uriToSend = string.Empty;
            // A converter may return several values to fill several placeholders; for example
            // LineSelectConverter's { "play", "10" } turns "type={0}&index={1}" into
            // "type=play&index=10". Templates without placeholders, such as the toggle paths,
            // ignore the value.
            if (writeValue is string[])
            {
                string[] arrayToWriteValue = (string[])writeValue;
                uriToSend = string.Format(writeUri, (object[])arrayToWriteValue);
            }
            else
            {
                uriToSend = string.Format(writeUri, writeValue);
            }
            JObject response = JObject.Parse(await SendGet(uriToSend, true, cancellationToken));
            // Any non-zero response_code, even after an HTTP 200, becomes a generic exception, so
            // the caller's variable is not updated.
            if ((int)response["response_code"] != 0)
            {
                throw new Exception("Invalid MusicCast operation");
            }
        }

        /// <summary>
        /// Previous and next are one-shot actions; callers return early on them so the variable is
        /// not left holding "previous" or "next".
        /// </summary>
        private bool ValueIsPreviousOrNext(string value)
        {
            return value == "previous" || value == "next";
        }

        /// <summary>
        /// Reverse lookup of an input ID by its display name; when no entry matches, the default
        /// pair's null key is returned, and null is also returned when MainInputList is not loaded.
        /// </summary>
        private string GetInputIdFromText(string text)
        {
            return MainInputList?.Where(x => x.Value == text).FirstOrDefault().Key;
        }

        /// <summary>
        /// Converts a decibel string into the device's integer step count at two steps per decibel:
        /// "-3.5" becomes -7, and "1.25" becomes 2.5, which the int cast truncates to 2.
        /// </summary>
        private string ConvertFromDbToInt(string db)
        {
            double convertedDb = double.Parse(db);
            int result = (int)(convertedDb * 2);
            return result.ToString();
        }
        #endregion

        #region Set Variables From View
        /// <summary>
        /// Applies a value chosen in the view by sending the matching request; when the command
        /// succeeds and the case does not return early, variableValueOnSuccess is written back into
        /// the variable without waiting for the next poll.
        /// </summary>
        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            YamahaMusicCastAttribute attribute = ((YamahaMusicCastVariable)variable).Attribute;
            string uri = string.Empty;
            string variableValueOnSuccess = value;
            switch (attribute)
            {
                // LineSelectConverter is called twice with the same value, once here to learn
                // whether the request is "select" or "play" and once inside SendCommand to build
                // the request; both calls read the same menu index, so they agree.
                case YamahaMusicCastAttribute.netusb_menu_line_select:
                    {
                        uri = "type=" + ((string[])LineSelectConverter(value))[0];
                        await SendCommand("/YamahaExtendedControl/v1/netusb/setListControl?list_id=main&type={0}&index={1}&zone=main", LineSelectConverter, value, cancellationToken);
                        // The line-select variable is cleared after sending so the same line can
                        // be chosen again later.
                        variableValueOnSuccess = string.Empty;
                        bool isSelect = uri.Contains("type=select");
                        // Always refresh the top element
                        await RefreshNetUsbMenu(0, isSelect, cancellationToken);
                        if (!isSelect)
                        {
                            SetNetAudioMenuEnable("false");
                        }
                        break;
                    }
                // Goes up one menu level and re-reads the top page of the parent list until the
                // device reports a changed layer, line count or index.
                case YamahaMusicCastAttribute.netusb_menu_back:
                    {
                        await SendCommand("/YamahaExtendedControl/v1/netusb/setListControl?list_id=main&type=return&zone=main", null, value, cancellationToken);
                        variableValueOnSuccess = string.Empty;
                        // Always refresh the top element
                        await RefreshNetUsbMenu(0, true, cancellationToken);
                        break;
                    }
                case YamahaMusicCastAttribute.netusb_playback:
                    await SendCommand("/YamahaExtendedControl/v1/netusb/setPlayback?playback={0}", null, value, cancellationToken);
                    if (ValueIsPreviousOrNext(value))
                    {
                        return;
                    }
                    break;
                // The repeat and shuffle endpoints toggle the mode, so the chosen value is not
                // sent; it is only echoed into the variable until the next poll reports the real
                // state.
                case YamahaMusicCastAttribute.netusb_repeat:
                    await SendCommand("/YamahaExtendedControl/v1/netusb/toggleRepeat", null, value, cancellationToken);
                    break;
                case YamahaMusicCastAttribute.netusb_shuffle:
                    await SendCommand("/YamahaExtendedControl/v1/netusb/toggleShuffle", null, value, cancellationToken);
                    break;
                // Play type is a one-shot action, so its variable is emptied after a successful
                // send; the feedback attribute sends the same request but keeps its value.
                case YamahaMusicCastAttribute.netusb_play_type:
                    await SendCommand("/YamahaExtendedControl/v1/netusb/managePlay?type={0}&timeout=60000", null, value, cancellationToken);
                    variableValueOnSuccess = string.Empty; // Reset to empty
                    break;
                case YamahaMusicCastAttribute.netusb_feedback:
                    await SendCommand("/YamahaExtendedControl/v1/netusb/managePlay?type={0}&timeout=60000", null, value, cancellationToken);
                    break;
                case YamahaMusicCastAttribute.main_power:
                    await SendCommand("/YamahaExtendedControl/v1/main/setPower?power={0}", null, value, cancellationToken);
                    break;
                case YamahaMusicCastAttribute.main_volume:
                    await SendCommand("/YamahaExtendedControl/v1/main/setVolume?volume={0}", null, value, cancellationToken);
                    break;
                case YamahaMusicCastAttribute.main_mute:
                    await SendCommand("/YamahaExtendedControl/v1/main/setMute?enable={0}", null, value, cancellationToken);
                    break;
                case YamahaMusicCastAttribute.main_input:
                    await SendCommand("/YamahaExtendedControl/v1/main/setInput?input={0}", null, value, cancellationToken);
                    break;
                case YamahaMusicCastAttribute.main_sound_program:
                    await SendCommand("/YamahaExtendedControl/v1/main/setSoundProgram?program={0}", null, value, cancellationToken);
                    break;
                // Selecting a sound program by its display text; "Pure Direct" only switches Pure
                // Direct on, and any other text first switches Pure Direct off if the main zone
                // reports it on, then sets the program.
                case YamahaMusicCastAttribute.main_sound_program_text:
                    {
                        if (value == "Pure Direct")
                        {
                            await SendCommand("/YamahaExtendedControl/v1/main/setPureDirect?enable={0}", null, "true", cancellationToken);
                        }
                        else
                        {
                            if (_zones[MainZoneID].PureDirect == true) // Disable Pure Direct when needed
                            {
                                await SendCommand("/YamahaExtendedControl/v1/main/setPureDirect?enable={0}", null, "false", cancellationToken);
                            }
                            // First throws InvalidOperationException when no program has this
                            // text, so only texts from the list written by UpdateVariables can be
                            // set.
                            string selectedSoundProgram = SoundProgramList.Where(x => x.Value == value).First().Key;
                            // Choosing the surround decoder while it is already active with a
                            // decoder type cycles the decoder type instead, and returns without
                            // echoing the text so the next poll shows the new decoder label.
                            if (selectedSoundProgram == "surr_decoder" && _zones[MainZoneID].SoundProgram == "surr_decoder" && !string.IsNullOrEmpty(_zones[MainZoneID].SurroundDecoderType))
                            {
                                await SendCommand("/YamahaExtendedControl/v1/main/setSurroundDecoderType?type=toggle", null, selectedSoundProgram, cancellationToken);
                                return;
                            }
                            await SendCommand("/YamahaExtendedControl/v1/main/setSoundProgram?program={0}", null, selectedSoundProgram, cancellationToken);
                        }
                    }
                    break;
                case YamahaMusicCastAttribute.main_clear_voice:
                    await SendCommand("/YamahaExtendedControl/v1/main/setClearVoice?enable={0}", null, value, cancellationToken);
                    break;
                case YamahaMusicCastAttribute.zone2_power:
                    await SendCommand("/YamahaExtendedControl/v1/zone2/setPower?power={0}", null, value, cancellationToken);
                    break;
                case YamahaMusicCastAttribute.zone2_volume:
                    await SendCommand("/YamahaExtendedControl/v1/zone2/setVolume?volume={0}", null, value, cancellationToken);
                    break;
                case YamahaMusicCastAttribute.zone2_mute:
                    await SendCommand("/YamahaExtendedControl/v1/zone2/setMute?enable={0}", null, value, cancellationToken);
                    break;
                case YamahaMusicCastAttribute.zone2_input:
                    await SendCommand("/YamahaExtendedControl/v1/zone2/setInput?input={0}", null, value, cancellationToken);
                    break;
                // Tone values arrive in decibels, are sent as half-decibel steps and echoed with
                // one decimal; for example "2" sends bass=4 and sets the variable to "2.0".
                case YamahaMusicCastAttribute.main_bass:
                    await SendCommand("/YamahaExtendedControl/v1/main/setToneControl?bass={0}", null, ConvertFromDbToInt(value), cancellationToken);
                    variableValueOnSuccess = double.Parse(value).ToString("F1");
                    break;
                case YamahaMusicCastAttribute.zone2_bass:
                    await SendCommand("/YamahaExtendedControl/v1/zone2/setToneControl?bass={0}", null, ConvertFromDbToInt(value), cancellationToken);
                    variableValueOnSuccess = double.Parse(value).ToString("F1");
                    break;
                case YamahaMusicCastAttribute.zone3_bass:
                    await SendCommand("/YamahaExtendedControl/v1/zone3/setToneControl?bass={0}", null, ConvertFromDbToInt(value), cancellationToken);
                    variableValueOnSuccess = double.Parse(value).ToString("F1");
                    break;
                case YamahaMusicCastAttribute.zone4_bass:
                    await SendCommand("/YamahaExtendedControl/v1/zone4/setToneControl?bass={0}", null, ConvertFromDbToInt(value), cancellationToken);
                    variableValueOnSuccess = double.Parse(value).ToString("F1");
                    break;
                case YamahaMusicCastAttribute.main_treble:
                    await SendCommand("/YamahaExtendedControl/v1/main/setToneControl?treble={0}", null, ConvertFromDbToInt(value), cancellationToken);
                    variableValueOnSuccess = double.Parse(value).ToString("F1");
                    break;
                case YamahaMusicCastAttribute.zone2_treble:
                    await SendCommand("/YamahaExtendedControl/v1/zone2/setToneControl?treble={0}", null, ConvertFromDbToInt(value), cancellationToken);
                    variableValueOnSuccess = double.Parse(value).ToString("F1");
                    break;
                case YamahaMusicCastAttribute.zone3_treble:
                    await SendCommand("/YamahaExtendedControl/v1/zone3/setToneControl?treble={0}", null, ConvertFromDbToInt(value), cancellationToken);
                    variableValueOnSuccess = double.Parse(value).ToString("F1");
                    break;
                case YamahaMusicCastAttribute.zone4_treble:
                    await SendCommand("/YamahaExtendedControl/v1/zone4/setToneControl?treble={0}", null, ConvertFromDbToInt(value), cancellationToken);
                    variableValueOnSuccess = double.Parse(value).ToString("F1");
                    break;
                // The view supplies an input's display name, which is turned back into its ID; an
                // unknown name gives a null ID, which string.Format writes as an empty input
                // parameter.
                case YamahaMusicCastAttribute.main_player_source:
                    await SendCommand("/YamahaExtendedControl/v1/main/setInput?input={0}", null, GetInputIdFromText(value), cancellationToken);
                    break;
                case YamahaMusicCastAttribute.zone2_player_source:
                    await SendCommand("/YamahaExtendedControl/v1/zone2/setInput?input={0}", null, GetInputIdFromText(value), cancellationToken);
                    break;
                case YamahaMusicCastAttribute.zone3_player_source:
                    await SendCommand("/YamahaExtendedControl/v1/zone3/setInput?input={0}", null, GetInputIdFromText(value), cancellationToken);
                    break;
                case YamahaMusicCastAttribute.zone4_player_source:
                    await SendCommand("/YamahaExtendedControl/v1/zone4/setInput?input={0}", null, GetInputIdFromText(value), cancellationToken);
                    break;
                case YamahaMusicCastAttribute.main_player_power:
                    await SendCommand("/YamahaExtendedControl/v1/main/setPower?power={0}", null, value, cancellationToken);
                    break;
                case YamahaMusicCastAttribute.zone2_player_power:
                    await SendCommand("/YamahaExtendedControl/v1/zone2/setPower?power={0}", null, value, cancellationToken);
                    break;
                case YamahaMusicCastAttribute.zone3_player_power:
                    await SendCommand("/YamahaExtendedControl/v1/zone3/setPower?power={0}", null, value, cancellationToken);
                    break;
                case YamahaMusicCastAttribute.zone4_player_power:
                    await SendCommand("/YamahaExtendedControl/v1/zone4/setPower?power={0}", null, value, cancellationToken);
                    break;
                case YamahaMusicCastAttribute.main_player_mute:
                    await SendCommand("/YamahaExtendedControl/v1/main/setMute?enable={0}", null, value, cancellationToken);
                    break;
                case YamahaMusicCastAttribute.zone2_player_mute:
                    await SendCommand("/YamahaExtendedControl/v1/zone2/setMute?enable={0}", null, value, cancellationToken);
                    break;
                case YamahaMusicCastAttribute.zone3_player_mute:
                    await SendCommand("/YamahaExtendedControl/v1/zone3/setMute?enable={0}", null, value, cancellationToken);
                    break;
                case YamahaMusicCastAttribute.zone4_player_mute:
                    await SendCommand("/YamahaExtendedControl/v1/zone4/setMute?enable={0}", null, value, cancellationToken);
                    break;
                case YamahaMusicCastAttribute.main_player_volume:
                    // Each zone player provides the converter that turns the view's volume value
                    // into the device's volume parameter.
                    await SendCommand("/YamahaExtendedControl/v1/main/setVolume?volume={0}", _zones[MainZoneID].PlayerVolumeWriteConverter, value, cancellationToken);
                    break;
                case YamahaMusicCastAttribute.zone2_player_volume:
                    await SendCommand("/YamahaExtendedControl/v1/zone2/setVolume?volume={0}", _zones[Zone2ID].PlayerVolumeWriteConverter, value, cancellationToken);
                    break;
                case YamahaMusicCastAttribute.zone3_player_volume:
                    await SendCommand("/YamahaExtendedControl/v1/zone3/setVolume?volume={0}", _zones[Zone3ID].PlayerVolumeWriteConverter, value, cancellationToken);
                    break;
                case YamahaMusicCastAttribute.zone4_player_volume:
                    await SendCommand("/YamahaExtendedControl/v1/zone4/setVolume?volume={0}", _zones[Zone4ID].PlayerVolumeWriteConverter, value, cancellationToken);
                    break;
                case YamahaMusicCastAttribute.main_player_playback:
                    // The player's converter builds the whole path after the API prefix, so the
                    // template is just "{0}".
                    await SendCommand("/YamahaExtendedControl/v1/{0}", _zones[MainZoneID].ZonePlaybackWriteConverter, value, cancellationToken);
                    if (ValueIsPreviousOrNext(value))
                    {
                        return;
                    }
                    break;
                case YamahaMusicCastAttribute.zone2_player_playback:
                    await SendCommand("/YamahaExtendedControl/v1/{0}", _zones[Zone2ID].ZonePlaybackWriteConverter, value, cancellationToken);
                    if (ValueIsPreviousOrNext(value))
                    {
                        return;
                    }
                    break;
                case YamahaMusicCastAttribute.zone3_player_playback:
                    await SendCommand("/YamahaExtendedControl/v1/{0}", _zones[Zone3ID].ZonePlaybackWriteConverter, value, cancellationToken);
                    if (ValueIsPreviousOrNext(value))
                    {
                        return;
                    }
                    break;
                case YamahaMusicCastAttribute.zone4_player_playback:
                    await SendCommand("/YamahaExtendedControl/v1/{0}", _zones[Zone4ID].ZonePlaybackWriteConverter, value, cancellationToken);
                    if (ValueIsPreviousOrNext(value))
                    {
                        return;
                    }
                    break;
                // Every zone's repeat, shuffle and feedback attributes use the shared network
                // playback endpoints, so these act on network playback whichever zone they come
                // from.
                case YamahaMusicCastAttribute.main_player_repeat:
                case YamahaMusicCastAttribute.zone2_player_repeat:
                case YamahaMusicCastAttribute.zone3_player_repeat:
                case YamahaMusicCastAttribute.zone4_player_repeat:
                    await SendCommand("/YamahaExtendedControl/v1/netusb/toggleRepeat", null, value, cancellationToken);
                    break;
                case YamahaMusicCastAttribute.main_player_shuffle:
                case YamahaMusicCastAttribute.zone2_player_shuffle:
                case YamahaMusicCastAttribute.zone3_player_shuffle:
                case YamahaMusicCastAttribute.zone4_player_shuffle:
                    await SendCommand("/YamahaExtendedControl/v1/netusb/toggleShuffle", null, value, cancellationToken);
                    break;
                case YamahaMusicCastAttribute.main_player_feedback:
                case YamahaMusicCastAttribute.zone2_player_feedback:
                case YamahaMusicCastAttribute.zone3_player_feedback:
                case YamahaMusicCastAttribute.zone4_player_feedback:
                    await SendCommand("/YamahaExtendedControl/v1/netusb/managePlay?type={0}&timeout=60000", null, value, cancellationToken);
                    break;
                // Media commands are one-shot, so their variables are emptied after sending, like
                // the menu actions above.
                case YamahaMusicCastAttribute.main_media_command:
                    await SendCommand("/YamahaExtendedControl/v1/{0}", _zones[MainZoneID].ZoneMediaCommandWriteConverter, value, cancellationToken);
                    variableValueOnSuccess = string.Empty;
                    break;
                case YamahaMusicCastAttribute.zone2_media_command:
                    await SendCommand("/YamahaExtendedControl/v1/{0}", _zones[Zone2ID].ZoneMediaCommandWriteConverter, value, cancellationToken);
                    variableValueOnSuccess = string.Empty;
                    break;
                case YamahaMusicCastAttribute.zone3_media_command:
                    await SendCommand("/YamahaExtendedControl/v1/{0}", _zones[Zone3ID].ZoneMediaCommandWriteConverter, value, cancellationToken);
                    variableValueOnSuccess = string.Empty;
                    break;
                case YamahaMusicCastAttribute.zone4_media_command:
                    await SendCommand("/YamahaExtendedControl/v1/{0}", _zones[Zone4ID].ZoneMediaCommandWriteConverter, value, cancellationToken);
                    variableValueOnSuccess = string.Empty;
                    break;
                // Pages are eight lines long; the previous page is clamped at the start, so from
                // index 5 it goes to 0, not -3. The next page adds eight without an upper bound.
                case YamahaMusicCastAttribute.netusb_menu_page_previous:
                    int prevIndex = NetUsbMenuIndex - 8;
                    if (prevIndex < 0)
                    {
                        prevIndex = 0;
                    }
                    await RefreshNetUsbMenu(prevIndex, true, cancellationToken);
                    break;
                case YamahaMusicCastAttribute.netusb_menu_page_next:
                    await RefreshNetUsbMenu(NetUsbMenuIndex + 8, true, cancellationToken);
                    break;
                case YamahaMusicCastAttribute.netusb_menu_refresh:
                    await RefreshNetUsbMenu(NetUsbMenuIndex, cancellationToken);
                    break;
                // Opening or closing the menu only changes NetAudioMenuEnable; opening also
                // reloads the current page. The method returns without echoing, so the variable
                // shows the stored value on the next refresh.
                case YamahaMusicCastAttribute.netusb_menu_is_open:
                    SetNetAudioMenuEnable(value);
                    if (value == "true")
                    {
                        await RefreshNetUsbMenu(NetUsbMenuIndex, cancellationToken);
                    }
                    return;
                // Attributes without a case here cannot be written from the view and throw
                // NotSupportedException.
                default:
                    throw new NotSupportedException();
            }
            // Reached only by cases that end with break; cases that return early leave the
            // variable for the next poll to update.
            variable.SetVariable(variableValueOnSuccess);
        }
        #endregion Set Variables From View

        /// <summary>
        /// Start index of the loaded menu page; an empty or non-numeric index from the device reads
        /// as 0.
        /// </summary>
        internal int NetUsbMenuIndex
        {
            get
            {
                int.TryParse(NetUsbListInfo.netusb_menu_index, out int index);
                return index;
            }
        }

        public Dictionary<string, string> ZoneList { get; private set; }
        /// <summary>
        /// Cleared by Connect and set by any RefreshNetUsbMenu call, so after connecting the menu
        /// loads once and then only on input changes or view actions.
        /// </summary>
        private bool _menuLoaded;

        private Task RefreshNetUsbMenu(int index, CancellationToken cancellationToken)
        {
            return RefreshNetUsbMenu(index, false, cancellationToken);
        }

        /// <summary>
        /// Loads one eight-line page of the browse list starting at index, but only when some
        /// variable is bound to the first menu line; otherwise nothing is requested, though the
        /// menu still counts as loaded.
        /// </summary>
        private async Task RefreshNetUsbMenu(int index, bool requestUntilChange, CancellationToken cancellationToken)
        {
            if (Variables.Cast<YamahaMusicCastVariable>().Where(x => x.Attribute == YamahaMusicCastAttribute.netusb_menu_line_1_text).Any())
            {
                string previousLayer = NetUsbListInfo.netusb_menu_layer;
                string previousMaxLine = NetUsbListInfo.netusb_menu_max_line;
                string previousIndex = NetUsbListInfo.netusb_menu_index;
                int count = 0;

                // With requestUntilChange the page is re-read every 50 ms until layer, line count
                // or start index differ from their values before the call, giving up after ten
                // reads; without it one read is made, for example when reloading the current page.
                do
                {
                    var url = $"/YamahaExtendedControl/v1/netusb/getListInfo?list_id=main&input={NetUsbInfo.netusb_input}&size=8&index={index}&lang=";
                    var response = await SendGet(url, true, cancellationToken);
                    JObject json = JObject.Parse(response);
                    NetUsbListInfo.LoadData(json);
                    await Task.Delay(50, cancellationToken);
                    count++;
                } while (requestUntilChange && NetUsbListInfo.netusb_menu_layer == previousLayer && NetUsbListInfo.netusb_menu_max_line == previousMaxLine && NetUsbListInfo.netusb_menu_index == previousIndex && count < 10);
            }
            _menuLoaded = true;
        }
        /// <summary>
        /// Any value other than exactly "true" is stored as "false", so the menu-open attribute
        /// only ever reports one of those two strings.
        /// </summary>
        private void SetNetAudioMenuEnable(string value)
        {
            if (value != "true")
            {
                value = "false";
            }
            NetAudioMenuEnable = value;
        }
        #endregion MusicCast Methods

        /// <summary>
        /// Builds one device description per enabled zone with IDs "1" to "4"; only the main zone
        /// is built with isMain set.
        /// </summary>
        internal override Task<IEnumerable<AlveMex.Data.Device>> GetAutoGenObjects(AlveMex.Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            List<AlveMex.Data.Device> objects = new List<AlveMex.Data.Device>();
            foreach (YamahaMusicCastPlayer zones in _zones.Values)
            {
                if (zones.IsEnabled)
                {
                    switch (zones.ZoneID)
                    {
                        case MainZoneID:
                            objects.Add(CreateZoneBuilder("1", zones.ZoneTitle, true));
                            break;
                        case Zone2ID:
                            objects.Add(CreateZoneBuilder("2", zones.ZoneTitle, false));
                            break;
                        case Zone3ID:
                            objects.Add(CreateZoneBuilder("3", zones.ZoneTitle, false));
                            break;
                        case Zone4ID:
                            objects.Add(CreateZoneBuilder("4", zones.ZoneTitle, false));
                            break;
                    }
                }
            }
            return Task.FromResult<IEnumerable<AlveMex.Data.Device>>(objects);
        }

        /// <summary>
        /// All zones get the same playback, browse, volume and input capabilities; sound mode needs
        /// the main zone and a non-empty sound program list, and bass and treble are offered only
        /// on the main zone.
        /// </summary>
        public AlveMex.Data.Device CreateZoneBuilder(string id, string name, bool isMain)
        {
            return new DeviceBuilder(id)
            {
                Name = name,
                IsMediaPlaybackQueue = true,
                IsMediaBrowser = true,
                IsAudioTrackData = true,
                IsAudioSoundMode = isMain && SoundProgramList != null && SoundProgramList.Count > 0,
                IsAudioBass = isMain,
                IsAudioTreble = isMain,
                IsAudioVolume = true,
                IsAudioVolumeDecibel = true,
                IsAudioMute = true,
                IsSwitch = true,
                IsMediaControl = true,
                IsMediaPlayback = true,
                IsMediaPlaybackRepeat = true,
                IsMediaPlaybackShuffle = true,
                TODO_LikeButton = true,
                IsMediaInputSource = true
            }.Build();
        }
        internal object LineSelectConverter(string value)
        {
            if (int.TryParse(NetUsbListInfo.netusb_menu_index, out int startIndex) && int.TryParse(value, out int selectedIndex))
            {
                int totalIndex = startIndex + selectedIndex - 1;
                string attribute;
                switch (selectedIndex)
                {
                    case 1: attribute = NetUsbListInfo.netusb_menu_line_1_attribute; break;
                    case 2: attribute = NetUsbListInfo.netusb_menu_line_2_attribute; break;
                    case 3: attribute = NetUsbListInfo.netusb_menu_line_3_attribute; break;
                    case 4: attribute = NetUsbListInfo.netusb_menu_line_4_attribute; break;
                    case 5: attribute = NetUsbListInfo.netusb_menu_line_5_attribute; break;
                    case 6: attribute = NetUsbListInfo.netusb_menu_line_6_attribute; break;
                    case 7: attribute = NetUsbListInfo.netusb_menu_line_7_attribute; break;
                    case 8: attribute = NetUsbListInfo.netusb_menu_line_8_attribute; break;
                    default: attribute = string.Empty; break;
                }
                // Lines whose attribute appears in SelectableAttributes are opened with "select";
                // any other attribute, or a line number outside 1 to 8, which gets an empty
                // attribute, produces "play".
                if (SelectableAttributes.Contains(attribute))
                {
                    return new string[] { "select", totalIndex.ToString() };
                }
                return new string[] { "play", totalIndex.ToString() };
            }
            // When either the page index or the chosen line is not an integer, the result falls
            // back to selecting index 0.
            return new string[] { "select", "0" };
        }
    }
}
