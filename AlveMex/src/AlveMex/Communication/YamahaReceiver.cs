using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.XPath;
using AlveMex.Data;
using AlveMex.Net.Connectivity;
using AlveMex.Net.Http;

namespace AlveMex.Communication
{
    internal class YamahaReceiverVariable : BaseDeviceVariable
    {
        public new AlveMex.Data.YamahaReceiverVariable Data => base.Data as AlveMex.Data.YamahaReceiverVariable;
        public YamahaReceiverAttribute Attribute => Data.Attribute;

        public YamahaReceiverVariable(AlveMex.Data.YamahaReceiverVariable data) : base(data)
        {
        }

        public override bool providesStatus() => !Attribute.ToString().EndsWith("_media_command");
    }

    /// <summary>
    /// A Yamaha AV receiver driven through its XML control interface (POST YAMAHA_AV documents to
    /// /YamahaRemoteControl/ctrl). Every RefreshRate milliseconds the status of each zone in use
    /// is read (power, volume, mute, input, tone, sleep, sound program), and the play information
    /// of the network/USB or tuner source being listened to. Older units ("legacy") name the
    /// volume element Vol.
    /// </summary>
    internal class YamahaReceiver : BaseDeviceSource, IUpnpDevice
    {
        static readonly string[] Zones = { "Main_Zone", "Zone_2", "Zone_3", "Zone_4" };
        static readonly string[] NetUsbSources = { "NET_RADIO", "SERVER", "USB", "Pandora", "SiriusXM", "Spotify", "AirPlay", "Napster", "Rhapsody", "iPod_USB", "Bluetooth" };
        static readonly string[] TunerSources = { "Tuner", "TUNER" };

        readonly HttpClient _http;
        readonly Dictionary<YamahaReceiverAttribute, string> _values = new Dictionary<YamahaReceiverAttribute, string>();
        readonly Dictionary<string, string> _zoneInputs = new Dictionary<string, string>();
        readonly YamahaNetUsbPlayInfo _netUsbPlayInfo = new YamahaNetUsbPlayInfo();
        readonly YamahaTunerPlayInfo _tunerPlayInfo = new YamahaTunerPlayInfo();
        bool _isLegacy;

        public new AlveMex.Data.YamahaReceiver Data => base.Data as AlveMex.Data.YamahaReceiver;

        public string UDN
        {
            get => Data.UDN;
            set => Data.UDN = value;
        }

        public YamahaReceiver(AlveMex.Data.YamahaReceiver data) : base(data, new YamahaReceiverVariableGenerator())
        {
            _http = HttpClientManager.Get();
        }

        Uri BaseUri => new Uri(!string.IsNullOrEmpty(Data.URI) ? Data.URI : "http://" + Data.HostName + "/");

        protected override bool CanConnect => NetworkInformation.IsAccessible(BaseUri);

        public override bool CanMerge(BaseDeviceSource source)
        {
            return !string.IsNullOrEmpty(UDN) ? UDN == ((YamahaReceiver)source).UDN : Data.URI == ((YamahaReceiver)source).Data.URI;
        }

        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
        {
            return new YamahaReceiverVariable(data as AlveMex.Data.YamahaReceiverVariable);
        }

        protected override async Task Connect(CancellationToken cancellationToken)
        {
            _netUsbPlayInfo.SetBaseUri(BaseUri);
            XElement status = await Send(YamahaReceiverCommands.GetZoneStatusCommand(Zones[0]), cancellationToken);
            _isLegacy = status.Descendants("Vol").Any() && !status.Descendants("Volume").Any();
        }

