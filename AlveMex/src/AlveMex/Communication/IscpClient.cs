using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using AlveMex.Net.Connectivity;

namespace AlveMex.Communication
{
    /// <summary>
    /// An Onkyo / Integra / Pioneer receiver over eISCP (TCP, 60128 by default). Every message
    /// the receiver sends ("!1" + three-letter command + state) is kept as the command's last
    /// state; the zones (IscpZone) read their values from these states, and variables named
    /// "main_volume", "zone2_power" ... are refreshed from their zone whenever a state changes.
    /// At connect the receiver is asked for its description (NRI: zones, inputs, net services,
    /// presets) and for the state of every zone.
    /// </summary>
    internal class IscpClient : BaseDeviceSource
    {
        const int DefaultPort = 60128;

        readonly StreamSocket _socket = new StreamSocket();
        readonly SemaphoreSlim _writeLock = new SemaphoreSlim(1, 1);
        readonly ConcurrentDictionary<string, IscpCommandState> _commandStates = new ConcurrentDictionary<string, IscpCommandState>();
        readonly List<IscpResponseMonitor> _monitors = new List<IscpResponseMonitor>();
        readonly Dictionary<byte, IscpZone> _zones = new Dictionary<byte, IscpZone>();
        CancellationTokenSource _readCancellation;
        bool _hasGame;

        public new AlveMex.Data.IscpClient Data => base.Data as AlveMex.Data.IscpClient;

        /// <summary>
        /// Set once the net service states have been asked for on this connection.
        /// </summary>
        public bool SentNetQuestions { get; private set; }

        public IscpClient(AlveMex.Data.IscpClient data) : base(data, new IscpVariableGenerator())
        {
            foreach (byte id in new[] { IscpZone.Zone1Id, IscpZone.Zone2Id, IscpZone.Zone3Id, IscpZone.Zone4Id })
                _zones[id] = new IscpZone(this, id) { Enable = id == IscpZone.Zone1Id };
        }

        public string Identifier => Data.Identifier;

        public string HostName
        {
            get => Data.HostName;
            set => Data.HostName = value;
        }

        public int Port
        {
            get => Data.Port;
            set => Data.Port = value;
        }

        int ConnectPort => Data.Port > 0 ? Data.Port : DefaultPort;

        protected override bool CanConnect => NetworkInformation.IsAccessible(Data.HostName);

        public override bool CanMerge(BaseDeviceSource source)
        {
            var other = ((IscpClient)source).Data;
            return !string.IsNullOrEmpty(Data.Identifier) ? Data.Identifier == other.Identifier : Data.HostName == other.HostName;
        }

        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
        {
            return new IscpVariable(data as AlveMex.Data.IscpVariable);
        }

        internal override IEnumerable<IMediaServer> GetMediaServers() => _zones.Values.Where(x => x.Enable);

        internal override IEnumerable<IMediaRenderer> GetMediaRenderers() => _zones.Values.Where(x => x.Enable);

        public string GetCommandState(string command)
        {
            return _commandStates.TryGetValue(command, out var state) ? state.Value : null;
        }

        public DateTime GetCommandStateTimestamp(string command)
        {
            return _commandStates.TryGetValue(command, out var state) ? state.Timestamp : DateTime.MinValue;
        }

        protected override async Task Connect(CancellationToken cancellationToken)
        {
            _commandStates.Clear();
            SentNetQuestions = false;
            await _socket.Connect(Data.HostName, ConnectPort, cancellationToken);

            _readCancellation = new CancellationTokenSource();
            _ = ReadLoop(_readCancellation.Token);

            try
            {
                LoadDescription(await SendMessageAndReadResponse("NRIQSTN", "NRI", IscpZone.ReadTimeout, cancellationToken));
            }
            catch (Exception) when (!cancellationToken.IsCancellationRequested)
            {
                // Older models have no description; only the main zone is used then.
            }
        }

