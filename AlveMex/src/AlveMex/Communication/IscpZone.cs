/*
 * Controls one zone of a receiver through an IscpClient owner, and acts both as a renderer and as
 * a media server that can be browsed. Read-only properties turn the owner's per-command state
 * strings into the plain text values the rest of the program uses. Those strings include NST, NTM,
 * NLT and NMS, plus the zone-specific commands chosen in the constructor. Setters build command
 * strings and send them through the owner. Browsing runs from GetSources through CreateMediaItems
 * and GetMediaObject, which pack service, list layer and line index into dotted ids such as
 * "1B.3.4"; InvokeMediaBrowserCommand later acts on the ResourceUri prefixes those methods assign.
 * Network list calls depend on order: a service must be selected and NLT state present before the
 * layer, count or title properties are read, since NLT throws otherwise.
 */
using AlveMex.Data;
using AlveMex.Upnp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace AlveMex.Communication
{
    /// <summary>
    /// Each instance is bound to one zone number, and the constructor fixes every zone-specific
    /// command prefix from it; all state reads and all sends go through Owner, and the class keeps
    /// no device state of its own besides the three lookup dictionaries.
    /// </summary>
    internal class IscpZone : IMediaRenderer, IMediaServer
    {
        /// <summary>
        /// Raised only through OnConnected.
        /// </summary>
        public event EventHandler Connected;
        public event EventHandler<ServerChangedEventArgs> ServerChanged;
        public event EventHandler SelectionReset;

        /// <summary>
        /// A const so it can serve as a case label in GetNetServiceIcon.
        /// </summary>
        public const string PlayQueueId = "1D";

        // Any read operation, which is blocking, must be
        // given plenty of time to complete to work-around a bug.
        public const int ReadTimeout = 12000;
        /// <summary>
        /// The only zone ids the constructor accepts; any other id makes it throw
        /// NotImplementedException.
        /// </summary>
        public const byte Zone1Id = 1;
        public const byte Zone2Id = 2;
        public const byte Zone3Id = 3;
        public const byte Zone4Id = 4;

        public bool IsEventBrowser => false;

        public bool ResetContainerOnConnected => false;

        /// <summary>
        /// Maps input codes, as found in the InputCommand state, to display names. It starts empty
        /// and this class never adds to it, so Source, GetSources and SetSource see whatever other
        /// code has put in.
        /// </summary>
        public Dictionary<string, string> Inputs { get; }

        /// <summary>
        /// Maps network service ids to display names. Whether the first part of a dotted id is a
        /// key here decides if CreateMediaItems, GetMediaObject and CanGoBack treat that id as a
        /// network list.
        /// </summary>
        public Dictionary<string, string> NetServices { get; }

        /// <summary>
        /// Keys become the suffix sent after PresetCommand, through the "tunerPreset:" ResourceUri
        /// built in CreateMediaItems.
        /// </summary>
        public Dictionary<string, string> TunerPresets { get; }

        public string Album
        {
            get
            {
                // Returns an empty string off the network input, and null when no NAL state exists
                // yet.
                if (!IsNetInput)
                    return String.Empty;

                var nal = GetCommandState("NAL");
                return nal?.Trim();
            }
        }

        public string AlbumArtUrl
        {
            get
            {
                var nti = GetCommandState("NTI");
                var nja = GetCommandState("NJA");
                var njaTimestamp = Owner.GetCommandStateTimestamp("NJA");
                if (!IsNetInput)
                    return String.Empty;
                if (String.IsNullOrEmpty(nti?.Trim()))
                    return String.Empty;
                // NJA must start with '2' and be longer than two characters. The URL is everything
                // after the first two characters, with the timestamp's ticks appended as a query
                // string, so each new timestamp yields a different URL. Any other NJA gives null,
                // unlike the empty string returned off the network input or when NTI is blank.
                if (nja != null && nja.Length > 2 && nja[0] == '2')
                    return nja.Substring(2) + "?" + njaTimestamp.Ticks;

                return null;
            }
        }

        public string Artist
        {
            get
            {
                if (!IsNetInput)
                    return String.Empty;

                var nat = GetCommandState("NAT");
                return nat?.Trim();
            }
        }

        public string BaseUrl => null;

        /// <summary>
        /// Reads characters 1 and 2 of the tone state; see GetToneOption.
        /// </summary>
        public string Bass => GetToneOption('B');

        public bool Enable { get; set; }

        public string Feedback
        {
            get
            {
                var nms = NMS;
                // When NMS is null the lifted comparison is false, Substring is skipped through ?.
                // and the null switch falls to default, so a null value and a value of three
                // characters or fewer both give an empty string.
                if (nms?.Length <= 3)
                    return String.Empty;

                // Characters 1 and 2 hold the feedback code. Only "01" is recognised, so
                // "x01xxxxxx" gives "thumbs_up".
                string feedback = nms?.Substring(1, 2);
                switch (feedback)
                {
                    case "01":
                        return "thumbs_up";
                    default:
                        return String.Empty;
                }
            }
        }

        public byte Id { get; }

        /// <summary>
        /// The raw input code for this zone, compared elsewhere against "2B" and the tuner codes.
        /// </summary>
        public string Input => Owner.GetCommandState(InputCommand);

        public string InputCommand { get; }

        public bool IsConnected => Owner.IsConnected;

        /// <summary>
        /// "2B" is the NET input code, per the GetInputIcon table; most network properties return
        /// an empty string when this is false.
        /// </summary>
        public bool IsNetInput => Input == "2B";

        public bool IsNetListBrowsable
        {
            get
            {
                // 0 = Normal List Format
                // 1 = Message Format
                // 2 = Detail Information Format 
                // 3 = Hierarchical List Information Format 
                // 4 = Full Screen Message Format (no line info)
                // 5 = Full Screen Message Format (with line info) 
                string uiType = NetListUiType;
                // Types 2 and 4 are not listable. Reading NetListUiType throws when NLT is
                // unavailable, so callers must have an NLT state first.
                return uiType == "0" || uiType == "1" || uiType == "3" || uiType == "5";
            }
        }

        /// <summary>
        /// The three tuner input codes; Track, PlaybackActions, SetPlayback and SendMediaCommand
        /// all branch on this.
        /// </summary>
        public bool IsTunerInput => Input == "24" || Input == "25" || Input == "26";

        public string Mute
        {
            get
            {
                // Maps "00"/"01" to the lowercase strings "false"/"true" that SetMute accepts; any
                // other state, including none, gives null.
                switch (GetCommandState(MuteCommand))
                {
                    case "00":
                        return bool.FalseString.ToLower();
                    case "01":
                        return bool.TrueString.ToLower();
                    default:
                        return null;
                }
            }
        }

        public string MuteCommand { get; }

        /// <summary>
        /// With an owner named "AVR" and Id 2 this gives "AVR.Zone2". GetSources stores it as
        /// Server on the media objects it builds.
        /// </summary>
        public string Name => Owner.Name + ".Zone" + Id;

        /// <summary>
        /// NLT fields by position: characters 0–1 service id, 2 UI type, 8–11 item count, 12–13
        /// layer in hex, 22 onward title. Each property reads NLT afresh, so each one throws while
        /// NLT is missing or shorter than 22 characters.
        /// </summary>
        public string NetListItemCountString => NLT.Substring(8, 4);

        /// <summary>
        /// Parses the two hex characters, so "0A" gives 10; a non-hex value throws FormatException.
        /// </summary>
        public byte NetListLayer => Convert.ToByte(NetListLayerString, 16);

        public string NetListLayerString => NLT.Substring(12, 2);

        /// <summary>
        /// Upper-cased so it compares equal to ids such as "1B" in SelectNetService.
        /// </summary>
        public string NetListServiceId => NLT.Substring(0, 2).ToUpper();

        public string NetListTitle => NLT.Substring(22);

        public string NetListUiType => NLT.Substring(2, 1);

        public string NetPlayerServiceId
        {
            get
            {
                var nms = NMS;
                // The negated lifted comparison is true for a null NMS as well as a short one, so
                // both give an empty string. Otherwise characters 7–8 are the service currently
                // playing.
                if (!(nms?.Length >= 9))
                    return String.Empty;

                return nms.Substring(7, 2).ToUpper();
            }
        }

        public IscpClient Owner { get; }

        public string Playback
        {
            get
            {
                // NST is read as exactly three characters: play state, repeat flag, shuffle flag.
                // Any other length gives null.
                var nst = GetCommandState("NST");
                if (!IsNetInput)
                    return String.Empty;
                if (nst == null || nst.Length != 3)
                    return null;
                switch (nst[0])
                {
                    // 'E' also reports "stop"; 'F' and 'R' have no matching value and give null,
                    // like unknown characters.
                    case 'S':
                        return "stop";
                    case 'P':
                        return "play";
                    case 'p':
                        return "pause";
                    case 'F':
                        return null;   // ffw
                    case 'R':
                        return null;   // rew
                    case 'E':
                        return "stop";
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Chooses the icon for an input code in GetSources, after the tuner code has been
        /// rewritten to "26". Unknown codes get circled_pause.
        /// </summary>
        private FontSymbol GetInputIcon(string input)
        {
            switch (input)
            {
                case "02": return FontSymbol.broadcast;     // 02 = ANALOG
                case "42":
                case "03":
                case "04":
                case "44":
                case "41":
                case "45": return FontSymbol.digital;       // 03,04,42,44 = CD-R,USB,Internet Radio,Spotify
                case "05": return FontSymbol.mediabay;      // 05 = TV
                case "10": return FontSymbol.smartphone;    // 10 = iPod
                case "12": return FontSymbol.memory;        // 12 = Musicserver
                case "22": return FontSymbol.network_drive; // 22 = NAS
                case "23": return FontSymbol.smartphone;    // 23 = WEB iPod
                case "24":
                case "25":
                case "26": return FontSymbol.Antenna;       // 24,25,26 = Tuner AM/FM/XM
                case "2B": return FontSymbol.connection;    // 2B = NET
                case "2E": return FontSymbol.Earth;         // 2E = MusicCAST
                default: return FontSymbol.circled_pause;
            }
        }

        /// <summary>
        /// Chooses the icon for a network service id; any id not listed falls out of the switch to
        /// music_off.
        /// </summary>
        private FontSymbol GetNetServiceIcon(string input)
        {
            switch (input)
            {
                case "00": return FontSymbol.raspberry_pi;        // 00 = Media Server
                case "01": return FontSymbol.Spotify;       // 01 = Spotify (only available as a Network service, you cannot select it as an input)
                case "02": return FontSymbol.Pandora;       // 02 = Pandora
                case "03": return FontSymbol.vtuner;        // 03 = vTuner
                case "04": return FontSymbol.rhapsody;      // 04 = Rhapsody
                case "05": return FontSymbol.SiriusXM;      // 05 = SiriusXM
                case "06": return FontSymbol.slacker;       // 06 = Slacker
                case "07": return FontSymbol.SiriusXM;      // 07 = Napster (ROVI radio closed 4 oct 2019)
                case "0A": return FontSymbol.qobuz;         // 0A = Qobuz
                case "0E": return FontSymbol.Tidal;         // 0E = Tidal
                case "12": return FontSymbol.qnap;          // 12 = DLNA
                case "13": return FontSymbol.mog;           // 13 = MOG
                case "18": return FontSymbol.aupeo;         // 18 = Aupeo! (Europe only)
                case "1B": return FontSymbol.Deezer;        // 1B = Deezer
                case "1C": return FontSymbol.iHeartRadio;   // 1C = iHeartRadio
                case IscpZone.PlayQueueId: return FontSymbol.metro_close;   // 1D = Play Queue
                case "40": return FontSymbol.favorite_box;  // 40 = Favorites
                case "42": return FontSymbol.radiko;        // 42 = Radiko (Japan only)
                case "43": return FontSymbol.radio_pandora; // 43 = RadioPandora (France only)
                case "F0":                                  // F0 = AirPlay
                case "F1": return FontSymbol.play_circled2; // F1 = UPnP
                case "F2": return FontSymbol.Pandora;       // F2 = iPod 
            }

            return FontSymbol.music_off;
        }


        public string PlaybackActions
        {
            get
            {
                // The comma-separated list depends on which network service is playing, per NMS.
                // Every entry is a value SetPlayback accepts for network input.
                if (IsNetInput)
                {
                    switch (NetPlayerServiceId)
                    {
                        case "04":                          // 04 = Rhapsody
                            return "stop, pause, play, next";

                        case "03":                          // 03 = vTuner
                            return "stop, play, next, previous";

                        case "02":                          // 02 = Pandora
                        case "0E":                          // 0E = Tidal
                        case "F2":                          // F2 = iPod 
                            return "stop, play";

                        default:
                            return "stop, pause, play, next, previous";
                    }
                }

                // Tuner input offers only stepping, which SetPlayback turns into TuneCommand
                // UP/DOWN; other inputs offer nothing.
                if (IsTunerInput)
                    return "next, previous";

                return "";
            }
        }

        public string PlayModes
        {
            get
            {
                var nst = GetCommandState("NST");
                if (!IsNetInput)
                    return String.Empty;
                if (nst == null || nst.Length != 3)
                    return null;

                // An 'x' in either position marks that mode unavailable, the same reading Repeat
                // and Shuffle give it. For "P-x" repeat counts as enabled ('-' is not 'x') and
                // shuffle as disabled, giving "repeat,repeatone".
                var repeat = nst[1];
                var shuffle = nst[2];
                var repeatEnabled = (repeat != 'x');
                var shuffleEnabled = (shuffle != 'x');
                if (!repeatEnabled && !shuffleEnabled)   // Off-Off
                    return "";
                else if (!repeatEnabled && shuffleEnabled)   // Off-On
                    return "shuffle";
                else if (repeatEnabled && !shuffleEnabled)   // On-Off
                    return "repeat,repeatone";
                else if (repeatEnabled && shuffleEnabled)    // On-On
                    return "repeat,repeatone,shuffle";

                return null;
            }
        }

        public string Power
        {
            get
            {
                switch (GetCommandState(PowerCommand))
                {
                    case "00":
                        return "standby";
                    case "01":
                        return "on";
                    default:
                        return null;
                }
            }
        }

        public string PowerCommand { get; }

        public string PresetCommand { get; }

        public string Repeat
        {
            get
            {
                var nst = GetCommandState("NST");
                if (!IsNetInput)
                    return String.Empty;
                if (nst == null || nst.Length != 3)
                    return null;

                // Character 1 of NST. Both 'R' and 'F' report "all", and an unavailable 'x'
                // reports "off".
                var repeat = nst[1];
                switch (repeat)
                {
                    case '-':
                        return "off";
                    case 'R':
                        return "all";
                    case 'F':
                        return "all";
                    case '1':
                        return "one";
                    case 'x':
                        return "off";       // unavailable (e.g. Slacker/Rhapsody/Napster)
                    default:
                        return null;
                }
            }
        }

        public string RoomName { get; set; }

        public string Shuffle
        {
            get
            {
                var nst = GetCommandState("NST");
                if (!IsNetInput)
                    return String.Empty;
                if (nst == null || nst.Length != 3)
                    return null;

                // Character 2 of NST. 'S', 'A' and 'F' all report "on".
                var shuffle = nst[2];
                switch (shuffle)
                {
                    case '-':
                        return "off";
                    case 'S':
                        return "on";
                    case 'A':
                        return "on";
                    case 'F':
                        return "on";
                    case 'x':
                        return "off";       // unavailable (e.g. Slacker/Rhapsody/Napster)
                    default:
                        return null;
                }
            }
        }

        public string Source
        {
            get
            {
                // Off the network input the name comes from Inputs by input code. On it, the name
                // comes from NetServices by the service id in NMS.
                if (!IsNetInput)
                    return Inputs.Get(Input);

                return NetServices.Get(NetPlayerServiceId);
            }
        }

        /// <summary>
        /// Null for zone 4, which makes Bass and Treble return empty strings there.
        /// </summary>
        public string ToneCommand { get; }

        public string Track
        {
            get
            {
                var nti = GetCommandState("NTI");
                var nti2 = GetCommandState(TuneCommand);
                // On the network input the track is the trimmed NTI title; the tuner state is read
                // but ignored.
                if (IsNetInput)
                    return nti?.Trim();

                //  0 = "00000000 "
                //  1 = "00001530 "
                //  2 = "10138123 "
                //  3 = "00009020 "
                // 24 = "08995070 "
                // 25 = "00000620 "
                // 26 = "DAB_TEST."

                if (IsTunerInput)
                {
                    // Tuner text needs at least two characters; shorter or missing state, and any
                    // tuner code not handled below, give null.
                    if (nti2 != null && nti2.Length >= 2)
                    {
                        switch (Input)
                        {
                            case "24":
                                // All but the last two characters, with leading zeros removed,
                                // then a dot, then the last two: "09350" gives "93.50 MHz".
                                string nti2left = nti2.Substring(0, nti2.Length - 2).TrimStart('0');
                                string nti2right = nti2.Substring(nti2.Length - 2, 2);
                                return String.Format("{0}.{1} MHz", nti2left, nti2right);

                            case "25":
                                // Only leading zeros are removed: "00531" gives "531 kHz".
                                string nti2firstPresetOfBank = nti2.TrimStart('0');
                                return String.Format("{0} kHz", nti2firstPresetOfBank);

                            case "26":
                                return nti2;

                            default:
                                break;
                        }
                    }

                    return null;
                }

                // Inputs that are neither network nor tuner have no track text.
                return String.Empty;
            }
        }

        public string TrackDuration
        {
            get
            {
                var ntm = GetCommandState("NTM");
                if (!IsNetInput)
                    return String.Empty;
                // NTM must be exactly 17 characters: two 8-character hh:mm:ss fields around one
                // separator character. Characters 9–16 are the duration, so "00:05:56/00:10:00"
                // gives "10:00".
                if (ntm == null || ntm.Length != 8 * 2 + 1)
                    return null;

                return GetFormattedTime(ntm.Substring(9, 8));
            }
        }

        public string TrackTime
        {
            get
            {
                var ntm = GetCommandState("NTM");
                if (!IsNetInput)
                    return String.Empty;
                if (ntm == null || ntm.Length != 8 * 2 + 1)
                    return null;

                // Characters 0–7 are the elapsed time, so the same example gives "5:56".
                return GetFormattedTime(ntm.Substring(0, 8));
            }
        }

        public string Treble => GetToneOption('T');

        public string TuneCommand { get; }

        public string Volume
        {
            get
            {
                string mvl = GetCommandState(VolumeCommand);
                // Only a two-character state is used; a null or different-length state gives null.
                if (mvl?.Length != 2)
                    return null;

                try
                {
                    // Volume is sent and stored as two hex digits, so "1A" reads as "26". A
                    // non-hex pair is returned unchanged from the catch.
                    byte bVolume = Convert.ToByte(mvl, 16);
                    string volume = bVolume.ToString();
                    return volume;
                }
                catch
                {
                    return mvl;
                }
            }
        }

        public string VolumeCommand { get; }

        public string VolumeMax { get; set; }

        public string NLT
        {
            get
            {
                var nlt = Owner.GetCommandState("NLT");
                // Missing or short NLT throws a plain Exception, and that exception reaches every
                // NetList* property and the methods that read them.
                if (nlt == null || nlt.Length < 22)
                    throw new Exception("NLT unavailable");

                return nlt;
            }
        }

        /// <summary>
        /// May be null; Feedback and NetPlayerServiceId both guard for that.
        /// </summary>
        public string NMS => Owner.GetCommandState("NMS");

        public IscpZone(IscpClient owner, byte id)
        {
            Owner = owner;
            Id = id;
            Inputs = new Dictionary<string, string>();
            NetServices = new Dictionary<string, string>();
            TunerPresets = new Dictionary<string, string>();

            // Each zone uses its own prefix for input, mute, power, preset, tone, tuning and
            // volume. Every setter and getter builds on these, so a new zone needs a full set
            // here.
            switch (Id)
            {
                case Zone1Id:
                    InputCommand = "SLI";
                    MuteCommand = "AMT";
                    PowerCommand = "PWR";
                    PresetCommand = "PRS";
                    ToneCommand = "TFR";
                    TuneCommand = "TUN";
                    VolumeCommand = "MVL";
                    break;
                case Zone2Id:
                    InputCommand = "SLZ";
                    MuteCommand = "ZMT";
                    PowerCommand = "ZPW";
                    PresetCommand = "PRZ";
                    ToneCommand = "ZTN";
                    TuneCommand = "TUZ";
                    VolumeCommand = "ZVL";
                    break;
                case Zone3Id:
                    InputCommand = "SL3";
                    MuteCommand = "MT3";
                    PowerCommand = "PW3";
                    PresetCommand = "PR3";
                    ToneCommand = "TN3";
                    TuneCommand = "TU3";
                    VolumeCommand = "VL3";
                    break;
                case Zone4Id:
                    InputCommand = "SL4";
                    MuteCommand = "MT4";
                    PowerCommand = "PW4";
                    PresetCommand = "PR4";
                    ToneCommand = null;
                    TuneCommand = "TU4";
                    VolumeCommand = "VL4";
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public async Task<MediaBrowserItemCollection> CreateMediaItems(string containerId, CancellationToken cancellationToken)
        {
            MediaBrowserItemCollection c = MediaBrowserItemCollection.Create();

            string[] containerParts = containerId.Split('.');
            string rootId = containerParts[0];
            if (rootId == "tunerPresets")
            {
                // Opening the preset list first selects input "26" when the zone is on no tuner
                // input.
                if (!IsTunerInput)
                    await SelectInput("26", cancellationToken);

                // Each preset becomes a container whose "tunerPreset:" + key ResourceUri
                // InvokeMediaBrowserCommand turns into PresetCommand + key.
                foreach (KeyValuePair<string, string> x in TunerPresets)
                {
                    string id = x.Key;
                    string name = x.Value;
                    var ci = new MediaObject();
                    ci.Title = name;
                    ci.Id = string.Format("tuner.{0}", id);
                    ci.ParentId = "0";
                    ci.MediaType = MediaType.Container;
                    ci.FontIcon = FontSymbol.HDRadio;
                    ci.ResourceUri = "tunerPreset:" + id;
                    c.Items.Add(ci);
                }
            }
            else if (NetServices.ContainsKey(rootId))
            {
                // Selects the service and makes sure a browsable list is showing before any NLT
                // field is read.
                await OpenNetList(rootId, cancellationToken);

                if (containerParts.Length >= 2)
                {
                    // The device's current layer, before any move this call makes.
                    byte layer = NetListLayer;
                    int selectedLayer = Int32.Parse(containerParts[1]);
                    if (containerParts.Length == 3 && selectedLayer == layer + 1)
                    {
                        await SelectNetListIndex(containerParts[2], cancellationToken);
                        // UI type 4 is a full-screen message without line info. No list is read; a
                        // toast is shown and only the title is filled in.
                        if (NetListUiType == "4")
                        {
                            DeviceService.Current.DisplayToast("This feature is not supported");
                            c.CustomTitle = NetListTitle;
                            return c;
                        }
                    }
                    else if (selectedLayer < layer)
                    {
                        await GoBack(cancellationToken);
                    }
                }

                // The list is fetched only when browsable and the item count is not "0000";
                // otherwise the result holds just the title.
                if (IsNetListBrowsable && NetListItemCountString != "0000")
                {
                    // The response must contain response/items with an offset attribute; if they
                    // are missing, the chained Element and Attribute calls throw.
                    var nlaResponse = await GetNetListInfo(cancellationToken);
                    var nlaItems = nlaResponse.Element("response").Element("items");
                    int nlaOffset = Int32.Parse(nlaItems.Attribute("offset").Value);
                    string nlaTotalItems = nlaItems.Attribute("totalitems").Value;

                    // Read again because a selection or a return may have changed the layer since
                    // the earlier read.
                    byte layer = NetListLayer;
                    // Counts every element, unselectable ones too, so the index in each Id and
                    // ResourceUri matches the device's line position even when lines are skipped.
                    int i = 0;
                    foreach (var nlaItem in nlaItems.Elements())
                    {
                        // Selectable: 0 = Not Selectable, 1 = Selectable,
                        if (nlaItem.Attribute("selectable")?.Value != "0")
                        {
                            var ci = new MediaObject();
                            string iconId = nlaItem.Attribute("iconid")?.Value;
                            string iconType = nlaItem.Attribute("icontype")?.Value;
                            // Either pair of icon attribute values makes the line a container;
                            // anything else, including missing attributes, makes it a playable
                            // audio track.
                            if (iconType?.ToUpper() == "M" || iconId?.ToUpper() == "2D")
                            {
                                ci.MediaType = MediaType.Container;
                                ci.FontIcon = FontSymbol.music_off;
                            }
                            else if (iconType?.ToUpper() == "0" || iconId?.ToUpper() == "36")
                            {
                                ci.MediaType = MediaType.Container;
                                ci.FontIcon = FontSymbol.music_off;
                            }
                            else
                            {
                                ci.MediaType = MediaType.AudioTrack;
                                ci.FontIcon = FontSymbol.play_alt;
                            }
                            ci.Title = nlaItem.Attribute("title")?.Value;
                            ci.Id = string.Format("{0}.{1}.{2}", rootId, layer + 1, i);
                            ci.ParentId = string.Format("{0}.{1}", rootId, layer);
                            // InvokeMediaBrowserCommand reopens the service from the root of Id
                            // and selects this line index.
                            ci.ResourceUri = "netusbList:" + i;
                            ci.IconUri = nlaItem.Attribute("url")?.Value;
                            c.Items.Add(ci);
                        }

                        i += 1;
                    }

                    // The offset reported by the device becomes the position the list opens at.
                    c.InitialPosition = nlaOffset;
                }

                c.CustomTitle = NetListTitle;

            }

            return c;
        }

        public async Task<IMediaObject> GetMediaObject(string objectId, CancellationToken cancellationToken)
        {
            string[] parts = objectId.Split('.');
            string rootId = parts[0];

            string objId, parentId;
            // For a network id with a layer no device call is made: "1B.3" gives Id "1B.3" and
            // ParentId "1B.2". A non-numeric layer throws in Int32.Parse.
            if (NetServices.ContainsKey(rootId))
            {
                if (parts.Length >= 2)
                {
                    int layer = Int32.Parse(parts[1]);
                    objId = string.Format("{0}.{1}", rootId, layer);
                    parentId = string.Format("{0}.{1}", rootId, layer - 1);
                }
                else
                {
                    // A bare service id opens its list and takes the device's current layer, so
                    // layer 1 gives "1B.1" with parent "1B.0".
                    await OpenNetList(rootId, cancellationToken);
                    byte layer = NetListLayer;
                    objId = string.Format("{0}.{1}", rootId, layer);
                    parentId = string.Format("{0}.{1}", rootId, layer - 1);
                }
            }
            else
            {
                // Ids outside the network services become their own parent.
                objId = objectId;
                parentId = objectId;
            }

            return new MediaObject { Id = objId, ParentId = parentId, };
        }

        public bool CanGoBack(string containerId)
        {
            string rootId = containerId.Split('.')[0];
            // Uses the device's current layer, not any layer in containerId, and reads NLT, so it
            // throws while NLT is unavailable.
            if (NetServices.ContainsKey(rootId) && NetListLayer > 1)
                return true;

            return false;
        }

        public bool CanReuseMediaItems() => false;

        /// <summary>
        /// Delegates to Owner; most getters in this class read through here.
        /// </summary>
        public string GetCommandState(string command) => Owner.GetCommandState(command);

        public string GetDefaultItemClickCommand(IMediaServer server, string containerId) => "PlayNow";

        /// <summary>
        /// Output has the form m:ss, so "00:05:56" becomes "5:56", or h:mm:ss from one hour up,
        /// so "01:05:56" becomes "1:05:56". A value that does not parse gives an empty string.
        /// </summary>
        private static string GetFormattedTime(string time) => TimeSpan.TryParseExact(time, "hh\\:mm\\:ss", null, out var ts) ? (ts.Hours > 0 ? ts.ToString("h\\:mm\\:ss") : ts.ToString("m\\:ss")) : String.Empty;

        private async Task<XDocument> GetNetListInfo(CancellationToken cancellationToken)
        {
            // Asks for the whole list from its start: layer "02" with count "0014" builds
            // "NLAL00000200000014".
            string result = await Owner.SendMessageAndReadResponse("NLAL0000" + NetListLayerString + "0000" + NetListItemCountString, null, ReadTimeout, cancellationToken);
            // Only a response whose first character is 'X' is accepted, and its text from index 9
            // is parsed as XML. Any other leading character throws.
            switch (result[0])
            {
                case 'X':
                    var data = XDocument.Parse(result.Substring(9));
                    // Character 5 must be 'S'. Otherwise the error message from response/error is
                    // thrown when present, or a generic failure message when not.
                    if (result[5] != 'S')
                    {
                        string error = data.Element("response")?.Element("error")?.Attribute("message")?.Value;
                        if (error != null)
                            throw new Exception(error);

                        throw new Exception("NLA request failed");
                    }

                    return data;

                default:
                    throw new Exception(string.Format("Unexpected response type of '{0}' received from NLA request", result[0]));
            }
        }

        public NowPlayingInfo GetNowPlaying(NowPlayingInfo info)
        {
            // On the network input the root is the current list's service id, which reads NLT and
            // throws while it is unavailable. On a tuner input the root is "tunerPresets", the id
            // CreateMediaItems opens as the preset list.
            if (IsNetInput)
                return new NowPlayingInfo(Name, NetListServiceId);

            if (IsTunerInput)
                return new NowPlayingInfo(Name, "tunerPresets");

            return info;
        }

        public Task<MediaBrowserItemCollection> GetSources(CancellationToken cancellationToken)
        {
            var c = MediaBrowserItemCollection.Create();

            // Network services come first, then inputs, each in dictionary enumeration order.
            foreach (var netService in NetServices)
            {
                bool isInput = true;
                var key = netService.Key;
                var value = netService.Value;
                switch (netService.Key)
                {
                    case "0B": // 0B = ???????
                    case "11": // 11 = ???????
                        key = null;
                        value = null;
                        break;
                    case "41":
                    case "0A":
                    case "18":
                    case "40":
                    case "42":
                    case "F4":
                        // These services become browsable containers; the rest become audio-track
                        // items. Every entry gets the service id as Id, so browsing it calls
                        // CreateMediaItems with that id as root.
                        isInput = false;
                        break;
                    default:
                        break;
                }

                if (key != null)
                {
                    var mo = new MediaObject();
                    mo.Title = value;
                    mo.MediaType = isInput ? MediaType.AudioTrack : MediaType.Container;
                    mo.FontIcon = GetNetServiceIcon(netService.Key);
                    mo.Server = this.Name;
                    mo.Id = key;
                    // Turned into SelectNetService by InvokeMediaBrowserCommand.
                    mo.ResourceUri = "netusbInput:" + key;
                    c.Items.Add(mo);
                }
            }

            foreach (var input in Inputs)
            {
                var key = input.Key;
                var value = input.Value;
                switch (input.Key)
                {
                    // Input "25" is dropped and "24" is rewritten to "26" titled "Tuner", so the
                    // tuner appears once from those two codes.
                    case "25":
                        key = null;
                        value = null;
                        break;

                    case "24":
                        key = "26";
                        value = "Tuner";
                        break;

                    default:
                        break;
                }

                if (key != null)
                {
                    var mo = new MediaObject();
                    mo.Title = value;
                    mo.FontIcon = GetInputIcon(key);
                    // The tuner entry gets Server and the "tunerPresets" Id, which leads browsing
                    // into the preset branch of CreateMediaItems. Other inputs only carry an
                    // "input:" ResourceUri that selects them.
                    if (key == "26")
                    {
                        mo.MediaType = MediaType.AudioTrack;
                        mo.Server = this.Name;
                        mo.Id = "tunerPresets";
                    }
                    else
                        mo.MediaType = MediaType.Container;

                    mo.ResourceUri = "input:" + key;
                    c.Items.Add(mo);
                }
            }

            // Built synchronously from the dictionaries; no device call is made.
            return Task.FromResult(c);
        }

        private string GetToneOption(char option)
        {
            // Zone 4 has no tone command, so it falls straight through to the empty string.
            var tone = ToneCommand == null ? null : GetCommandState(ToneCommand);
            // Tone state must be six characters: bass sign and hex digit at 1–2, treble sign and
            // hex digit at 4–5. "B-3T+A" gives bass "-3.0" and treble "10.0". Any other length
            // gives an empty string.
            if (tone?.Length == 6)
            {
                int iChar;
                switch (option)
                {
                    case 'B': iChar = 1; break;
                    case 'T': iChar = 4; break;
                    // Only 'B' and 'T' are accepted; any other option throws.
                    default: throw new InvalidOperationException();
                }

                // toneCommand Bass: 0(-) Right Value(Hex) Left Value(Fixed "0")
                char sign = tone[iChar];
                string sTone = tone[iChar + 1].ToString();
                try
                {
                    int iTone = Convert.ToByte(sTone, 16);
                    // Only '-' negates; '+' and '0' both leave the value positive. A digit that
                    // fails to parse drops into the empty catch, and the method returns an empty
                    // string.
                    iTone = sign == '-' ? -iTone : iTone;
                    return iTone.ToString("F1");
                }
                catch
                { }
            }

            return String.Empty;
        }

        /// <summary>
        /// Sends a return and waits for a fresh NLT, giving the device up to ReadTimeout to reply.
        /// </summary>
        private async Task GoBack(CancellationToken cancellationToken) => await Owner.SendMessageAndReadResponse("NTCRETURN", "NLT", ReadTimeout, cancellationToken);

        public async Task InvokeMediaBrowserCommand(string command, IMediaServer server, IMediaObject container, IMediaObject item, int track)
        {
            // Uses the owner's current token, since this interface method takes none.
            var cancellationToken = Owner.CurrentCancellationToken;
            string resourceUri = item.ResourceUri;
            // Each prefix matches one that GetSources or CreateMediaItems writes into ResourceUri;
            // any other prefix throws NotImplementedException.
            if (resourceUri.StartsWith("tunerPreset:"))
            {
                var tunerPreset = resourceUri.Replace("tunerPreset:", "");
                await Owner.SendMessage(PresetCommand + tunerPreset, cancellationToken);
            }
            else if (resourceUri.StartsWith("netusbList:"))
            {
                // The service is reopened from the root of the item's Id first, so the line index
                // applies to that service's list.
                string rootId = item.Id.Split('.')[0];
                var lineIndex = resourceUri.Replace("netusbList:", "");
                await OpenNetList(rootId, cancellationToken);
                await SelectNetListIndex(lineIndex, cancellationToken);
            }
            else if (resourceUri.StartsWith("netusbInput:"))
            {
                var serviceId = resourceUri.Replace("netusbInput:", "");
                await SelectNetService(serviceId, cancellationToken);
            }
            else if (resourceUri.StartsWith("input:"))
            {
                var inputId = resourceUri.Replace("input:", "");
                await SelectInput(inputId, cancellationToken);
            }
            else
                throw new NotImplementedException();
        }

        public bool KeepSelection() => false;

        public virtual void OnConnected(EventArgs e) => Connected?.Invoke(this, e);

        private async Task OpenNetList(string serviceId, CancellationToken cancellationToken)
        {
            // The NLT check depends on || short-circuiting. IsNetListBrowsable is evaluated only
            // once NLT is present and at least 22 characters, so the NLT property cannot throw
            // here.
            await SelectNetService(serviceId, cancellationToken);
            string nlt = Owner.GetCommandState("NLT");
            // When no list is showing, or the one showing is not browsable, a single return is
            // sent and NLT awaited; the result is not checked again.
            if (nlt == null || nlt.Length < 22 || !IsNetListBrowsable)
                await Owner.SendMessageAndReadResponse("NTCRETURN", "NLT", ReadTimeout, cancellationToken);
        }

        /// <summary>
        /// Zone 2 selecting "2B" sends "SLZ2B". No reply is awaited.
        /// </summary>
        private async Task SelectInput(string input, CancellationToken cancellationToken) => await Owner.SendMessage(InputCommand + input, cancellationToken);

        /// <summary>
        /// The decimal index is sent as two hex digits: "12" gives "NLAI00000C0000----". Values
        /// above 255 or non-numeric text throw in byte.Parse. Waits for an NLT reply.
        /// </summary>
        private async Task SelectNetListIndex(string index, CancellationToken cancellationToken) => await Owner.SendMessageAndReadResponse("NLAI0000" + byte.Parse(index).ToString("X2").ToUpper() + "0000----", "NLT", ReadTimeout, cancellationToken);

        private async Task SelectNetService(string serviceId, CancellationToken cancellationToken)
        {
            // A service can only be chosen on the NET input, so the input is switched first when
            // needed.
            if (Input != "2B")
                await Owner.SendMessageAndReadResponse(InputCommand + "2B", cancellationToken);

            // Nothing more is sent when NMS already reports this service.
            if (NetPlayerServiceId != serviceId)
            {
                // For "1B" this sends "NSV1B0" and waits for a reply beginning "NLT1B".
                await Owner.SendMessageAndReadResponse("NSV" + serviceId + "0", "NLT" + serviceId, ReadTimeout, cancellationToken);
                // Checks that the new NLT names the requested service; otherwise it throws.
                if (NetListServiceId != serviceId)
                    throw new Exception("Failed to select service!");

                // Net questions are sent only while the owner reports them unsent.
                if (!Owner.SentNetQuestions)
                    await Owner.SendNetQuestions(false, cancellationToken);
            }
        }

        public Task SendMessage(string command, CancellationToken cancellationToken) => Owner.SendMessage(command, cancellationToken);

        public Task SetBass(string value, CancellationToken cancellationToken) => SetToneOption('B', value, cancellationToken);

        public async Task SetFeedback(string feedback, CancellationToken cancellationToken)
        {
            // Accepts the two feedback values; anything else throws NotSupportedException.
            switch (feedback)
            {
                case "thumbs_up":
                    await SendMessage("NTCF1", cancellationToken);
                    break;
                case "thumbs_down":
                    await SendMessage("NTCF2", cancellationToken);
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        public async Task SetMute(string value, CancellationToken cancellationToken)
        {
            // Accepts exactly the lowercase strings the Mute getter returns; any other value
            // throws.
            switch (value)
            {
                case "false":
                    await SendMessage(MuteCommand + "00", cancellationToken);
                    break;
                case "true":
                    await SendMessage(MuteCommand + "01", cancellationToken);
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        public async Task SendMediaCommand(string mediaCommand, CancellationToken cancellationToken)
        {
            // Power, volume, mute, OSD and listening-mode commands are sent whatever the input.
            // Those built on zone prefixes go to this zone.
            switch (mediaCommand)
            {
                case "PowerOff":
                    await SendMessage(PowerCommand + "00", cancellationToken);
                    return;
                case "PowerOn":
                    await SendMessage(PowerCommand + "01", cancellationToken);
                    return;
                case "PowerToggle":
                    // Anything other than "on", including an unknown power state, sends power-on.
                    await SendMessage(Power == "on" ? PowerCommand + "00" : PowerCommand + "01", cancellationToken);
                    return;
                case "VolumeUp":
                    await SendMessage(VolumeCommand + "UP", cancellationToken);
                    return;
                case "VolumeDown":
                    await SendMessage(VolumeCommand + "DOWN", cancellationToken);
                    return;
                case "Mute":
                    await SendMessage(MuteCommand + "TG", cancellationToken);
                    return;

                // OSD remote control signals - supported in Zone 1 only.
                case "Option":
                    await SendMessage("OSDQUICK", cancellationToken);
                    return;
                case "Info":
                    await SendMessage("DIFTG", cancellationToken);
                    return;
                case "DirectionUp":
                    await SendMessage("OSDUP", cancellationToken);
                    return;
                case "DirectionLeft":
                    await SendMessage("OSDLEFT", cancellationToken);
                    return;
                case "DirectionRight":
                    await SendMessage("OSDRIGHT", cancellationToken);
                    return;
                case "DirectionDown":
                    await SendMessage("OSDDOWN", cancellationToken);
                    return;
                case "Select":
                    await SendMessage("OSDENTER", cancellationToken);
                    return;
                case "Back":  // Return
                    await SendMessage("OSDEXIT", cancellationToken);
                    return;
                case "Setup":
                    await SendMessage("OSDMENU", cancellationToken);
                    return;
                case "Home":
                    await SendMessage("OSDHOME", cancellationToken);
                    return;
                case "ModeUp":
                    await SendMessage("LMDUP", cancellationToken);
                    return;
                case "ModeDown":
                    await SendMessage("LMDDOWN", cancellationToken);
                    return;
                case "ModeGame":
                    await SendMessage("LMDGAME", cancellationToken);
                    return;
                case "ModeMovie":
                    await SendMessage("LMDMOVIE", cancellationToken);
                    return;
                case "ModeMusic":
                    await SendMessage("LMDMUSIC", cancellationToken);
                    return;
                case "ModePure":
                    await SendMessage("LMD11", cancellationToken);
                    return;
                case "ModeDirect":
                    await SendMessage("LMD01", cancellationToken);
                    return;

                default:
                    // Transport commands depend on the input: network playback commands, or tuner
                    // stepping with TuneCommand. Any command unmatched here breaks out of the
                    // switch to the NotSupportedException at the end.
                    if (IsNetInput)
                    {
                        switch (mediaCommand)
                        {
                            case "Stop":
                                await SendMessage("NTCSTOP", cancellationToken);
                                return;
                            case "Pause":
                                await SendMessage("NTCPAUSE", cancellationToken);
                                return;
                            case "Play":
                                await SendMessage("NTCPLAY", cancellationToken);
                                return;
                            case "SkipForward":
                                await SendMessage("NTCTRUP", cancellationToken);
                                return;
                            case "SkipBackward":
                                await SendMessage("NTCTRDN", cancellationToken);
                                return;
                        }
                    }
                    else if (IsTunerInput)
                    {
                        switch (mediaCommand)
                        {
                            case "SkipBackward":
                                await SendMessage(TuneCommand + "DOWN", cancellationToken);
                                return;
                            case "SkipForward":
                                await SendMessage(TuneCommand + "UP", cancellationToken);
                                return;
                            default:
                                break;
                        }

                        break;
                    }

                    break;
            }

            throw new NotSupportedException();
        }

        public async Task SetPlayback(string playback, CancellationToken cancellationToken)
        {
            // Accepts the values listed by PlaybackActions. Any value unsupported by the current
            // input falls through to NotSupportedException.
            if (IsNetInput)
            {
                switch (playback)
                {
                    case "stop": await SendMessage("NTCSTOP", cancellationToken); return;
                    case "pause": await SendMessage("NTCPAUSE", cancellationToken); return;
                    case "play": await SendMessage("NTCPLAY", cancellationToken); return;
                    case "next": await SendMessage("NTCTRUP", cancellationToken); return;
                    case "previous": await SendMessage("NTCTRDN", cancellationToken); return;
                }
            }
            else if (IsTunerInput)
            {
                switch (playback)
                {
                    case "next": await SendMessage(TuneCommand + "UP", cancellationToken); return;
                    case "previous": await SendMessage(TuneCommand + "DOWN", cancellationToken); return;
                }
            }

            throw new NotSupportedException();
        }

        public async Task SetPower(string value, CancellationToken cancellationToken)
        {
            // Accepts the strings the Power getter returns; anything else throws.
            switch (value)
            {
                case "standby":
                    await SendMessage(PowerCommand + "00", cancellationToken);
                    break;
                case "on":
                    await SendMessage(PowerCommand + "01", cancellationToken);
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        public async Task SetRepeat(string value, CancellationToken cancellationToken)
        {
            // The same toggle command is sent whatever value is given; the resulting mode is read
            // back through Repeat.
            await SendMessage("NTCREPEAT", cancellationToken);
        }

        public async Task SetShuffle(string value, CancellationToken cancellationToken)
        {
            // As with SetRepeat, value does not change the command; Shuffle reports the result.
            await SendMessage("NTCRANDOM", cancellationToken);
        }

        public async Task SetSource(string value, CancellationToken cancellationToken)
        {
            // Matches by display name, trying Inputs before NetServices, and takes the first match
            // in enumeration order. With no match FirstOrDefault yields a pair with a null Key, so
            // nothing is sent.
            var input = Inputs.Where(x => x.Value == value).FirstOrDefault();
            if (input.Key != null)
            {
                await SelectInput(input.Key, cancellationToken);
                return;
            }
            else
            {
                var netService = NetServices.Where(x => x.Value == value).FirstOrDefault();
                if (netService.Key != null)
                    await SelectNetService(netService.Key, cancellationToken);
            }
        }

        private async Task SetToneOption(char option, string value, CancellationToken cancellationToken)
        {
            // value must be an integer from -10 to 10. Non-numeric text throws FormatException,
            // and anything beyond ±10 throws ArgumentOutOfRangeException.
            int iTone = Int32.Parse(value);
            int iToneAbs = Math.Abs(iTone);
            if (iToneAbs > 10)
                throw new ArgumentOutOfRangeException();

            char sign;
            if (iTone == 0)
                sign = '0';
            else if (iTone < 0)
                sign = '-';
            else
                sign = '+';

            // A single hex digit with a sign character, the layout GetToneOption reads: "-3" for
            // bass on zone 1 sends "TFRB-3", "10" for treble sends "TFRT+A", and "0" sends
            // "TFRB00".
            string sTone = iToneAbs.ToString("X1").ToUpper();
            string command = ToneCommand + option + sign + sTone;
            await SendMessage(command, cancellationToken);
        }

        public async Task SetTrackTime(string time, CancellationToken cancellationToken)
        {
            // "NTS" + "00:05:56" = "NTS00:05:56";  hh:mm:ss
            // "NTS" + "05:56"    = "NTS00:05:56";  (m)m:ss
            // "NTS" + "005:56"   = "NTS00:05:56";
            // "NTS" + "0:05:56"  = "NTS00:05:56";
            // "NTS" + "000:56"   = "NTS00:00:56";
            // "NTS" + "00:56"    = "NTS00:00:56";
            // "NTS" + "56"       = "NTS00:00:56";
            // "NTS" + "0"        = "NTS00:00:00";
            // Fast Forward: NTCFF
            // Fast Rewind: NTCREW

            switch (time.Length)
            {
                // Padding depends only on the length of time, not its content. Lengths 4 to 8 are
                // padded out to hh:mm:ss, and any other length throws.
                case 4:
                    await SendMessage("NTS00:0" + time, cancellationToken);
                    break;
                case 5:
                    await SendMessage("NTS00:" + time, cancellationToken);
                    break;
                case 6:
                    await SendMessage("NTS00" + time, cancellationToken);
                    break;
                case 7:
                    await SendMessage("NTS0" + time, cancellationToken);
                    break;
                case 8:
                    await SendMessage("NTS" + time, cancellationToken);
                    break;
                default:
                    throw new Exception(String.Format("Invalid time '{0}'", time));
            }
        }

        public Task SetTreble(string value, CancellationToken cancellationToken) => SetToneOption('T', value, cancellationToken);

        /// <summary>
        /// The inverse of Volume: "26" sends VolumeCommand + "1A". Values above 255 or non-numeric
        /// text throw in byte.Parse.
        /// </summary>
        public async Task SetVolume(string value, CancellationToken cancellationToken) => await SendMessage(VolumeCommand + byte.Parse(value).ToString("X2").ToUpper(), cancellationToken);

        /// <summary>
        /// Does nothing: CreateMediaItems builds each collection in full.
        /// </summary>
        public void UpdateMediaItems(MediaBrowserItemCollection items)
        {
        }

        /// <summary>
        /// Returns a completed task without changing the collection.
        /// </summary>
        public Task UpdateMediaItemsOnScroll(MediaBrowserItemCollection lite, int startIndex, int itemCount, CancellationToken cancellationToken) => Task.FromResult(0);
    }
}