        /// <summary>
        /// A player for each zone that answers its Config question (a zone the receiver lacks is
        /// refused), by the zone name it gives, with its volume in dB and its tone.
        /// </summary>
        internal override async Task<IEnumerable<AlveMex.Data.Device>> GetAutoGenObjects(AlveMex.Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            var devices = new List<AlveMex.Data.Device>();
            for (int i = 0; i < Zones.Length; i++)
            {
                XElement config;
                try
                {
                    config = await Send(YamahaReceiverCommands.GetZoneConfigCommand(Zones[i]), cancellationToken);
                }
                catch (Exception) when (!cancellationToken.IsCancellationRequested)
                {
                    continue;
                }
                var builder = MediaPlayerVariableGenerator.CreateZoneBuilder((i + 1).ToString(), config.Descendants("Name").Elements("Zone").FirstOrDefault()?.Value ?? Zones[i].Replace('_', ' '));
                builder.IsAudioVolumeDecibel = true;
                builder.IsAudioBass = builder.IsAudioTreble = true;
                devices.Add(builder.Build());
            }
            return devices;
        }

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            var attributes = Variables.OfType<YamahaReceiverVariable>().Select(x => x.Attribute.ToString()).ToArray();

            for (int i = 0; i < Zones.Length; i++)
            {
                string prefix = ZonePrefix(i);
                string playerPrefix = PlayerPrefix(i);
                if (i == 0 || attributes.Any(x => x.StartsWith(prefix) || x.StartsWith(playerPrefix)))
                    LoadZoneStatus(i, await Send(YamahaReceiverCommands.GetZoneStatusCommand(Zones[i]), cancellationToken));
            }

            if (attributes.Contains(nameof(YamahaReceiverAttribute.system_power)))
            {
                XElement system = await Send(@"<YAMAHA_AV cmd=""GET""><System><Power_Control><Power>GetParam</Power></Power_Control></System></YAMAHA_AV>", cancellationToken);
                Set(YamahaReceiverAttribute.system_power, system.Descendants("Power").FirstOrDefault()?.Value?.ToLower());
            }

            // The play information of the source the main zone (or another zone) listens to.
            string netSource = _zoneInputs.Values.FirstOrDefault(x => NetUsbSources.Contains(x));
            if (netSource != null)
            {
                string xml = (await Send(YamahaReceiverCommands.GetPlayInfoCommand(netSource), cancellationToken)).ToString();
                _netUsbPlayInfo.LoadData(xml, netSource, _isLegacy);
            }
            else
            {
                _netUsbPlayInfo.Reset();
            }

            string tunerSource = _zoneInputs.Values.FirstOrDefault(x => TunerSources.Contains(x));
            if (tunerSource != null && attributes.Any(x => x.StartsWith("tuner_")))
            {
                string xml = (await Send(YamahaReceiverCommands.GetPlayInfoCommand(tunerSource), cancellationToken)).ToString();
                _tunerPlayInfo.LoadData(tunerSource, xml, false, _isLegacy);
            }

            UpdateVariables(netSource);
            await Task.Delay(Data.RefreshRate > 0 ? Data.RefreshRate : 1000, cancellationToken);
        }

        static string ZonePrefix(int zone) => zone == 0 ? "main_zone_" : $"zone_{zone + 1}_";

        static string PlayerPrefix(int zone) => zone == 0 ? "main_player_" : $"zone{zone + 1}_player_";

        void Set(YamahaReceiverAttribute attribute, string value)
        {
            _values[attribute] = value;
        }

        void Set(string name, string value)
        {
            if (Enum.TryParse(name, out YamahaReceiverAttribute attribute))
                _values[attribute] = value;
        }

        void LoadZoneStatus(int zone, XElement status)
        {
            string prefix = ZonePrefix(zone);
            XElement volume = status.Descendants(_isLegacy ? "Vol" : "Volume").FirstOrDefault();

            string input = status.Descendants("Input_Sel").FirstOrDefault()?.Value;
            _zoneInputs[Zones[zone]] = input;

            Set(prefix + "power", status.Descendants("Power").FirstOrDefault()?.Value?.ToLower());
            Set(prefix + "volume", ReadDecibel(volume?.Element("Lvl")));
            Set(prefix + "mute", volume?.Element("Mute")?.Value == "On" ? "true" : "false");
            Set(prefix + "input", input);
            Set(prefix + "bass", ReadDecibel(status.Descendants("Bass").FirstOrDefault()));
            Set(prefix + "treble", ReadDecibel(status.Descendants("Treble").FirstOrDefault()));
            Set(prefix + "sleep", status.Descendants("Sleep").FirstOrDefault()?.Value);
            if (zone == 0)
            {
                Set(YamahaReceiverAttribute.main_zone_dsp, status.Descendants("Sound_Program").FirstOrDefault()?.Value);
                Set(YamahaReceiverAttribute.main_zone_straight, status.Descendants("Straight").FirstOrDefault()?.Value);
                Set(YamahaReceiverAttribute.main_zone_pure_direct, status.Descendants("Pure_Direct").FirstOrDefault()?.Descendants("Mode").FirstOrDefault()?.Value);
                Set(YamahaReceiverAttribute.main_zone_enhancer, status.Descendants("Enhancer").FirstOrDefault()?.Value);
            }
        }