        /// <summary>
        /// A player for each zone the description enables, by its name there, with its media
        /// browser, play time, and tone but on zone 4.
        /// </summary>
        internal override Task<IEnumerable<AlveMex.Data.Device>> GetAutoGenObjects(AlveMex.Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            var devices = new List<AlveMex.Data.Device>();
            foreach (var zone in _zones.Values.Where(x => x.Enable))
            {
                var builder = MediaPlayerVariableGenerator.CreateZoneBuilder(zone.Id.ToString(), zone.RoomName ?? "Zone " + zone.Id);
                builder.IsAudioBass = builder.IsAudioTreble = zone.Id != IscpZone.Zone4Id;
                builder.IsMediaBrowser = true;
                builder.IsMediaPlaybackTime = true;
                devices.Add(builder.Build());
            }
            return Task.FromResult<IEnumerable<AlveMex.Data.Device>>(devices);
        }

        protected override async Task PrepareWorker(CancellationToken cancellationToken)
        {
            await base.PrepareWorker(cancellationToken);

            foreach (var zone in _zones.Values.Where(x => x.Enable))
            {
                foreach (var command in new[] { zone.PowerCommand, zone.VolumeCommand, zone.MuteCommand, zone.InputCommand, zone.ToneCommand, zone.TuneCommand })
                {
                    if (!string.IsNullOrEmpty(command))
                        await SendMessage(command + "QSTN", cancellationToken);
                }
            }
            await SendMessage("LMDQSTN", cancellationToken);
            await SendNetQuestions(true, cancellationToken);
        }

        protected override void OnConnected(EventArgs e)
        {
            base.OnConnected(e);
            foreach (var zone in _zones.Values)
                zone.OnConnected(e);
        }

        protected override Task Disconnect(CancellationToken cancellationToken)
        {
            _readCancellation?.Cancel();
            _readCancellation = null;
            _socket.Close();
            lock (_monitors)
            {
                foreach (var monitor in _monitors)
                    monitor.TaskCompletionSource.TrySetCanceled();
                _monitors.Clear();
            }
            return Task.FromResult(0);
        }

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            if (!_socket.IsConnected)
                throw new Exception("The connection to the receiver was closed.");

            await Task.Delay(1000, cancellationToken);

            // The play position is only sent while it changes; the zones count it on.
            if (_zones.Values.Any(x => x.Enable && x.IsNetInput))
                UpdateVariables();
        }

        /// <summary>
        /// Asks for the states of the net player (status, title, artist, album, time, list);
        /// withJacket also asks for the album art.
        /// </summary>
        public async Task SendNetQuestions(bool withJacket, CancellationToken cancellationToken)
        {
            foreach (var command in new[] { "NST", "NMS", "NLT", "NTI", "NAT", "NAL", "NTM" })
                await SendMessage(command + "QSTN", cancellationToken);
            if (withJacket)
                await SendMessage("NJAQSTN", cancellationToken);
            SentNetQuestions = true;
        }

        public async Task SendMessage(string command, CancellationToken cancellationToken)
        {
            byte[] bytes = new IscpPacket("!1" + command + "\r").GetBytes();
            await _writeLock.WaitAsync(cancellationToken);
            try
            {
                await _socket.OutputStream.WriteAsync(bytes, 0, bytes.Length, cancellationToken);
            }
            finally
            {
                _writeLock.Release();
            }
        }

        public Task<string> SendMessageAndReadResponse(string command, CancellationToken cancellationToken)
        {
            return SendMessageAndReadResponse(command, null, IscpZone.ReadTimeout, cancellationToken);
        }

