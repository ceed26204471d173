using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.XPath;
using AlveMex.Data;
using AlveMex.Net.Connectivity;
using AlveMex.Net.Http;

namespace AlveMex.Communication
{
    internal class DMReceiverVariable : BaseDeviceVariable
    {
        public new AlveMex.Data.DMReceiverVariable Data => base.Data as AlveMex.Data.DMReceiverVariable;
        public DMReceiverAttribute Attribute => Data.Attribute;

        public DMReceiverVariable(AlveMex.Data.DMReceiverVariable data) : base(data)
        {
        }

        public override bool providesStatus()
        {
            string name = Attribute.ToString();
            return !name.EndsWith("_media_command") && Attribute != DMReceiverAttribute.generic_command;
        }
    }

    /// <summary>
    /// A Denon or Marantz receiver on the local network. Its state is read by posting a list of
    /// commands to /goform/AppCommand.xml (power, volume, mute and source of every zone, the
    /// surround mode, the network player and the tuner); it is controlled with the receiver's
    /// command strings sent to /goform/formiPhoneAppDirect.xml (PWON, MV45, SINET, MSSTEREO ...).
    /// Volumes are in dB (0 dB is 80 on the receiver's own scale).
    /// </summary>
    internal class DMReceiver : BaseDeviceSource, IUpnpDevice
    {
        /// <summary>
        /// Surround modes that can be chosen, by the text sent after "MS".
        /// </summary>
        public static readonly Dictionary<string, string> SoundModes = new Dictionary<string, string>
        {
            { "MOVIE", "Movie" },
            { "MUSIC", "Music" },
            { "GAME", "Game" },
            { "DIRECT", "Direct" },
            { "PURE DIRECT", "Pure Direct" },
            { "STEREO", "Stereo" },
            { "AUTO", "Auto" },
            { "MCH STEREO", "Multi Ch Stereo" },
            { "VIRTUAL", "Virtual" },
        };

        static readonly string[] NetSources = { "NET", "NETWORK", "SERVER", "IRADIO", "FAVORITES", "USB/IPOD", "USB", "USB2", "IPD", "BT", "SPOTIFY", "PANDORA", "SIRIUSXM", "FLICKR", "LASTFM", "NAPSTER", "RHAPSODY" };

        /// <summary>
        /// The order a zone lists the receiver's inputs in (HDRADIO goes in after TUNER); inputs not
        /// named here follow in the receiver's order.
        /// </summary>
        internal static readonly string[] InputOrder = { "PHONO", "CD", "DVD", "BD", "TV", "SAT/CBL", "MPLAY", "TUNER", "GAME", "V.AUX", "AUX1", "AUX2", "NET", "SERVER", "IRADIO", "FAVORITES", "SPOTIFY", "PANDORA", "SIRIUSXM", "NAPSTER", "LASTFM", "BT", "USB/IPOD", "USB" };
        static readonly string[] TunerSources = { "TUNER", "HDRADIO" };

        readonly HttpClient _http;
        readonly Dictionary<DMReceiverAttribute, string> _values = new Dictionary<DMReceiverAttribute, string>();
        readonly string[] _zoneSources = new string[3];
        readonly DMNetAudioStatus _netAudio = new DMNetAudioStatus();
        readonly DMTunerStatus _tuner = new DMTunerStatus();
        readonly DMHDRadioStatus _hdRadio = new DMHDRadioStatus();
        readonly NetAudioSource[] _zones;

        internal DMNetAudioStatus NetAudio => _netAudio;
        internal DMTunerStatus Tuner => _tuner;
        internal DMHDRadioStatus HDRadio => _hdRadio;

        /// <summary>
        /// The inputs the receiver uses, by input code, with the names given to them (read at
        /// connect).
        /// </summary>
        internal Dictionary<string, string> Inputs { get; } = new Dictionary<string, string>();

        /// <summary>
        /// NET is left out of a zone's inputs when the receiver lists its network sources one by one.
        /// </summary>
        internal bool HidesNet => Inputs.Keys.Any(x => x != "NET" && IsNetSource(x));

        internal bool IsNetSource(string source) => NetSources.Contains(source?.ToUpper());
        internal bool IsTunerSource(string source) => source == "TUNER";
        internal bool IsHDRadioSource(string source) => source == "HDRADIO";

        public new AlveMex.Data.DMReceiver Data => base.Data as AlveMex.Data.DMReceiver;

