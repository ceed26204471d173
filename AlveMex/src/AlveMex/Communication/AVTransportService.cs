/*
 * Tracks a UPnP AVTransport renderer and sends its transport actions. LastChange events parsed in
 * ProcessEventProperty fill the public properties and the raw state, duration and position fields.
 * A background loop started on connect turns those raw fields into display strings once a second.
 * It asks GetPositionInfo when the state or duration changes and otherwise counts seconds itself
 * while playing. The action methods send InstanceID 0, and Play, Pause, Stop and Record write the
 * expected state into the same field so the loop reacts before an event arrives; Disconnect stops
 * the loop and clears the fields.
 */
using AlveMex.Net.Upnp;
using AlveMex.Net.Upnp.Data;
using AlveMex.Upnp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using System.Xml;
using System.Threading;
using Xamarin.Forms;

namespace AlveMex.Communication
{
    class AVTransportService : UpnpServiceBase
    {
        public const string ID = "urn:upnp-org:serviceId:AVTransport";
        private const string ShortTimeSpanFormat = @"m\:ss";
        private const string LongTimeSpanFormat = @"h\:mm\:ss";
        private const string NotImplementedAttribute = "NOT_IMPLEMENTED";

        /// <summary>
        /// Completed by RunTrackPositionUpdater when its loop exits, so StopTrackPositionUpdater
        /// can wait for a running loop to end.
        /// </summary>
        private TaskCompletionSource<bool> _trackPositionUpdater;
        /// <summary>
        /// Loop condition of RunTrackPositionUpdater; clearing it ends the loop after its current
        /// one-second delay.
        /// </summary>
        private bool _trackPositionUpdaterEnable;

        /// <summary>
        /// Raw time strings as the device reports them, written by events, GetPositionInfo, a stop
        /// or a seek, and read by the position loop.
        /// </summary>
        private string _trackDuration;
        private string _relTime;
        /// <summary>
        /// Set when TRANSITIONING arrives, forcing the loop to re-read the position even if the
        /// state afterwards matches the one it last handled.
        /// </summary>
        private bool _transportStateDirty;
        /// <summary>
        /// Replaced on every loop tick by UpdateDurationVariables, based on the track length.
        /// </summary>
        private string _timeSpanFormat = @"m\:ss";

        /// <summary>
        /// Lower-case transport state; null means not yet known, which keeps the position loop idle
        /// and, after an AVTransport LastChange event, triggers a GetTransportInfo query.
        /// </summary>
        private string _transportState;

        public string CurrentTransportActions { get; private set; }
        public string CurrentValidPlayModes { get; private set; }
        public int NumberOfTracks { get; private set; }
        public int CurrentTrack { get; private set; }
        public string AVTransportURI { get; private set; }
        public string AVTransportURIMetaData { get; private set; }

        public string Repeat { get; protected set; }
        public string Shuffle { get; protected set; }

        public string CurrentTrackAlbum { get; protected set; }
        public string CurrentTrackAlbumArtUri { get; protected set; }
        public string CurrentTrackCreator { get; protected set; }
        public string CurrentTrackTitle { get; protected set; }
        public string CurrentPlayMode { get; protected set; }

        public string CurrentTransportState { get; private set; }
        public string Playback { get; private set; }
        public string CurrentTrackDuration { get; private set; }
        public string CurrentTrackDurationTotalSeconds { get; private set; }
        public string RelativeTimePosition { get; private set; }
        public string RelativeTimePositionTotalSeconds { get; private set; }

        public event EventHandler DurationUpdated;
        public event EventHandler LastChangeProcessed;

