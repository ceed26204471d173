/*
 * Talks to a multi-zone controller over a TCP text protocol, with each command ending in a
 * carriage return. Connect clears cached zone, source and watch state and opens the socket.
 * PrepareWorker then sends WATCH ... ON for each distinct variable identifier and starts a
 * background read loop. That loop parses notifications into the Zones, Sources and RussoundSystem
 * key tables and pushes the values to matching variables, while DoWork sends VERSION every five
 * seconds and throws once the loop has stopped or the socket has dropped. Writes from the view
 * become EVENT or SET commands addressed to a zone or a source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
    class RussoundController : BaseDeviceSource
    {
        /// <summary>
        /// TCP port that Connect opens on the host.
        /// </summary>
        const int Port = 9621;

        public string HostName
        {
            get { return Data.HostName; }
        }
        StreamSocket _socket;

        /// <summary>
        /// Set true when watches are sent and false when the read loop ends; DoWork checks it.
        /// </summary>
        public bool MonitoringWatches { get; private set; }
        /// <summary>
        /// Holds the sequence passed to MonitorWatches as given; the LINQ query from PrepareWorker
        /// is deferred, so it is re-evaluated against the current Variables each time it is
        /// enumerated.
        /// </summary>
        public IEnumerable<string> Watches { get; private set; }
        /// <summary>
        /// Watch identifiers that have had a notification or an error reported; only identifiers in
        /// Watches are added, and each only once.
        /// </summary>
        List<string> CompletedWatches { get; set; }

        /// <summary>
        /// Keyed by zone identifier such as "C[1].Z[2]"; entries are created as notifications
        /// arrive.
        /// </summary>
        public Dictionary<string, RussoundZone> Zones { get; set; }
        /// <summary>
        /// Keyed by source identifier such as "S[3]"; entries are created as notifications arrive.
        /// </summary>
        public Dictionary<string, RussoundSource> Sources { get; set; }
        public RussoundSystem RussoundSystem { get; set; }

        public Data.RussoundController Data
        {
            get { return base.Data as Data.RussoundController; }
        }

        protected override bool CanConnect
        {
            get 
            {
                return Net.Connectivity.NetworkInformation.IsAccessible(HostName, false);
            }
        }

        public RussoundController(Data.RussoundController data) : base(data, new DefaultVariableGenerator())
        {
            Zones = new Dictionary<string, RussoundZone>();
            Sources = new Dictionary<string, RussoundSource>();
            RussoundSystem = new RussoundSystem("System");
            CompletedWatches = new List<string>();
            _socket = new StreamSocket();
        }

        public override bool CanSyncDeviceObjects => false;

        public override bool CanMerge(BaseDeviceSource source)
        {
            // Sources merge when they share a host name; the cast throws if the other source is of
            // another type.
            return HostName == ((RussoundController)source).HostName;
        }

        internal override BaseDeviceVariable CreateVariable(Data.BaseDeviceVariable data)
        {
            return new RussoundVariable(data as Data.RussoundVariable);
        }

        protected override async Task Connect(System.Threading.CancellationToken cancellationToken)
        {
            MonitoringWatches = false;

            // Cached values are cleared before reconnecting, so zone and source state is rebuilt
            // only from the new session's notifications.
            Sources.Clear();
            Zones.Clear();
            CompletedWatches.Clear();

            await _socket.Connect(HostName, Port, cancellationToken);
        }

        /// <summary>
        /// Sends one WATCH command per identifier, for example "WATCH C[1].Z[2] ON", and then
        /// starts the read loop.
        /// </summary>
        public async Task MonitorWatches(IEnumerable<string> watches, System.Threading.CancellationToken cancellationToken)
        {
            MonitoringWatches = true;
            Watches = watches;

            // With no watches, no read loop starts, yet MonitoringWatches stays true, so DoWork's
            // monitoring check still passes.
            if (Watches != null && Watches.Count() > 0)
            {
                foreach (string watch in Watches)
                {
                    string command = string.Format("WATCH {0} ON\r", watch);
                    await Send(command);
                }

                // Calls the async void overload, which cannot be awaited, so the loop keeps
                // running after this method returns.
                MonitorWatches(cancellationToken);
            }
        }

        protected override async Task PrepareWorker(System.Threading.CancellationToken cancellationToken)
        {
            // One watch per distinct identifier, so several variables on the same zone share one
            // WATCH.
            var watches = from v in Variables.Cast<RussoundVariable>() select v.Identifier;
            watches = watches.Distinct();

            await MonitorWatches(watches, cancellationToken);
        }

        /// <summary>
        /// Compares only the first match.Length characters, and '?' matches any single character.
        /// "C[1].Z[2].volume" therefore matches "C[?].Z[?]", while "S[10]" does not match "S[?]"
        /// because ']' meets '0'.
        /// </summary>
        bool IsMatch(string value, string match)
        {
            if (value.Length < match.Length)
                return false;

            bool matched = true;
            for (int i = 0; i < match.Length; i++)
            {
                if (match[i] != '?' && match[i] != value[i])
                    matched = false;
            }

            return matched;
        }

        protected override async Task Disconnect(System.Threading.CancellationToken cancellationToken)
        {
            try
            {
                // Watches are switched off only when the host is reachable, and any failure is
                // swallowed so the socket is still closed.
                if (Watches != null && CanConnect)
                {
                    foreach (string watch in Watches)
                    {
                        string command = string.Format("WATCH {0} OFF\r", watch);
                        await Send(command);
                    }
                }
            }
            catch
            {
            }

            _socket.Close();
        }

        /// <summary>
        /// Turns a zone write into one command; an attribute without a case becomes SET
        /// identifier.attribute="value". For example, power with value ON on zone C[1].Z[1] sends
        /// "EVENT C[1].Z[1]!ZoneON".
        /// </summary>
        async Task SendZoneCommand(string identifier, string attribute, string value)
        {
            string command = null;

            switch (attribute)
            {
                case "event":
                    command = string.Format("EVENT {0}!{1}\r", identifier, value);
                    break;
                case "currentSource":
                    command = string.Format("EVENT {0}!SelectSource {1}\r", identifier, value);
                    break;
                case "doNotDisturb":
                    command = string.Format("EVENT {0}!DoNotDisturb {1}\r", identifier, value);
                    break;
                case "mute":
                    // Mute sends a single key release and ignores the value; like volume, it
                    // requires the zone to be known as on.
                    RequireZoneIsOn(identifier);
                    command = string.Format("EVENT {0}!KeyRelease Mute\r", identifier);
                    break;
                case "partyMode":
                    command = string.Format("EVENT {0}!PartyMode {1}\r", identifier, value);
                    break;
                case "power":
                    command = string.Format("EVENT {0}!Zone{1}\r", identifier, value);
                    break;
                case "volume":
                    RequireZoneIsOn(identifier);
                    command = string.Format("EVENT {0}!KeyPress Volume {1}\r", identifier, value);
                    break;
                default:
                    command = string.Format("SET {0}.{1}=\"{2}\"\r", identifier, attribute, value);
                    break;
            }

            await Send(command);
        }

        /// <summary>
        /// Keypad-style source commands go to the zone currently using the source, found by
        /// comparing each zone's currentSource with the source number; source "S[3]" has number
        /// "3". A source that no zone is using throws.
        /// </summary>
        async Task SendSourceCommand(string identifier, string attribute, string value)
        {
            if (!Sources.ContainsKey(identifier))
                throw new Exception("Invalid source identifier");
            RussoundSource source = Sources[identifier];
            string zoneIdentifier = Zones.Values.Where(z => z["currentSource"] == source.Number).Select(z => z.Identifier).FirstOrDefault();
            if (zoneIdentifier == null)
                throw new Exception("The source is not in use");

            string command = null;
            switch (attribute)
            {
                case "band":
                    // Band sends Play to the zone only for an AM/FM tuner; otherwise command stays
                    // null and a plain SET on the source is sent.
                    if (source.IsAmFmTuner())
                        command = string.Format("EVENT {0}!KeyRelease Play\r", zoneIdentifier);
                    break;
                case "frequency":
                    if (source.IsAmFmTuner())
                    {
                        // Frequency on a tuner is entered as digit key presses, and no SET is
                        // sent.
                        await SendAmFmFrequencyCommands(zoneIdentifier, value);
                        return; // Done
                    }
                    break;
                case "event":
                    command = string.Format("EVENT {0}!{1}\r", zoneIdentifier, value);
                    break;
            }

            if (command == null)
                command = string.Format("SET {0}.{1}=\"{2}\"\r", identifier, attribute, value);

            await Send(command);
        }

        /// <summary>
        /// Sends one key release per digit and skips other characters, so "101.5" becomes DigitOne,
        /// DigitZero, DigitOne, DigitFive.
        /// </summary>
        async Task SendAmFmFrequencyCommands(string zoneIdentifier, string value)
        {
            string maxString = value;
            for (int i = 0; i < maxString.Length; i++)
            {
                char c = maxString[i];
                string keypadCommand = null;
                switch (c)
                {
                    case '0':
                        keypadCommand = "DigitZero";
                        break;
                    case '1':
                        keypadCommand = "DigitOne";
                        break;
                    case '2':
                        keypadCommand = "DigitTwo";
                        break;
                    case '3':
                        keypadCommand = "DigitThree";
                        break;
                    case '4':
                        keypadCommand = "DigitFour";
                        break;
                    case '5':
                        keypadCommand = "DigitFive";
                        break;
                    case '6':
                        keypadCommand = "DigitSix";
                        break;
                    case '7':
                        keypadCommand = "DigitSeven";
                        break;
                    case '8':
                        keypadCommand = "DigitEight";
                        break;
                    case '9':
                        keypadCommand = "DigitNine";
                        break;
                    default:
                        keypadCommand = null;
                        break;
                }

                if (keypadCommand != null)
                {
                    string command = string.Format("EVENT {0}!KeyRelease {1}\r", zoneIdentifier, keypadCommand);
                    await Send(command);
                }
            }
        }

        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, System.Threading.CancellationToken cancellationToken)
        {
            RussoundVariable russoundVariable = (RussoundVariable)variable;
            // Variables of any other category are ignored without error.
            switch (russoundVariable.Category)
            {
                case AlveMex.Data.RussoundCategory.zone:
                    await SendZoneCommand(russoundVariable.Identifier, russoundVariable.Attribute, value);
                    break;
                case AlveMex.Data.RussoundCategory.source:
                    await SendSourceCommand(russoundVariable.Identifier, russoundVariable.Attribute, value);
                    break;
            }
        }

        void RequireZoneIsOn(string zoneIdentifier)
        {
            // Throws only when the zone is known and its status is not "ON"; a zone not yet
            // reported passes.
            if (Zones.ContainsKey(zoneIdentifier) && Zones[zoneIdentifier]["status"] != "ON")
                throw new Exception("The zone is currently off");
        }

        async Task Send(string input)
        {
            // When the socket is not connected, the command is dropped without an error.
            if (_socket.IsConnected)
            {
            byte[] data = Encoding.UTF8.GetBytes(input);
            await _socket.OutputStream.WriteAsync(data, 0, data.Length);
            _socket.OutputStream.Flush();
            }
        }

        protected override async Task DoWork(System.Threading.CancellationToken cancellationToken)
        {
            await Task.Delay(5000, cancellationToken);

            // These two checks make the worker fail once the read loop has ended or the socket has
            // closed.
            if (!MonitoringWatches)
                throw new Exception("Monitoring not running");

            if (!_socket.IsConnected)
                throw new Exception("Disconnected");

            await Send("VERSION\r");
        }

        /// <summary>
        /// Reads CR LF separated messages until the socket closes or cancellation is requested. Any
        /// exception ends the loop silently, and the finally block clears MonitoringWatches, which
        /// DoWork then reports.
        /// </summary>
        async void MonitorWatches(System.Threading.CancellationToken cancellationToken)
        {
            try
            {
                while (_socket.IsConnected && !cancellationToken.IsCancellationRequested)
                {
                    string[] messages = await _socket.InputStream.ReadMessages("\r\n", cancellationToken);
                    if (messages != null)
                    {
                    foreach (string input in messages)
                    {
                        // Messages of two characters or fewer are ignored; the first two
                        // characters select the message type.
                        if (input.Length > 2)
                        {
                            string messageType = input.Substring(0, 2);
                            switch (messageType)
                            {
                                case "S ":
                                    // STATUS....Ignore since watching...
                                    break;
                                case "N ":
                                    // NOTIFY
                                    int keyIndex = input.IndexOf('=');
                                    if (keyIndex >= 0)
                                    {
                                        // For N C[1].Z[2].volume="20" the key is
                                        // "C[1].Z[2].volume" and the value is 20, with the quotes
                                        // removed.
                                        string key = input.Substring(2, keyIndex - 2);
                                        string value = input.Substring(keyIndex + 1).Replace("\"", "").Trim();
                                        ProcessKeyUpdate(key, value);
                                    }
                                    break;
                                case "E ":
                                    // ERR
                                    string reason = input.Substring(2);
                                    // The error text is shown to the user as a toast.
                                    DeviceService.Current.DisplayToast(reason);

                                    // An error that names a watch marks that watch completed, so
                                    // AreWatchesCompleted is not held up by it. The identifier
                                    // runs from after the last "WATCH " to the last space, with
                                    // trailing '^' removed, so "x WATCH S[3]^ y" yields "S[3]".
                                    int watchIndex = reason.LastIndexOf("WATCH ");
                                    if (watchIndex >= 0)
                                    {
                                        int watchEnd = reason.LastIndexOf(' ');
                                        if (watchEnd > watchIndex)
                                        {
                                            int substringCount = watchEnd - (watchIndex + "WATCH ".Length);
                                            string watchIdentifier = reason.Substring(watchIndex + "WATCH ".Length, substringCount).TrimEnd('^');

                                            SetCompletedWatch(watchIdentifier);
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                MonitoringWatches = false;
            }
        }

        /// <summary>
        /// The identifier is not used; the single RussoundSystem table takes every system
        /// attribute.
        /// </summary>
        void ProcessSystemKeyUpdate(string identifier, string attribute, string value)
        {
            RussoundSystem[attribute] = value;
        }

        void ProcessZoneKeyUpdate(string identifier, string attribute, string value)
        {
            if (!Zones.ContainsKey(identifier))
                Zones.Add(identifier, new RussoundZone(identifier));
            Zones[identifier][attribute] = value;

            // A status update is also stored and published as power, so power variables follow the
            // zone's status.
            if (attribute == "status")
            {
                Zones[identifier]["power"] = value;
                UpdateVariables(identifier, "power", value);
            }
        }
        
        void ProcessSourceKeyUpdate(string identifier, string attribute, string value)
        {
            if (!Sources.ContainsKey(identifier))
                Sources.Add(identifier, new RussoundSource(identifier));
            Sources[identifier][attribute] = value;

            // For a tuner, a channel value of three space-separated parts is split: the first part
            // is published as frequency and the third as band. Values of any other shape are
            // stored only as channel.
            if (attribute == "channel")
            {
                if (Sources[identifier].IsAmFmTuner())
                {
                    string[] c = value.Split(' ');
                    if (c.Length == 3)
                    {
                        Sources[identifier]["frequency"] = c[0];
                        UpdateVariables(identifier, "frequency", c[0]);

                        Sources[identifier]["band"] = c[2];
                        UpdateVariables(identifier, "band", c[2]);
                    }
                }
            }
        }

        /// <summary>
        /// Splits a notification key into a watch identifier and an attribute by its prefix.
        /// "C[1].Z[2].volume" gives "C[1].Z[2]" and "volume", "S[12].name" gives "S[12]" and
        /// "name", and "System.status" gives "System" and "status". Unrecognised keys are dropped.
        /// </summary>
        void ProcessKeyUpdate(string key, string value)
        {
            string watchIdentifier = null;
            string attribute = null;
            if (IsMatch(key, "C[?].Z[?]"))
            {
                watchIdentifier = key.Substring(0, 9);
                attribute = key.Substring(10);
                ProcessZoneKeyUpdate(watchIdentifier, attribute, value);
            }
            else if (IsMatch(key, "S[?]"))
            {
                watchIdentifier = key.Substring(0, 4);
                attribute = key.Substring(5);
                ProcessSourceKeyUpdate(watchIdentifier, attribute, value);
            }
            else if (IsMatch(key, "S[??]"))
            {
                watchIdentifier = key.Substring(0, 5);
                attribute = key.Substring(6);
                ProcessSourceKeyUpdate(watchIdentifier, attribute, value);
            }
            else if (IsMatch(key, "System"))
            {
                watchIdentifier = key.Substring(0, 6);
                attribute = key.Substring(7);
                ProcessSystemKeyUpdate(watchIdentifier, attribute, value);
            }
            else
            {
                return;
            }

            // Every recognised key is published to matching variables and counts as a completed
            // watch for its identifier.
            UpdateVariables(watchIdentifier, attribute, value);

            SetCompletedWatch(watchIdentifier);
        }

        /// <summary>
        /// Matches on both identifier and attribute, so every variable bound to the same pair
        /// receives the value.
        /// </summary>
        void UpdateVariables(string identifier, string attribute, string value)
        {
            foreach (RussoundVariable rv in Variables.Cast<RussoundVariable>().Where(v => v.Identifier == identifier && v.Attribute == attribute))
                rv.SetVariable(value);
        }

        void SetCompletedWatch(string watchIdentifier)
        {
            if (Watches.Contains(watchIdentifier))
            {
                if (!CompletedWatches.Contains(watchIdentifier))
                    CompletedWatches.Add(watchIdentifier);
            }
        }

        /// <summary>
        /// True once every watch has received a notification or an error; an empty watch list
        /// counts as completed.
        /// </summary>
        public bool AreWatchesCompleted()
        {
            foreach (string watch in Watches)
            {
                if (!CompletedWatches.Contains(watch))
                    return false;
            }
            return true;
        }
    }
}