        public string UDN
        {
            get => Data.UDN;
            set => Data.UDN = value;
        }

        public DMReceiver(AlveMex.Data.DMReceiver data) : base(data, new DMReceiverVariableGenerator())
        {
            _http = HttpClientManager.Get();
            _zones = new[] { new NetAudioSource(this, "1"), new NetAudioSource(this, "2"), new NetAudioSource(this, "3") };
        }

        internal override IEnumerable<IMediaServer> GetMediaServers() => _zones;

        internal override IEnumerable<IMediaRenderer> GetMediaRenderers() => _zones;

        protected override void OnConnected(EventArgs e)
        {
            base.OnConnected(e);
            foreach (var zone in _zones)
                zone.RaiseSourceChanged(e);
        }

        Uri BaseUri => new Uri(Data.URI);

        protected override bool CanConnect => NetworkInformation.IsAccessible(BaseUri);

        public override bool CanMerge(BaseDeviceSource source)
        {
            var other = ((DMReceiver)source).Data;
            return !string.IsNullOrEmpty(UDN) ? UDN == other.UDN : Data.URI == other.URI;
        }

        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
        {
            return new DMReceiverVariable(data as AlveMex.Data.DMReceiverVariable);
        }

        /// <summary>
        /// A player for each zone the receiver reports power for, with its volume in dB and its
        /// media browser.
        /// </summary>
        internal override async Task<IEnumerable<AlveMex.Data.Device>> GetAutoGenObjects(AlveMex.Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            XPathNavigator power = await Query(new[] { "GetAllZonePowerStatus" }, cancellationToken);
            var devices = new List<AlveMex.Data.Device>();
            foreach (int zone in Enumerable.Range(1, 3).Where(x => power.SelectValue($"/rx/cmd[1]/zone{x}/text()") != null))
            {
                var builder = MediaPlayerVariableGenerator.CreateZoneBuilder(zone.ToString(), zone == 1 ? "Main Zone" : "Zone " + zone);
                builder.IsAudioVolumeDecibel = true;
                builder.IsMediaBrowser = true;
                devices.Add(builder.Build());
            }
            return devices;
        }

        protected override async Task Connect(CancellationToken cancellationToken)
        {
            _netAudio.SetBaseUri(BaseUri);
            await Query(new[] { "GetAllZonePowerStatus" }, cancellationToken);

            // An input the receiver doesn't use is listed with use 0; a renamed one under its new name.
            XPathNavigator sources = await Query(new[] { "GetDeletedSource", "GetRenameSource" }, cancellationToken);
            Inputs.Clear();
            foreach (XPathNavigator input in sources.Select("/rx/cmd[1]/functiondelete/list[use='1']"))
            {
                string name = input.SelectValue("name/text()");
                Inputs[input.SelectValue("FuncName/text()")] = sources.SelectValue($"/rx/cmd[2]/functionrename/list[name='{name}']/rename/text()")?.Trim() ?? name;
            }
        }

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            var names = Variables.OfType<DMReceiverVariable>().Select(x => x.Attribute.ToString()).ToArray();
            bool wantsNet = names.Any(x => x.StartsWith("network_") || x.Contains("_player_"));
            bool wantsTuner = names.Any(x => x.StartsWith("tuner_"));

            var commands = new List<string> { "GetAllZonePowerStatus", "GetAllZoneVolume", "GetAllZoneMuteStatus", "GetAllZoneSource", "GetSurroundModeStatus" };
            if (wantsNet)
                commands.Add("GetNetAudioStatus");
            if (wantsTuner)
                commands.Add("GetTunerStatus");

            XPathNavigator status = await Query(commands, cancellationToken);