        /// <summary>
        /// Formats position and duration with one pattern and stores both as text and as whole
        /// seconds; DurationUpdated is raised on every call, so once per loop tick.
        /// </summary>
        private void UpdateDurationVariables(TimeSpan relTime, TimeSpan duration)
        {
            // Example: a 45 min 10 s track gives "45:10" with m:ss, while 1 h 2 min 3 s gives
            // "1:02:03" with h:mm:ss.
            _timeSpanFormat = duration < TimeSpan.FromHours(1) ? ShortTimeSpanFormat : LongTimeSpanFormat;

            string relTimeString;
            string durationString;
            int durationTotalSeconds = (int)duration.TotalSeconds;
            int relTimeTotalSeconds;

            // A duration under one second counts as unknown: both strings become "-:--" and the
            // position seconds 0, whatever relTime holds.
            if (durationTotalSeconds > 0)
            {
                relTimeTotalSeconds = (int)relTime.TotalSeconds;
                relTimeString = relTime.ToString(_timeSpanFormat);
                durationString = duration.ToString(_timeSpanFormat);
            }
            else
            {
                relTimeTotalSeconds = 0;
                relTimeString = "-:--";
                durationString = "-:--";
            }

            CurrentTrackDuration = durationString;
            CurrentTrackDurationTotalSeconds = durationTotalSeconds.ToString();
            RelativeTimePosition = relTimeString;
            RelativeTimePositionTotalSeconds = relTimeTotalSeconds.ToString();

            DurationUpdated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Copies album, art, creator and title from the first DIDL item, making the art address
        /// absolute. A null item clears all four to empty strings.
        /// </summary>
        protected virtual void UpdateCurrentTrackMetaData(UpnpMediaObject item)
        {
            if (item != null)
            {
                CurrentTrackAlbum = item.Album;
                CurrentTrackAlbumArtUri = GetAbsoluteAlbumArtUri(item.AlbumArtUri);
                CurrentTrackCreator = item.Creator;
                CurrentTrackTitle = item.Title;
            }
            else
            {
                CurrentTrackAlbum = string.Empty;
                CurrentTrackAlbumArtUri = string.Empty;
                CurrentTrackCreator = string.Empty;
                CurrentTrackTitle = string.Empty;
            }
        }

        /// <summary>
        /// Play modes assumed until a LastChange event reports r:CurrentValidPlayModes; read once
        /// by the constructor.
        /// </summary>
        protected virtual string DefaultPlayModes => "shuffle,repeat,repeatone";

        public AVTransportService(AlveMex.Net.Upnp.Data.Device device)
            : base(device, ID)
        {
            CurrentValidPlayModes = DefaultPlayModes;
        }

        /// <summary>
        /// Restarts the position loop: a loop from an earlier connection is stopped and awaited
        /// first, then a new completion source is created before the new loop starts, so the loop
        /// completes the current one. The base's default token is captured for the loop.
        /// </summary>
        protected override async void OnConnected()
        {
            base.OnConnected();
            await StopTrackPositionUpdater();

            _trackPositionUpdaterEnable = true;
            _trackPositionUpdater = new TaskCompletionSource<bool>();
            var token = DefaultCancellationToken;
            Task.Run(() => RunTrackPositionUpdater(token), token).Forget();
        }

        /// <summary>
        /// Clears the flag, then waits until the running loop completes its source, which happens
        /// after its current delay or sooner on cancellation. The field is nulled even if the wait
        /// throws.
        /// </summary>
        private async Task StopTrackPositionUpdater()
        {
            _trackPositionUpdaterEnable = false;
            if (_trackPositionUpdater != null)
            {
                try
                {
                    await _trackPositionUpdater.Task;
                }
                finally
                {
                    _trackPositionUpdater = null;
                }
            }
        }

        /// <summary>
        /// Stops the loop after the base disconnect, then clears the raw fields so the next
        /// connection starts from unknown values and queries the transport state again.
        /// </summary>
        internal override async Task Disconnect(CancellationToken cancellationToken)
        {
            await base.Disconnect(cancellationToken);
            await StopTrackPositionUpdater();
            _transportState = null;
            _trackDuration = null;
            _relTime = null;
        }

        /// <summary>
        /// Handles only the LastChange property, whose text is itself an XML document, parsed with
        /// the same reader settings. Each variable element carries its value in a val attribute.
        /// </summary>
        protected override void ProcessEventProperty(string serviceId, XmlReader xmlReader)
        {
            if (xmlReader.Name != "LastChange")
                return;

            string eventString = xmlReader.ReadElementContentAsString();

            // A LastChange with only whitespace carries no variables and raises no event.
            if (eventString.Trim() == string.Empty)
                return;

            using (var eventStringReader = new StringReader(eventString))
            using (var eventReader = XmlReader.Create(eventStringReader, xmlReader.Settings))
            {
                if (eventReader.ReadToDescendant("Event"))
                {
                    // Namespace of the Event element, kept to decide below whether this was an
                    // AVTransport event.
                    string ns = eventReader.NamespaceURI;

                    while (eventReader.ReadToDescendant("InstanceID"))
                    {
                        string instanceId = eventReader.GetAttribute("val");
                        // Reads the variable elements that follow, stopping at the first node that
                        // is not an element, such as the closing InstanceID tag.
                        while (eventReader.Read() && eventReader.NodeType == XmlNodeType.Element)
                        {
                            string variableName = eventReader.Name;
                            string value = eventReader.GetAttribute("val");
                            switch (variableName)
                            {
                                case "CurrentTransportActions":
                                    CurrentTransportActions = value;
                                    break;
                                // Matched with its prefix, because Name returns the qualified name
                                // as written in the event.
                                case "r:CurrentValidPlayModes":
                                    CurrentValidPlayModes = value.ToLower();
                                    break;
                                case "NumberOfTracks":
                                    int numberOfTracks;
                                    // A missing or non-numeric value sets the count to 0.
                                    int.TryParse(value, out numberOfTracks);
                                    NumberOfTracks = numberOfTracks;
                                    break;
                                case "TransportState":
                                    // The raw field drives the position loop. TRANSITIONING also
                                    // marks it dirty so the loop refreshes the position once the
                                    // state settles.
                                    _transportState = value.ToLower();
                                    if (_transportState == "transitioning")
                                    {
                                        _transportStateDirty = true;
                                    }
                                    CurrentTransportState = _transportState;
                                    UpdatePlaybackVariables();
                                    break;
                                case "CurrentTrack":
                                    int currentTrack;
                                    int.TryParse(value, out currentTrack);
                                    CurrentTrack = currentTrack;
                                    break;
                                case "CurrentTrackDuration":
                                    // Only the raw string is stored; the loop parses it when it
                                    // sees the change on its next tick.
                                    _trackDuration = value;
                                    break;
                                case "CurrentTrackMetaData":
                                    UpdateCurrentTrackMetaData(GetItemFromDIDL(value));
                                    break;
                                case "CurrentPlayMode":
                                    UpdatePlayModeVariables(value.ToLower());
                                    break;
                                case "AVTransportURI":
                                    AVTransportURI = value;
                                    OnAVTransportURIUpdated();
                                    break;
                                case "AVTransportURIMetaData":
                                    AVTransportURIMetaData = value;
                                    UpdateAVTransportURIMetaData(GetItemFromDIDL(value));
                                    break;
                                default:
                                    break;
                            }
                        }
                    }

                    // Raised once per LastChange document, after all its variables are applied.
                    LastChangeProcessed?.Invoke(this, EventArgs.Empty);

                    // When an AVTransport event arrived but no TransportState is known, the state
                    // is queried; the call runs without being awaited.
                    if (ns == "urn:schemas-upnp-org:metadata-1-0/AVT/" && _transportState == null)
                    {
                        UpdateTransportState(DefaultCancellationToken);
                    }
                }
            }
        }

        /// <summary>
        /// Expects a lower-case mode. Only "shuffle" turns Shuffle on; "repeat_all" and
        /// "repeat_one" set Repeat, and any other mode, such as "normal" or "shuffle", leaves
        /// Repeat off.
        /// </summary>
        protected virtual void UpdatePlayModeVariables(string playMode)
        {
            CurrentPlayMode = playMode;
            if (playMode == "shuffle")
            {
                Shuffle = "on";
            }
            else
            {
                Shuffle = "off";
            }
            switch (playMode)
            {
                case "repeat_all":
                    Repeat = "all";
                    break;
                case "repeat_one":
                    Repeat = "one";
                    break;
                default:
                    Repeat = "off";
                    break;
            }
        }

        /// <summary>
        /// NOT_IMPLEMENTED is the value a UPnP device reports for a variable it does not support,
        /// so it is treated like a missing value.
        /// </summary>
        private bool IsValidData(string data)
        {
            return !string.IsNullOrEmpty(data) && data != NotImplementedAttribute;
        }

        /// <summary>
        /// Both read back the whole-second strings written by UpdateDurationVariables; before the
        /// first tick these are null and give zero.
        /// </summary>
        public TimeSpan CurrentTrackDurationTimeSpan => GetTimeSpanFromSecondsString(CurrentTrackDurationTotalSeconds);

        public TimeSpan RelativeTimePositionTimeSpan => GetTimeSpanFromSecondsString(RelativeTimePositionTotalSeconds);

        private TimeSpan GetTimeSpanFromSecondsString(string value)
        {
            if (!string.IsNullOrEmpty(value) && int.TryParse(value, out int seconds))
                return TimeSpan.FromSeconds(seconds);

            return TimeSpan.FromSeconds(0);
        }

        /// <summary>
        /// Missing or NOT_IMPLEMENTED text gives zero; other text that cannot be parsed throws from
        /// ParseTimeSpan.
        /// </summary>
        private TimeSpan GetTimeSpan(string value)
        {
            if (IsValidData(value))
                return ParseTimeSpan(value);

            return TimeSpan.FromSeconds(0);
        }
        /// <summary>
        /// Returns the first DIDL-Lite item only when it is a UpnpMediaObject, otherwise null;
        /// missing or NOT_IMPLEMENTED metadata also gives null.
        /// </summary>
        private UpnpMediaObject GetItemFromDIDL(string xml)
        {
            if (IsValidData(xml))
                return UpnpDIDLLite.Load(xml, UrlBase).Items.FirstOrDefault() as UpnpMediaObject;

            return null;
        }

        /// <summary>
        /// Overridable hook called from ProcessEventProperty after AVTransportURI is stored; empty
        /// here.
        /// </summary>
        protected virtual void OnAVTransportURIUpdated()
        {
        }
        /// <summary>
        /// Overridable hook called with the parsed URI metadata item, which may be null; empty
        /// here.
        /// </summary>
        protected virtual void UpdateAVTransportURIMetaData(IMediaObject item)
        {
        }

        /// <summary>
        /// Values starting with http are returned unchanged; anything else is resolved against
        /// UrlBase, so a path such as "/art.jpg" becomes an absolute address on the device. Null or
        /// empty gives an empty string.
        /// </summary>
        protected string GetAbsoluteAlbumArtUri(string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                if (url.StartsWith("http") || url.StartsWith("https"))
                {
                    return url;
                }

                var uri = new Uri(UrlBase, url);
                return uri.AbsoluteUri;
            }
            return string.Empty;
        }


