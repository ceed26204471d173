/*
 * Extends an AV transport service and a music-services UPnP service with behaviour for grouped
 * network players. SonosAVTransportService splits play-mode strings into separate shuffle and
 * repeat flags and combines them again when setting them. It also derives the playing source and
 * the display fields from track and transport metadata, and tracks which player manages the group.
 * It issues the group join and unjoin actions and Pandora feedback. The base class calls the
 * overridden Update and On methods as state arrives, and these refresh the public properties.
 * SonosMusicServicesService ignores events and issues two actions, each returning one output
 * argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
    internal class SonosAVTransportService : AVTransportService
    {
        /// <summary>
        /// Track identifier (Tiid) taken from the metadata while Pandora is the source. It is sent
        /// with feedback, and a change in it clears Feedback.
        /// </summary>
        private string _pandoraTrackToken;
        /// <summary>
        /// Last track metadata. It is kept so UpdateTrackInformation can run again when only the
        /// transport URI metadata changes.
        /// </summary>
        private Upnp.UpnpMediaObject _currentTrackMetaData;

        /// <summary>
        /// Pandora rating set for the current track: the like value that was passed in, or empty
        /// after a dislike or a track change.
        /// </summary>
        public string Feedback { get; private set; }
        public string Source { get; private set; }
        /// <summary>
        /// Title from the transport URI metadata. It is used as the title for radio streams and
        /// whenever the track itself has no title.
        /// </summary>
        public string TuneInRadioTitle { get; private set; }

        /// <summary>
        /// Strips the five characters of the "uuid:" prefix and every "_MR", so "uuid:ABC_MR" gives
        /// "ABC". The bare id is matched in stream URIs and used to build ManagingUdn.
        /// </summary>
        public string RootUDNMinusUUID
        {
            get
            {
                return Udn.Substring(5).Replace("_MR", "");
            }
        }

        public SonosAVTransportService(Net.Upnp.Data.Device device) : base(device) { }

        /// <summary>
        /// Matching is exact, so a mode not listed here, such as "normal", gives shuffle off and
        /// repeat off. Plain "shuffle" means shuffle with repeat all.
        /// </summary>
        protected override void UpdatePlayModeVariables(string playMode)
        {
            CurrentPlayMode = playMode;

            if (playMode == "shuffle" || playMode == "shuffle_repeat_one" || playMode == "shuffle_norepeat")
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
                case "shuffle":
                    Repeat = "all";
                    break;
                case "repeat_one":
                case "shuffle_repeat_one":
                    Repeat = "one";
                    break;
                default:
                    Repeat = "off";
                    break;
            }
        }

        protected override void UpdateCurrentTrackMetaData(Upnp.UpnpMediaObject item)
        {
            _currentTrackMetaData = item;
            UpdateTrackInformation();
        }

        /// <summary>
        /// Derives Source and the four CurrentTrack properties from _currentTrackMetaData and
        /// TuneInRadioTitle. It is called whenever either of them changes.
        /// </summary>
        private void UpdateTrackInformation()
        {
            string album;
            string albumArt;
            string creator;
            string title;

            if (_currentTrackMetaData != null)
            {
                if (_currentTrackMetaData.ResourceUri != null)
                {
                    // The source is the music service named by the sid query parameter. Otherwise
                    // it is Line-In or TV input when the URI streams from this player's own id. If
                    // none of these match, Source becomes empty; if there is no resource URI,
                    // Source keeps its old value.
                    var musicServices = SonosMusicService.GetServiceNameList();
                    string uri = _currentTrackMetaData.ResourceUri;
                    string service = string.Empty;
                    int serviceId = -1;
                    var queryParameters = System.Net.HttpUtility.ParseQueryString(System.Net.HttpUtility.GetQueryString(uri));

                    if (queryParameters != null && queryParameters.ContainsKey("sid") && int.TryParse(queryParameters["sid"], out serviceId) && musicServices.ContainsKey(serviceId))
                    {
                        service = musicServices[serviceId];
                    }
                    else if (uri.StartsWith(string.Format("x-rincon-stream:{0}", RootUDNMinusUUID)))
                    {
                        service = "Line-In";
                    }
                    else if (uri.StartsWith(string.Format("x-sonos-htastream:{0}", RootUDNMinusUUID)))
                    {
                        service = "TV input";
                    }

                    // A new Tiid marks a new Pandora track, so the rating shown for the previous
                    // track is cleared.
                    if (service == "Pandora")
                    {
                        string radioShowMd = _currentTrackMetaData.Tiid;

                        if (radioShowMd != _pandoraTrackToken)
                        {
                            _pandoraTrackToken = radioShowMd;
                            Feedback = string.Empty;
                        }
                    }
                    Source = service;
                }
                // For radio streams, the show text up to its last comma becomes the creator, so
                // "Morning Show,p123" gives "Morning Show". The stream content becomes the album,
                // and the title comes from the transport metadata.
                if (!string.IsNullOrEmpty(_currentTrackMetaData.RadioShowMd) || !string.IsNullOrEmpty(_currentTrackMetaData.StreamContent))
                {
                    string title1 = string.Empty;
                    int index = (_currentTrackMetaData.RadioShowMd ?? string.Empty).LastIndexOf(',');

                    if (index > -1)
                    {
                        title1 = _currentTrackMetaData.RadioShowMd.Substring(0, index);
                    }
                    else
                    {
                        title1 = _currentTrackMetaData.RadioShowMd ?? string.Empty;
                    }
                    album = _currentTrackMetaData.StreamContent;
                    creator = title1;
                    title = TuneInRadioTitle;
                }
                else
                {
                    album = _currentTrackMetaData.Album != null ? _currentTrackMetaData.Album : string.Empty;
                    creator = _currentTrackMetaData.Creator != null ? _currentTrackMetaData.Creator : string.Empty;
                    title = _currentTrackMetaData.Title;

                    if (string.IsNullOrWhiteSpace(title))
                    {
                        title = TuneInRadioTitle;
                    }
                }
                albumArt = GetAbsoluteAlbumArtUri(_currentTrackMetaData.AlbumArtUri);
            }
            else
            {
                album = string.Empty;
                albumArt = string.Empty;
                creator = string.Empty;
                title = string.Empty;
                _pandoraTrackToken = string.Empty;
            }

            // Titles containing "sonosapi" in any letter case are hidden, and a null title becomes
            // empty before it is trimmed.
            if (title == null || title.ToLower().Contains("sonosapi"))
            {
                title = string.Empty;
            }

            CurrentTrackAlbum = album;
            CurrentTrackAlbumArtUri = albumArt;
            CurrentTrackCreator = creator;
            CurrentTrackTitle = title?.Trim();
        }

        /// <summary>
        /// UDN of the player whose transport this one follows: another player's when this one is
        /// joined to its group, otherwise its own.
        /// </summary>
        public string ManagingUdn { get; private set; }

        /// <summary>
        /// Raised only when ManagingUdn actually changes, not on every transport URI update.
        /// </summary>
        public event EventHandler ManagingUdnChanged;

        protected override void OnAVTransportURIUpdated()
        {
            base.OnAVTransportURIUpdated();

            string managingUdn;

            // A transport URI of "x-rincon:ABC" means this player follows ABC, which gives
            // "uuid:ABC"; the nine skipped characters are that prefix. Any other URI, or none,
            // points back to this player's own id.
            if (AVTransportURI != null && AVTransportURI.ToLower().StartsWith("x-rincon:"))
            {
                managingUdn = "uuid:" + AVTransportURI.Substring(9);
            }
            else
            {
                managingUdn = "uuid:" + RootUDNMinusUUID;
            }

            if (ManagingUdn != managingUdn)
            {
                ManagingUdn = managingUdn;

                ManagingUdnChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The transport metadata title feeds the title fallbacks, so the track information is
        /// rebuilt with it.
        /// </summary>
        protected override void UpdateAVTransportURIMetaData(Upnp.IMediaObject item)
        {
            TuneInRadioTitle = item?.Title;
            UpdateTrackInformation();
        }

        /// <summary>
        /// Asks the player to leave its group and coordinate a group of its own. InstanceID 0 is
        /// the transport instance used by every action in this class.
        /// </summary>
        public async Task Unjoin(CancellationToken cancellationToken)
        {
            var paramsDictionary = new Dictionary<string, object>();
            paramsDictionary["InstanceID"] = 0;

            await InvokeActionProtected("BecomeCoordinatorOfStandaloneGroup", paramsDictionary, cancellationToken);
        }

        /// <summary>
        /// Points the transport at another player using the x-rincon: prefix, the same form
        /// OnAVTransportURIUpdated reads back into ManagingUdn. The id is appended as given, and
        /// that method adds "uuid:" itself.
        /// </summary>
        public async Task Join(string uuid, CancellationToken cancellationToken)
        {
            var paramsDictionary = new Dictionary<string, object>();
            paramsDictionary["InstanceID"] = 0;
            paramsDictionary["CurrentURI"] = "x-rincon:" + uuid;
            paramsDictionary["CurrentURIMetaData"] = "";

            await InvokeActionProtected("SetAVTransportURI", paramsDictionary, cancellationToken);
        }

        /// <summary>
        /// Rates the current Pandora track and updates Feedback. It throws unless Source is
        /// Pandora, and also when value is not one of the four accepted words.
        /// </summary>
        public async Task SetFeedback(SonosDevice device, string value, CancellationToken cancellationToken)
        {
            if (Source != "Pandora")
            {
                throw new Exception("Feedback is only supported for Pandora Radio");
            }

            // The station token is the unescaped first path segment of the transport URI. The
            // URI's sn query parameter selects the subscribed account by serial number.
            Uri url = new Uri(AVTransportURI);
            var stationToken = Uri.UnescapeDataString(url.Segments[0]);
            var queryParameters = System.Net.HttpUtility.ParseQueryString(url.Query);
            var acount = (await device.GetSubscribedServices(cancellationToken))
                .Where(x => x.Account?.SerialNumber == queryParameters["sn"])
                .FirstOrDefault();

            if (acount == null)
            {
                throw new Exception("Pandora service could not be found");
            }
            // Feedback goes through a Pandora client for that account rather than a UPnP action,
            // and uses the track token captured in UpdateTrackInformation.
            PandoraRadio pandora = await PandoraRadio.GetPandoraDevice(acount.Account);

            switch (value)
            {
                case "like":
                case "thumbs_up":
                    await pandora.AddFeedback(stationToken, _pandoraTrackToken, PandoraSharp.SongRating.love);
                    Feedback = value;
                    break;
                // A dislike also skips to the next track, but only while playing, and leaves
                // Feedback empty.
                case "dislike":
                case "thumbs_down":
                    await pandora.AddFeedback(stationToken, _pandoraTrackToken, PandoraSharp.SongRating.ban);
                    if (CurrentTransportState == "playing")
                    {
                        await Next(cancellationToken);
                    }
                    Feedback = "";
                    break;
                default:
                    throw new Exception("Invalid feedback");
            }
        }

        /// <summary>
        /// Keeps the current Shuffle value and sends the play mode that pairs it with the requested
        /// repeat, reversing UpdatePlayModeVariables; for example, repeat all with shuffle on sends
        /// SHUFFLE. A Shuffle value other than on or off throws before any action is sent.
        /// </summary>
        public override async Task SetRepeat(string value, CancellationToken cancellationToken)
        {
            string shuffle = this.Shuffle;

            switch (value)
            {
                case "all":
                    if (shuffle == "on")
                    {
                        await SetPlayMode("SHUFFLE", cancellationToken);
                    }
                    else if (shuffle == "off")
                    {
                        await SetPlayMode("REPEAT_ALL", cancellationToken);
                    }
                    else
                    {
                        throw new Exception("Unexpected 'shuffle' value");
                    }
                    return;

                case "one":
                    //REPEAT_ONE or SHUFFLE_REPEAT_ONE
                    if (shuffle == "on")
                    {
                        await SetPlayMode("SHUFFLE_REPEAT_ONE", cancellationToken);
                    }
                    else if (shuffle == "off")
                    {
                        await SetPlayMode("REPEAT_ONE", cancellationToken);
                    }
                    else
                    {
                        throw new Exception("Unexpected 'shuffle' value");
                    }
                    return;

                case "off":
                    //NORMAL or SHUFFLE_NOREPEAT
                    if (shuffle == "on")
                    {
                        await SetPlayMode("SHUFFLE_NOREPEAT", cancellationToken);
                    }
                    else if (shuffle == "off")
                    {
                        await SetPlayMode("NORMAL", cancellationToken);
                    }
                    else
                    {
                        throw new Exception("Unexpected 'shuffle' value");
                    }
                    return;
                default:
                    throw new Exception("Invalid 'repeat' value");
            }
        }

        /// <summary>
        /// Uses the same pairing as SetRepeat from the other side: the current Repeat is kept, so
        /// turning shuffle on while repeat is one sends SHUFFLE_REPEAT_ONE.
        /// </summary>
        public override async Task SetShuffle(string value, CancellationToken cancellationToken)
        {
            string repeat = Repeat;

            switch (value)
            {
                case "on":
                    //SHUFFLE_REPEAT_ONE, SHUFFLE_NOREPEAT, or SHUFFLE
                    if (repeat == "all")
                    {
                        await SetPlayMode("SHUFFLE", cancellationToken);
                    }
                    else if (repeat == "one")
                    {
                        await SetPlayMode("SHUFFLE_REPEAT_ONE", cancellationToken);
                    }
                    else if (repeat == "off")
                    {
                        await SetPlayMode("SHUFFLE_NOREPEAT", cancellationToken);
                    }
                    else
                    {
                        throw new Exception("Unexpected 'repeat' value");
                    }
                    return;
                case "off":
                    //NORMAL, REPEAT_ALL, or REPEAT_ONE
                    if (repeat == "all")
                    {
                        await SetPlayMode("REPEAT_ALL", cancellationToken);
                    }
                    else if (repeat == "one")
                    {
                        await SetPlayMode("REPEAT_ONE", cancellationToken);
                    }
                    else if (repeat == "off")
                    {
                        await SetPlayMode("NORMAL", cancellationToken);
                    }
                    else
                    {
                        throw new Exception("Unexpected 'repeat' value");
                    }
                    return;
                default:
                    throw new Exception("Invalid 'shuffle' value");
            }
        }
    }

    internal class SonosMusicServicesService : Net.Upnp.UpnpServiceBase
    {
        public const string ID = "urn:upnp-org:serviceId:MusicServices";

        public SonosMusicServicesService(Net.Upnp.Data.Device device) : base(device, ID)
        {
        }

        /// <summary>
        /// Event properties are not read, so nothing is stored from this service's events.
        /// </summary>
        protected override void ProcessEventProperty(string serviceId, System.Xml.XmlReader reader)
        {

        }

        /// <summary>
        /// Sends the service's id and the account's username, and returns the SessionId output
        /// argument.
        /// </summary>
        public async Task<string> GetSessionId(SonosMusicService service, SonosAccount sonosAccount, CancellationToken cancellationToken)
        {
            var paramsDictionary = new Dictionary<string, object>();
            paramsDictionary["ServiceId"] = service.ServiceID;
            paramsDictionary["Username"] = sonosAccount.Username;

            var result = await InvokeActionProtected("GetSessionId", paramsDictionary, cancellationToken);

            return result["SessionId"];
        }

        /// <summary>
        /// Returns the descriptor list as the raw string from the device, without parsing it.
        /// </summary>
        public async Task<string> GetAvailableServices(CancellationToken cancellationToken)
        {
            var paramsDictionary = new Dictionary<string, object>();

            var result = await InvokeActionProtected("ListAvailableServices", paramsDictionary, cancellationToken);

            return result["AvailableServiceDescriptorList"];
        }
    }
}