            for (int zone = 1; zone <= 3; zone++)
            {
                string power = status.SelectValue($"/rx/cmd[1]/zone{zone}/text()");
                if (power != null)
                    Set($"zone{zone}_power", power.Equals("ON", StringComparison.OrdinalIgnoreCase) ? "on" : "standby");
                string volume = status.SelectValue($"/rx/cmd[2]/zone{zone}/volume/text()");
                Set($"zone{zone}_volume", volume);
                if (volume != null)
                    _zones[zone - 1].SetVolumeLevel(double.Parse(volume, CultureInfo.InvariantCulture));
                string mute = status.SelectValue($"/rx/cmd[3]/zone{zone}/text()");
                if (mute != null)
                    Set($"zone{zone}_mute", mute.Equals("on", StringComparison.OrdinalIgnoreCase) ? "true" : "false");
                _zoneSources[zone - 1] = status.SelectValue($"/rx/cmd[4]/zone{zone}/source/text()");
                if (_zoneSources[zone - 1] != null)
                    _zones[zone - 1].SetSourceKey(_zoneSources[zone - 1]);
                Set($"zone{zone}_source", _zoneSources[zone - 1]);
                // The zone's player state: power ("ON"/"OFF") and mute ("on"/"off") as the receiver reports them.
                _zones[zone - 1].SetStandbyState(power?.ToUpper());
                _zones[zone - 1].SetPowerStatus(mute);
            }

            string surround = status.SelectValue("/rx/cmd[5]/surround/text()");
            if (surround != null)
                Set(DMReceiverAttribute.surround_mode.ToString(), DMReceiverSurroundModes.GetModeText(surround));

            int index = 6;
            if (wantsNet)
                _netAudio.LoadData(status, $"/rx/cmd[{index++}]");
            if (wantsTuner)
            {
                _tuner.LoadData(status, $"/rx/cmd[{index}]");
                _hdRadio.LoadData(status, $"/rx/cmd[{index}]");
            }
            foreach (var zone in _zones)
                zone.RefreshState();

            UpdateVariables();
            await Task.Delay(1000, cancellationToken);
        }

        void Set(string name, string value)
        {
            if (value != null && Enum.TryParse(name, out DMReceiverAttribute attribute))
                _values[attribute] = value;
        }

        internal void SetValue(DMReceiverAttribute attribute, string value)
        {
            _values[attribute] = value;
            UpdateVariables();
        }

        internal void UpdateVariables()
        {
            foreach (var variable in Variables.OfType<DMReceiverVariable>())
            {
                string name = variable.Attribute.ToString();
                string value;
                if (!_values.TryGetValue(variable.Attribute, out value))
                {
                    if (name.StartsWith("network_"))
                        value = _netAudio.GetType().GetProperty(name)?.GetValue(_netAudio)?.ToString();
                    else if (name.StartsWith("tuner_"))
                        value = _tuner.GetType().GetProperty(name)?.GetValue(_tuner)?.ToString();
                    else if (name.Contains("_player_"))
                        value = GetPlayerValue(name);
                }
                if (value != null)
                    variable.SetVariable(value);
            }
        }

        /// <summary>
        /// A zone's player shows the zone's state as its NetAudioSource computes it (the network
        /// player or tuner while the zone listens to one), with the zone's volume in percent and its source.
        /// </summary>
        string GetPlayerValue(string name)
        {
            int zone = name[4] - '0';
            string field = name.Substring("zoneN_player_".Length);
            bool net = NetSources.Contains(_zoneSources[zone - 1]?.ToUpper());
            var player = _zones[zone - 1];

            switch (field)
            {
                case "power": return player.GetPowerMode();
                case "volume": return player.GetVolumePercent();
                case "mute": return player.GetPowerFlag();
                case "source": return net ? _netAudio.network_player_source : Get($"zone{zone}_source");
                case "track": return player.GetPrimaryLine();
                case "artist": return player.GetTrackSubtitle();
                case "album": return player.GetDetailLine();
                case "albumart_url": return player.GetResumeText();
                case "playback": return player.GetPlayMode();
                case "repeat": return player.GetMediaType();
                case "shuffle": return player.GetShuffleMode();
                case "playback_actions": return player.GetTransportControls();
                case "play_modes": return player.GetShuffleOptions();
                default: return null;
            }
        }

        string Get(string name)
        {
            return Enum.TryParse(name, out DMReceiverAttribute attribute) && _values.TryGetValue(attribute, out var value) ? value : null;
        }

        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            var receiverVariable = (DMReceiverVariable)variable;
            string name = receiverVariable.Attribute.ToString();

            if (receiverVariable.Attribute == DMReceiverAttribute.generic_command)
            {
                await SendCommand(value, cancellationToken);
                return;
            }
            if (receiverVariable.Attribute == DMReceiverAttribute.surround_mode)
            {
                string code = SoundModes.FirstOrDefault(x => x.Value == value).Key ?? value;
                await SendCommand("MS" + code, cancellationToken);
                return;
            }
            if (!name.StartsWith("zone") || !char.IsDigit(name[4]))
                throw new NotSupportedException(name);