        /// <summary>
        /// Asks GetTransportInfo for the state and stores it lower-cased in the raw field only. Any
        /// failure stores an empty string, which is not null, so the loop proceeds with no matching
        /// state and later events do not ask again.
        /// </summary>
        private async void UpdateTransportState(CancellationToken cancellationToken)
        {
            try
            {
                var args = new Dictionary<string, object>
                {
                    { "InstanceID", 0 }
                };
                var values = await InvokeActionProtected("GetTransportInfo", args, cancellationToken);

                string transportState = values["CurrentTransportState"];
                _transportState = transportState.ToLower();
            }
            catch
            {
                _transportState = string.Empty;
            }
        }

        /// <summary>
        /// Refreshes the raw position and duration; the loop notices the new strings by comparing
        /// them with its local copies. Errors reach the loop's catch.
        /// </summary>
        private async Task UpdatePositionInfo(CancellationToken cancellationToken)
        {
            var args = new Dictionary<string, object>
            {
                { "InstanceID", 0 }
            };

            var dic = await InvokeActionProtected("GetPositionInfo", args, cancellationToken);

            _relTime = dic["RelTime"];
            _trackDuration = dic["TrackDuration"];
        }

        /// <summary>
        /// Maps the raw state to stop, pause or play; TRANSITIONING and any unlisted state leave
        /// Playback at its previous value.
        /// </summary>
        private void UpdatePlaybackVariables()
        {
            string playbackState = null;
            switch (_transportState)
            {
                case "no_media_present":
                case "stopped":
                    playbackState = "stop";
                    break;
                case "paused_recording":
                case "paused_playback":
                    playbackState = "pause";
                    break;
                case "playing":
                case "recording":
                    playbackState = "play";
                    break;
                case "transitioning":
                    playbackState = null;
                    break;
            }

            if (playbackState != null)
            {
                Playback = playbackState;
            }
        }