        /// <summary>
        /// Values come as Val / Exp / Unit: -405, 1, dB is -40.5 dB.
        /// </summary>
        static string ReadDecibel(XElement element)
        {
            if (element == null || !int.TryParse(element.Element("Val")?.Value, out int val))
                return null;
            int.TryParse(element.Element("Exp")?.Value, out int exp);
            return (val / Math.Pow(10, exp)).ToString(CultureInfo.InvariantCulture);
        }

        static string WriteDecibel(string value)
        {
            return ((int)Math.Round(double.Parse(value.Replace(',', '.'), CultureInfo.InvariantCulture) * 10)).ToString(CultureInfo.InvariantCulture);
        }

        void UpdateVariables(string netSource)
        {
            foreach (var variable in Variables.OfType<YamahaReceiverVariable>())
            {
                string name = variable.Attribute.ToString();
                string value = null;

                if (_values.TryGetValue(variable.Attribute, out var stored))
                    value = stored;
                else if (name.StartsWith("net_audio_"))
                    value = ReadProperty(_netUsbPlayInfo, name);
                else if (name.StartsWith("tuner_"))
                    value = ReadProperty(_tunerPlayInfo, name);
                else if (name.Contains("_player_"))
                    value = GetPlayerValue(name, netSource);

                if (value != null)
                    variable.SetVariable(value);
            }
        }

        static string ReadProperty(object info, string name)
        {
            return info.GetType().GetProperty(name)?.GetValue(info) as string;
        }

        /// <summary>
        /// A zone's player shows its own power, volume and input, and the network/USB play
        /// information while its input is that source.
        /// </summary>
        string GetPlayerValue(string name, string netSource)
        {
            int separator = name.IndexOf("_player_", StringComparison.Ordinal);
            string zonePrefix = name.Substring(0, separator);
            int zone = zonePrefix == "main" ? 0 : int.Parse(zonePrefix.Substring(4)) - 1;
            string field = name.Substring(separator + "_player_".Length);
            bool listensToNet = netSource != null && _zoneInputs.TryGetValue(Zones[zone], out var input) && input == netSource;

            _values.TryGetValue(ParseAttribute(ZonePrefix(zone) + "power"), out var power);
            switch (field)
            {
                case "power": return power;
                case "volume": _values.TryGetValue(ParseAttribute(ZonePrefix(zone) + "volume"), out var volume); return volume;
                case "mute": _values.TryGetValue(ParseAttribute(ZonePrefix(zone) + "mute"), out var mute); return mute;
                case "source": _values.TryGetValue(ParseAttribute(ZonePrefix(zone) + "input"), out var source); return source;
                case "track": return listensToNet ? _netUsbPlayInfo.net_audio_song : string.Empty;
                case "artist": return listensToNet ? _netUsbPlayInfo.net_audio_artist : string.Empty;
                case "album": return listensToNet ? _netUsbPlayInfo.net_audio_album : string.Empty;
                case "albumart_url": return listensToNet ? _netUsbPlayInfo.net_audio_albumart_url : string.Empty;
                case "playback": return listensToNet ? _netUsbPlayInfo.net_audio_playback?.ToLower() : string.Empty;
                case "repeat": return listensToNet ? _netUsbPlayInfo.net_audio_repeat?.ToLower() : string.Empty;
                case "shuffle": return listensToNet ? _netUsbPlayInfo.net_audio_shuffle?.ToLower() : string.Empty;
                case "feedback": return listensToNet ? _netUsbPlayInfo.net_audio_feedback : string.Empty;
                case "playback_actions": return listensToNet ? "stop, pause, play, next, previous" : string.Empty;
                case "play_modes": return listensToNet ? "shuffle,repeat,repeatone" : string.Empty;
                default: return null;
            }
        }