        /// <summary>
        /// Sends a command and waits for the receiver's next message whose command plus state
        /// starts with responseFilter (by default the command's own three letters), returning its
        /// state.
        /// </summary>
        public async Task<string> SendMessageAndReadResponse(string command, string responseFilter, int timeout, CancellationToken cancellationToken)
        {
            var completion = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            var monitor = new IscpResponseMonitor(responseFilter ?? command.Substring(0, 3), completion);
            lock (_monitors)
                _monitors.Add(monitor);
            try
            {
                await SendMessage(command, cancellationToken);
                using (var timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
                {
                    timeoutSource.CancelAfter(timeout);
                    using (timeoutSource.Token.Register(() => completion.TrySetCanceled()))
                        return await completion.Task;
                }
            }
            finally
            {
                lock (_monitors)
                    _monitors.Remove(monitor);
            }
        }

        async Task ReadLoop(CancellationToken cancellationToken)
        {
            try
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    var packet = await IscpPacket.Read(_socket.InputStream, cancellationToken);
                    if (packet.Message.Length < 5)
                        continue;

                    string code = packet.GetCode();
                    string state = packet.GetState();
                    _commandStates.GetOrAdd(code, _ => new IscpCommandState()).SetValue(state);

                    lock (_monitors)
                    {
                        foreach (var monitor in _monitors.Where(x => (code + state).StartsWith(x.Filter)).ToArray())
                        {
                            monitor.TaskCompletionSource.TrySetResult(state);
                            _monitors.Remove(monitor);
                        }
                    }

                    UpdateVariables();
                }
            }
            catch
            {
            }
            finally
            {
                _socket.Close();
            }
        }

        /// <summary>
        /// The NRI answer describes the receiver: zones (with maximum volume), inputs by zone bit
        /// mask, net services and tuner presets.
        /// </summary>
        void LoadDescription(string xml)
        {
            XElement device = XElement.Parse(xml).Element("device");
            if (device == null)
                return;

            foreach (var zoneElement in device.Element("zonelist")?.Elements("zone") ?? Enumerable.Empty<XElement>())
            {
                if (byte.TryParse((string)zoneElement.Attribute("id"), out byte id) && _zones.TryGetValue(id, out var zone))
                {
                    zone.Enable = (string)zoneElement.Attribute("value") == "1";
                    zone.RoomName = (string)zoneElement.Attribute("name");
                    zone.VolumeMax = (string)zoneElement.Attribute("volmax");
                }
            }

            foreach (var zone in _zones.Values)
            {
                zone.Inputs.Clear();
                zone.NetServices.Clear();
                zone.TunerPresets.Clear();
            }

            foreach (var selector in device.Element("selectorlist")?.Elements("selector") ?? Enumerable.Empty<XElement>())
            {
                if ((string)selector.Attribute("value") != "1")
                    continue;
                string id = ((string)selector.Attribute("id"))?.ToUpper();
                string name = ((string)selector.Attribute("name"))?.Trim();
                // The zone attribute is a bit mask: 1 = main, 2 = zone 2, 4 = zone 3, 8 = zone 4.
                int mask = Convert.ToInt32((string)selector.Attribute("zone") ?? "0", 16);
                foreach (var zone in _zones.Values)
                {
                    if ((mask & (1 << (zone.Id - 1))) != 0 && id != null && !zone.Inputs.ContainsKey(id))
                        zone.Inputs.Add(id, name);
                }
            }

            foreach (var service in device.Element("netservicelist")?.Elements("netservice") ?? Enumerable.Empty<XElement>())
            {
                if ((string)service.Attribute("value") != "1")
                    continue;
                string id = ((string)service.Attribute("id"))?.ToUpper();
                foreach (var zone in _zones.Values.Where(x => id != null && !x.NetServices.ContainsKey(id)))
                    zone.NetServices.Add(id, (string)service.Attribute("name"));
            }

            foreach (var preset in device.Element("presetlist")?.Elements("preset") ?? Enumerable.Empty<XElement>())
            {
                string name = (string)preset.Attribute("name");
                string id = ((string)preset.Attribute("id"))?.ToUpper();
                if (string.IsNullOrEmpty(name) || id == null)
                    continue;
                foreach (var zone in _zones.Values.Where(x => !x.TunerPresets.ContainsKey(id)))
                    zone.TunerPresets.Add(id, name);
            }

            _hasGame = device.Element("controllist")?.Elements("control").Any(x => (string)x.Attribute("id") == "LMD Game" && (string)x.Attribute("value") == "1") == true;
        }

        /// <summary>
        /// The zone of an attribute named "main_x" or "zoneN_x", and the part after it.
        /// </summary>
        bool TryGetZone(string attribute, out IscpZone zone, out string name)
        {
            zone = null;
            name = null;
            int separator = attribute?.IndexOf('_') ?? -1;
            if (separator < 0)
                return false;

            string prefix = attribute.Substring(0, separator);
            byte id = prefix == "main" ? IscpZone.Zone1Id : prefix.StartsWith("zone") && byte.TryParse(prefix.Substring(4), out byte n) ? n : (byte)0;
            name = attribute.Substring(separator + 1);
            return _zones.TryGetValue(id, out zone);
        }

        string GetValue(string attribute)
        {
            switch (attribute)
            {
                case IscpAttributes.sound_mode:
                    string lmd = GetCommandState("LMD");
                    return lmd != null ? IscpListeningMode.GetModeName(lmd, false, false, _hasGame) ?? lmd : null;
                case IscpAttributes.lmd:
                    return GetCommandState("LMD");
            }

            if (!TryGetZone(attribute, out var zone, out var name))
                return null;

            switch (name)
            {
                case "volume": return zone.Volume;
                case "mute": return zone.Mute;
                case "bass": return zone.Bass;
                case "treble": return zone.Treble;
                case "power": return zone.Power;
                case "track": return zone.Track;
                case "artist": return zone.Artist;
                case "album": return zone.Album;
                case "albumart_url": return zone.AlbumArtUrl;
                case "play_modes": return zone.PlayModes;
                case "playback_actions": return zone.PlaybackActions;
                case "source": return zone.Source;
                case "playback": return zone.Playback;
                case "repeat": return zone.Repeat;
                case "shuffle": return zone.Shuffle;
                case "feedback": return zone.Feedback;
                case "track_duration": return zone.TrackDuration;
                case "track_time": return zone.TrackTime;
                default: return null;
            }
        }

        void UpdateVariables()
        {
            foreach (var variable in Variables.OfType<IscpVariable>())
            {
                if (variable.Attribute == IscpAttributes.sound_mode_list || variable.Attribute?.EndsWith("_media_command") == true)
                    continue;
                try
                {
                    string value = GetValue(variable.Attribute);
                    if (value != null)
                        variable.SetVariable(value);
                }
                catch
                {
                    // A state the receiver has not sent completely yet.
                }
            }
        }

        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            var iscpVariable = (IscpVariable)variable;
            if (iscpVariable.Attribute == IscpAttributes.sound_mode || iscpVariable.Attribute == IscpAttributes.lmd)
            {
                await SendMessage("LMD" + value, cancellationToken);
                return;
            }

            if (!TryGetZone(iscpVariable.Attribute, out var zone, out var name))
                throw new NotSupportedException(iscpVariable.Attribute);

            switch (name)
            {
                case "volume": await zone.SetVolume(value, cancellationToken); break;
                case "mute": await zone.SetMute(value, cancellationToken); break;
                case "bass": await zone.SetBass(value, cancellationToken); break;
                case "treble": await zone.SetTreble(value, cancellationToken); break;
                case "power": await zone.SetPower(value, cancellationToken); break;
                case "source": await zone.SetSource(value, cancellationToken); break;
                case "playback": await zone.SetPlayback(value, cancellationToken); break;
                case "repeat": await zone.SetRepeat(value, cancellationToken); break;
                case "shuffle": await zone.SetShuffle(value, cancellationToken); break;
                case "feedback": await zone.SetFeedback(value, cancellationToken); break;
                case "track_time": await zone.SetTrackTime(value, cancellationToken); break;
                case "media_command": await zone.SendMediaCommand(value, cancellationToken); break;
                default: throw new NotSupportedException(iscpVariable.Attribute);
            }
        }

        public override void Dispose()
        {
            _readCancellation?.Cancel();
            _socket.Close();
            base.Dispose();
        }
    }
}