        /// <summary>
        /// Ticks once per second until the flag is cleared or the token cancels, doing nothing
        /// until state and duration are known and the service is connected. Local copies remember
        /// what was last handled: a change of state or duration, or the dirty flag, resets or
        /// re-queries the position; a changed raw position is re-parsed; otherwise the position
        /// advances one second per tick while playing or recording, so the device is not polled
        /// every second.
        /// </summary>
        private async void RunTrackPositionUpdater(CancellationToken cancellationToken)
        {
            try
            {
                string localTransportState = null;
                string localTrackDuration = null;
                string localRelTime = null;

                TimeSpan relTime = TimeSpan.FromSeconds(0);
                TimeSpan duration = TimeSpan.FromSeconds(0);

                while (_trackPositionUpdaterEnable)
                {
                    try
                    {
                        if (_transportState != null && _trackDuration != null && IsConnected)
                        {
                            if (localTransportState != _transportState ||
                                localTrackDuration != _trackDuration ||
                                _transportStateDirty)
                            {
                                switch (_transportState)
                                {
                                    // A stopped or empty transport sits at zero without asking the
                                    // device.
                                    case "no_media_present":
                                    case "stopped":
                                        _relTime = "0:00:00";
                                        break;
                                    case "paused_playback":
                                    case "paused_recording":
                                    case "playing":
                                    case "recording":
                                        // Paused, playing and recording states ask the device for
                                        // the actual position and duration.
                                        await UpdatePositionInfo(cancellationToken);
                                        break;
                                }

                                // Parsed after the query, so a duration the query just returned is
                                // used.
                                duration = GetTimeSpan(_trackDuration);

                                localTransportState = _transportState;
                                localTrackDuration = _trackDuration;
                                _transportStateDirty = false;
                            }

                            if (localRelTime != _relTime)
                            {
                                relTime = GetTimeSpan(_relTime);
                                localRelTime = _relTime;
                            }

                            // A position past the end, for example 3:01 of a 3:00 track after
                            // local counting, is re-queried; the new raw position is picked up on
                            // the next tick, so this tick still shows the old value.
                            if (relTime.TotalSeconds > duration.TotalSeconds)
                            {
                                await UpdatePositionInfo(cancellationToken);
                            }

                            UpdateDurationVariables(relTime, duration);

                            // Local count between queries; it becomes the next tick's position but
                            // is not written back to _relTime.
                            if (localTransportState == "playing" || localTransportState == "recording")
                                relTime = relTime.Add(TimeSpan.FromSeconds(1));
                        }
                    }
                    catch
                    {
                        // A failed request or a time that fails to parse ends only this tick; a state
                        // not yet recorded is asked for again on the next. Cancellation ends the loop at
                        // the delay.
                    }
                    await Task.Delay(1000, cancellationToken);
                }
            }
            catch
            {
            }

            // Lets StopTrackPositionUpdater know the loop has ended.
            _trackPositionUpdater?.SetResult(true);
        }