            int zone = name[4] - '0';
            string field = name.Contains("_player_") ? name.Substring("zoneN_player_".Length) : name.Substring("zoneN_".Length);
            string prefix = zone == 1 ? null : "Z" + zone;

            switch (field)
            {
                case "power":
                    await SendCommand((prefix ?? "ZM") + (value == "on" ? "ON" : "OFF"), cancellationToken);
                    break;
                case "volume":
                    string decibel = value;
                    if (name.Contains("_player_"))
                    {
                        // The player's volume is a percent of the 98 dB from -80 dB up (as its NetAudioSource computes it).
                        _zones[zone - 1].SetVolumeLevel(double.Parse(value.Replace(',', '.'), CultureInfo.InvariantCulture) * 98d / 100d - 80d);
                        decibel = _zones[zone - 1].GetVolumeLevel().ToString(CultureInfo.InvariantCulture);
                    }
                    await SendCommand((prefix ?? "MV") + ToReceiverVolume(decibel, zone == 1), cancellationToken);
                    break;
                case "mute":
                    await SendCommand((prefix ?? "") + "MU" + (value == "true" ? "ON" : "OFF"), cancellationToken);
                    break;
                case "source":
                    await SendCommand((prefix ?? "SI") + value, cancellationToken);
                    break;
                case "playback":
                    await SendPlayback(value, cancellationToken);
                    break;
                case "repeat":
                    await SendCommand(value == "one" ? "NS9H" : value == "all" ? "NS9I" : "NS9J", cancellationToken);
                    break;
                case "shuffle":
                    await SendCommand(value == "on" ? "NS9K" : "NS9M", cancellationToken);
                    break;
                case "media_command":
                    await SendMediaCommand(zone, prefix, value, cancellationToken);
                    break;
                default:
                    throw new NotSupportedException(name);
            }
            receiverVariable.SetVariable(value);
        }

        /// <summary>
        /// The receiver's scale is the dB value plus 80, with half steps written as a third digit
        /// on the main zone: -35.5 dB is "445".
        /// </summary>
        static string ToReceiverVolume(string decibel, bool halfSteps)
        {
            double level = double.Parse(decibel.Replace(',', '.'), CultureInfo.InvariantCulture) + 80d;
            level = Math.Max(0d, Math.Min(98d, level));
            int whole = (int)Math.Floor(level);
            return halfSteps && level - whole >= 0.5 ? whole.ToString("00") + "5" : whole.ToString("00");
        }

        Task SendPlayback(string playback, CancellationToken cancellationToken)
        {
            switch (playback)
            {
                case "play": return SendCommand("NS9A", cancellationToken);
                case "pause": return SendCommand("NS9B", cancellationToken);
                case "stop": return SendCommand("NS9C", cancellationToken);
                case "next": return SendCommand("NS9D", cancellationToken);
                case "previous": return SendCommand("NS9E", cancellationToken);
                default: throw new NotSupportedException(playback);
            }
        }

        async Task SendMediaCommand(int zone, string prefix, string command, CancellationToken cancellationToken)
        {
            switch (command)
            {
                case "PowerOn": await SendCommand((prefix ?? "ZM") + "ON", cancellationToken); return;
                case "PowerOff": await SendCommand((prefix ?? "ZM") + "OFF", cancellationToken); return;
                case "PowerToggle": await SendCommand((prefix ?? "ZM") + (Get($"zone{zone}_power") == "on" ? "OFF" : "ON"), cancellationToken); return;
                case "VolumeUp": await SendCommand((prefix ?? "MV") + "UP", cancellationToken); return;
                case "VolumeDown": await SendCommand((prefix ?? "MV") + "DOWN", cancellationToken); return;
                case "Mute": await SendCommand((prefix ?? "") + "MU" + (Get($"zone{zone}_mute") == "true" ? "OFF" : "ON"), cancellationToken); return;
                case "Play": await SendPlayback("play", cancellationToken); return;
                case "Pause": await SendPlayback("pause", cancellationToken); return;
                case "Stop": await SendPlayback("stop", cancellationToken); return;
                case "SkipForward": await SendPlayback("next", cancellationToken); return;
                case "SkipBackward": await SendPlayback("previous", cancellationToken); return;
                case "DirectionUp": await SendCommand("MNCUP", cancellationToken); return;
                case "DirectionDown": await SendCommand("MNCDN", cancellationToken); return;
                case "DirectionLeft": await SendCommand("MNCLT", cancellationToken); return;
                case "DirectionRight": await SendCommand("MNCRT", cancellationToken); return;
                case "Select": await SendCommand("MNENT", cancellationToken); return;
                case "Back": await SendCommand("MNRTN", cancellationToken); return;
                case "Menu": await SendCommand("MNMEN ON", cancellationToken); return;
                case "Info": await SendCommand("MNINF", cancellationToken); return;
                case "Option": await SendCommand("MNOPT", cancellationToken); return;
                default: throw new NotSupportedException(command);
            }
        }

        Task SendCommand(string command, CancellationToken cancellationToken)
        {
            return SendRequest("/goform/formiPhoneAppDirect.xml?" + Uri.EscapeDataString(command), cancellationToken);
        }

        internal async Task SendRequest(string pathAndQuery, CancellationToken cancellationToken)
        {
            using (var response = await _http.GetAsync(new Uri(BaseUri, pathAndQuery), cancellationToken))
            {
                response.EnsureSuccessStatusCode();
            }
        }

        internal async Task PostRequest(string path, string body, CancellationToken cancellationToken)
        {
            using (var content = new StringContent(body, Encoding.UTF8, "text/xml"))
            using (var response = await _http.PostAsync(new Uri(BaseUri, path), content, cancellationToken))
            {
                response.EnsureSuccessStatusCode();
            }
        }

        internal Task PowerOn(CancellationToken cancellationToken) => SendCommand("PWON", cancellationToken);

        internal async Task RefreshNetAudio(CancellationToken cancellationToken)
        {
            _netAudio.LoadData(await Query(new[] { "GetNetAudioStatus" }, cancellationToken), "/rx/cmd[1]");
        }

        internal async Task RefreshZones(CancellationToken cancellationToken)
        {
            XPathNavigator status = await Query(new[] { "GetAllZoneSource" }, cancellationToken);
            for (int zone = 1; zone <= 3; zone++)
            {
                _zoneSources[zone - 1] = status.SelectValue($"/rx/cmd[1]/zone{zone}/source/text()");
                if (_zoneSources[zone - 1] != null)
                    _zones[zone - 1].SetSourceKey(_zoneSources[zone - 1]);
            }
        }

        /// <summary>
        /// Refreshes until the value is the one expected, at most the given number of times; throws
        /// when it never is.
        /// </summary>
        internal async Task RetryUntil(Func<string> getValue, string expected, Func<Task> refresh, int attempts, CancellationToken cancellationToken)
        {
            for (int attempt = 0; getValue() != expected; attempt++)
            {
                if (attempt == attempts)
                    throw new TimeoutException(expected + " not reached");
                if (attempt > 0)
                    await Task.Delay(250, cancellationToken);
                await refresh();
            }
        }

        /// <summary>
        /// The text or type of a line (0 to 6) of the network browser's page.
        /// </summary>
        internal string GetBrowserLine(int line, string part)
        {
            return _netAudio.GetType().GetProperty($"network_browser_line{line + 1}_{part}")?.GetValue(_netAudio) as string;
        }

        /// <summary>
        /// The tuner's presets by number, with their names.
        /// </summary>
        internal async Task<Dictionary<string, string>> GetTunerPresets(CancellationToken cancellationToken)
        {
            var presets = new Dictionary<string, string>();
            foreach (XPathNavigator preset in (await Query(new[] { "GetTunerPresetList" }, cancellationToken)).Select("/rx/cmd[1]/presetlist/preset"))
                presets[preset.SelectValue("number/text()")] = preset.SelectValue("name/text()");
            return presets;
        }

        async Task<XPathNavigator> Query(IEnumerable<string> commands, CancellationToken cancellationToken)
        {
            var body = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?><tx>");
            foreach (var command in commands)
                body.Append("<cmd id=\"1\">").Append(command).Append("</cmd>");
            body.Append("</tx>");

            using (var content = new StringContent(body.ToString(), Encoding.UTF8, "text/xml"))
            using (var response = await _http.PostAsync(new Uri(BaseUri, "/goform/AppCommand.xml"), content, cancellationToken))
            {
                response.EnsureSuccessStatusCode();
                return XPathFactory.Create(await response.Content.ReadAsStringAsync());
            }
        }
    }
}