        static YamahaReceiverAttribute ParseAttribute(string name) => (YamahaReceiverAttribute)Enum.Parse(typeof(YamahaReceiverAttribute), name);

        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            var receiverVariable = (YamahaReceiverVariable)variable;
            string name = receiverVariable.Attribute.ToString();

            if (name == nameof(YamahaReceiverAttribute.system_power))
            {
                await Send(YamahaReceiverCommands.GetSystemPowerCommand(value == "on" ? "On" : "Standby"), cancellationToken);
                return;
            }
            if (name == nameof(YamahaReceiverAttribute.main_zone_dsp))
            {
                await Send(YamahaReceiverCommands.GetMainZoneSurroundProgramCommand(value, _isLegacy), cancellationToken);
                return;
            }

            int zoneIndex = Enumerable.Range(0, Zones.Length).FirstOrDefault(i => name.StartsWith(ZonePrefix(i)) || name.StartsWith(PlayerPrefix(i)));
            string zone = Zones[zoneIndex];
            string field = name.StartsWith(ZonePrefix(zoneIndex)) ? name.Substring(ZonePrefix(zoneIndex).Length) : name.Substring(PlayerPrefix(zoneIndex).Length);

            switch (field)
            {
                case "power":
                    await Send(YamahaReceiverCommands.GetZonePowerCommand(zone, value == "on" ? "On" : "Standby"), cancellationToken);
                    break;
                case "volume":
                    await Send(YamahaReceiverCommands.GetZoneVolumeCommand(zone, WriteDecibel(value), _isLegacy), cancellationToken);
                    break;
                case "mute":
                    await Send(YamahaReceiverCommands.GetZoneMuteCommand(zone, value == "true" ? "On" : "Off", _isLegacy), cancellationToken);
                    break;
                case "input":
                case "source":
                    await Send(YamahaReceiverCommands.GetZoneInputCommand(zone, value), cancellationToken);
                    break;
                case "bass":
                    await Send(YamahaReceiverCommands.GetZoneBassCommand(zone, WriteDecibel(value)), cancellationToken);
                    break;
                case "treble":
                    await Send(YamahaReceiverCommands.GetZoneTrebleCommand(zone, WriteDecibel(value)), cancellationToken);
                    break;
                case "sleep":
                    await Send(YamahaReceiverCommands.GetZoneSleepCommand(zone, value), cancellationToken);
                    break;
                case "scene":
                    await Send(YamahaReceiverCommands.GetZoneSceneCommand(zone, value), cancellationToken);
                    break;
                case "remote_cursor":
                    await Send(YamahaReceiverCommands.GetZoneRemoteCursorCommand(zone, value), cancellationToken);
                    break;
                case "remote_menu":
                    await Send(YamahaReceiverCommands.GetZoneRemoteMenuCommand(zone, value), cancellationToken);
                    break;
                case "playback":
                case "repeat":
                case "shuffle":
                    await SetNetAudio(zone, field, value, cancellationToken);
                    break;
                case "media_command":
                    await SendMediaCommand(zone, value, cancellationToken);
                    break;
                default:
                    throw new NotSupportedException(name);
            }
        }

        async Task SetNetAudio(string zone, string field, string value, CancellationToken cancellationToken)
        {
            if (!_zoneInputs.TryGetValue(zone, out var source) || !NetUsbSources.Contains(source))
                throw new Exception("The zone is not playing a network or USB source.");

            switch (field)
            {
                case "playback":
                    await Send(YamahaReceiverCommands.GetNetAudioPlaybackCommand(source, CultureInfo.InvariantCulture.TextInfo.ToTitleCase(value), _isLegacy), cancellationToken);
                    break;
                case "repeat":
                    await Send(YamahaReceiverCommands.GetNetAudioRepeatCommand(source, CultureInfo.InvariantCulture.TextInfo.ToTitleCase(value), _isLegacy), cancellationToken);
                    break;
                case "shuffle":
                    await Send(YamahaReceiverCommands.GetNetAudioShuffleCommand(source, CultureInfo.InvariantCulture.TextInfo.ToTitleCase(value)), cancellationToken);
                    break;
            }
        }

        /// <summary>
        /// Media commands of a zone: power and volume, cursor/menu keys and sound modes on the
        /// main zone, and the transport keys of the network/USB source.
        /// </summary>
        async Task SendMediaCommand(string zone, string command, CancellationToken cancellationToken)
        {
            string cursor = null, menu = null, program = null, playback = null;
            switch (command)
            {
                case "PowerOn": await Send(YamahaReceiverCommands.GetZonePowerCommand(zone, "On"), cancellationToken); return;
                case "PowerOff": await Send(YamahaReceiverCommands.GetZonePowerCommand(zone, "Standby"), cancellationToken); return;
                case "PowerToggle": await Send(YamahaReceiverCommands.GetZonePowerCommand(zone, "On/Standby"), cancellationToken); return;
                case "VolumeUp": await Send(YamahaReceiverCommands.GetZoneVolumeCommand(zone, "Up", _isLegacy), cancellationToken); return;
                case "VolumeDown": await Send(YamahaReceiverCommands.GetZoneVolumeCommand(zone, "Down", _isLegacy), cancellationToken); return;
                case "Mute": await Send(YamahaReceiverCommands.GetZoneMuteCommand(zone, "On/Off", _isLegacy), cancellationToken); return;
                case "DirectionUp": cursor = "Up"; break;
                case "DirectionDown": cursor = "Down"; break;
                case "DirectionLeft": cursor = "Left"; break;
                case "DirectionRight": cursor = "Right"; break;
                case "Select": cursor = "Sel"; break;
                case "Back": cursor = "Return"; break;
                case "Menu": menu = "On Screen"; break;
                case "Option": menu = "Option"; break;
                case "Info": menu = "Display"; break;
                case "Setup": menu = "Menu"; break;
                case "ModeMovie": program = "Standard"; break;
                case "ModeMusic": program = "7ch Stereo"; break;
                case "ModeGame": program = "Action Game"; break;
                case "ModePure": await Send(YamahaReceiverCommands.GetMainZonePureDirectCommand("On"), cancellationToken); return;
                case "ModeDirect": await Send(YamahaReceiverCommands.GetMainZoneSurroundStraightCommand("On", _isLegacy), cancellationToken); return;
                case "Play": playback = "play"; break;
                case "Pause": playback = "pause"; break;
                case "Stop": playback = "stop"; break;
                case "SkipForward": case "Next": playback = "skip fwd"; break;
                case "SkipBackward": case "Previous": playback = "skip rev"; break;
                default: throw new NotSupportedException(command);
            }

            if (cursor != null)
                await Send(YamahaReceiverCommands.GetZoneRemoteCursorCommand(zone, cursor), cancellationToken);
            else if (menu != null)
                await Send(YamahaReceiverCommands.GetZoneRemoteMenuCommand(zone, menu), cancellationToken);
            else if (program != null)
                await Send(YamahaReceiverCommands.GetMainZoneSurroundProgramCommand(program, _isLegacy), cancellationToken);
            else
                await SetNetAudio(zone, "playback", playback, cancellationToken);
        }

        /// <summary>
        /// Posts one YAMAHA_AV document and returns the answer's root; the receiver reports a
        /// refused command with RC other than 0.
        /// </summary>
        async Task<XElement> Send(string command, CancellationToken cancellationToken)
        {
            using (var content = new StringContent(command, Encoding.UTF8, "text/xml"))
            using (var response = await _http.PostAsync(new Uri(BaseUri, "YamahaRemoteControl/ctrl"), content, cancellationToken))
            {
                response.EnsureSuccessStatusCode();
                XElement root = XElement.Parse(await response.Content.ReadAsStringAsync());
                string rc = (string)root.Attribute("RC");
                if (rc != null && rc != "0")
                    throw new Exception("The receiver refused the command (RC " + rc + ").");
                return root;
            }
        }
    }
}