        private TimeSpan ParseTimeSpan(string timeSpanString)
        {
            // Must be formatted as
            // h:m:s
            // h:m:s.f
            // hh:mm:ss
            // hh:mm:ss.fffffff
            // Where:
            // h   hours as decimal ex. 0
            // m   minutes as decimal ex. 0
            // s   seconds as decimal ex 59
            // f   fractions of a second as decimal ex. 0

            TimeSpan timeSpan;
            string temp = timeSpanString;
            // Example: "1:02:03" splits into three tokens giving 1 h 2 min 3 s.
            string[] tokens = temp.Split(':');

            if (tokens.Length == 3)
            {
                // The fraction digits are read as a decimal fraction cut to milliseconds. For
                // example, "0:01:05.5" gives 500 ms and "0:01:05.1234567" gives 123 ms.
                string[] secTokens = tokens[2].Split('.');
                int hour = int.Parse(tokens[0]);
                int minute = int.Parse(tokens[1]);
                int second = int.Parse(secTokens[0]);
                int fraction = (secTokens.Length == 2 ? int.Parse(secTokens[1].PadRight(3, '0').Substring(0, 3)) : 0);
                // Any other token count, or a part that is not a number, throws; the loop's catch
                // then ends only that tick.
                timeSpan = new TimeSpan(0, hour, minute, second, fraction);
            }
            else
            {
                throw new Exception("Could not parse TimeSpan");
            }

            return timeSpan;
        }

        /// <summary>
        /// Dispatches a command name to the matching action; any other name throws
        /// NotImplementedException before anything is sent.
        /// </summary>
        public async Task SetPlayback(string command, CancellationToken cancellationToken)
        {
            switch (command)
            {
                case "next":
                    await Next(cancellationToken);
                    break;
                case "previous":
                    await Previous(cancellationToken);
                    break;
                case "play":
                    await Play(cancellationToken);
                    break;
                case "pause":
                    await Pause(cancellationToken);
                    break;
                case "stop":
                    await Stop(cancellationToken);
                    break;
                default:
                    throw new NotImplementedException();
            } 
        }

        public async Task Next(CancellationToken cancellationToken)
        {
            var args = new Dictionary<string, object>
            {
                { "InstanceID", 0 },
            };
            await InvokeActionProtected("Next", args, cancellationToken);
        }

        public async Task Previous(CancellationToken cancellationToken)
        {
            var args = new Dictionary<string, object>
            {
                { "InstanceID", 0 },
            };
            await InvokeActionProtected("Previous", args, cancellationToken);
        }

        public async Task Pause(CancellationToken cancellationToken)
        {
            var args = new Dictionary<string, object>
            {
                { "InstanceID", 0 },
            };
            
            await InvokeActionProtected("Pause", args, cancellationToken);
            // Set only after the action succeeds, so the loop re-reads the position at its next
            // tick instead of waiting for an event.
            _transportState = "paused_playback";
        }


        public async Task Record(CancellationToken cancellationToken)
        {
            var args = new Dictionary<string, object>
            {
                { "InstanceID", 0 },
            };

            await InvokeActionProtected("Record", args, cancellationToken);
            // Set only after success, so the loop queries the position at its next tick.
            _transportState = "recording";
        }

        public async Task Stop(CancellationToken cancellationToken)
        {
            var args = new Dictionary<string, object>
            {
                { "InstanceID", 0 },
            };

            await InvokeActionProtected("Stop", args, cancellationToken);
            // Set only after success; the loop then resets the position to zero at its next tick.
            _transportState = "stopped";
        }

        /// <summary>
        /// Repeat and shuffle share one UPnP play mode, so "off" sends NORMAL, which also ends
        /// shuffle. Unknown values throw before anything is sent.
        /// </summary>
        public virtual async Task SetRepeat(string value, CancellationToken cancellationToken)
        {
            switch (value)
            {
                case "all":
                    await SetPlayMode("REPEAT_ALL", cancellationToken);
                    break;
                case "one":
                    await SetPlayMode("REPEAT_ONE", cancellationToken);
                    break;
                case "off":
                    await SetPlayMode("NORMAL", cancellationToken);
                    break;
                default:
                    throw new Exception("Invalid 'repeat' value");
            }
        }

        /// <summary>
        /// "off" sends NORMAL, which also clears any repeat mode; unknown values throw.
        /// </summary>
        public virtual async Task SetShuffle(string value, CancellationToken cancellationToken)
        {
            switch (value)
            {
                case "on":
                    await SetPlayMode("SHUFFLE", cancellationToken);
                    break;
                case "off":
                    await SetPlayMode("NORMAL", cancellationToken);
                    break;
                default:
                    throw new Exception("Invalid 'shuffle' value");
            }
        }

        /// <summary>
        /// Pads a clock string to h:mm:ss by length: "5:07" becomes "0:05:07", "12:34" becomes
        /// "0:12:34", a six-character value gets a leading "0", and seven characters such as
        /// "1:02:03" pass unchanged. Other lengths throw.
        /// </summary>
        public async Task SetRelativeTimePositionFromTime(string time, CancellationToken cancellationToken)
        {
            switch (time.Length)
            {
                case 4:
                    await SetRelativeTimePosition("0:0" + time, cancellationToken);
                    break;
                case 5:
                    await SetRelativeTimePosition("0:" + time, cancellationToken);
                    break;
                case 6:
                    await SetRelativeTimePosition("0" + time, cancellationToken);
                    break;
                case 7:
                    await SetRelativeTimePosition(time, cancellationToken);
                    break;
                default:
                    throw new Exception($"Invalid time '{time}'");
            }
        }

        /// <summary>
        /// Example: "125" becomes "0:02:05". A non-numeric value throws before anything is sent.
        /// </summary>
        public async Task SetRelativeTimePositionFromSeconds(string seconds, CancellationToken cancellationToken)
        {
            int totalSeconds = int.Parse(seconds);
            string relTime = TimeSpan.FromSeconds(totalSeconds).ToString(LongTimeSpanFormat);
            await SetRelativeTimePosition(relTime, cancellationToken);
        }

        /// <summary>
        /// Seeks only when the last reported transport actions include X_DLNA_SeekTime, with none
        /// reported counting as empty. After a successful seek the raw position is set so the loop
        /// shows it at its next tick.
        /// </summary>
        private async Task SetRelativeTimePosition(string relTime, CancellationToken cancellationToken)
        {
            string capabilitiesCurrent = CurrentTransportActions ?? "";

            if (capabilitiesCurrent.Contains("X_DLNA_SeekTime"))
            {
                await Seek(relTime, cancellationToken);
                _relTime = relTime;
                return;
            }

            throw new Exception("Media doesn't support seek");
        }

        /// <summary>
        /// Seeks by relative time within the current track, sending the target as given.
        /// </summary>
        public async Task Seek(string value, CancellationToken cancellationToken)
        {
            var args = new Dictionary<string, object>
            {
                { "InstanceID", 0 },
                { "Unit", "REL_TIME" },
                { "Target", value }
            };

            await InvokeActionProtected("Seek", args, cancellationToken);
        }

        public async Task SetPlayMode(string value, CancellationToken cancellationToken)
        {
            var args = new Dictionary<string, object>
            {
                { "InstanceID", 0 },
                { "NewPlayMode", value }
            };
            
            await InvokeActionProtected("SetPlayMode", args, cancellationToken);
        }

        public async Task Play(CancellationToken cancellationToken)
        {
            var args = new Dictionary<string, object>
            {
                { "InstanceID", 0 },
                { "Speed", "1" }
            };

            await InvokeActionProtected("Play", args, cancellationToken);
            // Set only after success, so the loop starts querying and counting the position at its
            // next tick.
            _transportState = "playing";
        }

        /// <summary>
        /// Clears the known transport actions while the new URI loads, so a seek is refused until
        /// an event reports actions again, and shows the given album art at once. If the action
        /// fails, both are restored and the exception rethrown.
        /// </summary>
        public async Task SetAvTransportUriAsync(string currentUri, string currentUriMetadata, string albumArtUri, CancellationToken cancellationToken)
        {
            var currentTransportActions = CurrentTransportActions;
            var currentAlbumArtUri = CurrentTrackAlbumArtUri;
            try
            {
                CurrentTransportActions = string.Empty;

                // Update album art uri
                CurrentTrackAlbumArtUri = GetAbsoluteAlbumArtUri(albumArtUri);

                var args = new Dictionary<string, object>
                {
                    { "InstanceID", 0 },
                    { "CurrentURI", currentUri },
                    { "CurrentURIMetaData", currentUriMetadata }
                };

                await InvokeActionProtected("SetAVTransportURI", args, cancellationToken);
            }
            catch
            {
                CurrentTransportActions = currentTransportActions;
                CurrentTrackAlbumArtUri = currentAlbumArtUri;
                throw;
            }
        }

        /// <summary>
        /// Reads NrTracks from GetMediaInfo; a missing or unparsable value sets the count to 0.
        /// </summary>
        public async Task UpdateNumberOfTracksAsync(CancellationToken cancellationToken)
        {
            var args = new Dictionary<string, object>
            {
                { "InstanceID", 0 }
            };
            var values = await InvokeActionProtected("GetMediaInfo", args, cancellationToken);

            int newValue;
            int.TryParse(values["NrTracks"], out newValue);
            NumberOfTracks = newValue;
        }
    }
}
