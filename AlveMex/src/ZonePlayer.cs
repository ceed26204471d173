/*
 * Wraps the AV transport service of one player and turns its events into cached state. The
 * overridden hooks receive play modes, media objects and URI changes, and from them keep source,
 * title, station, track and group UUID values, passing results to the base members g, h, i, j, e,
 * f and k. UpdateMetadata rebuilds the metadata from the last stored media object and the last
 * stored title, so either secAoNa overload can refresh it. The async methods send actions the
 * other way: grouping, play mode built from the current shuffle or repeat value, and track ratings
 * through a music service session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Net.Upnp.Data;
using AlveMex.Upnp;

sealed class ZonePlayer : AvTransportService {
    public ZonePlayer(Device device) : base(device) {
    }

    string station;

    public string GetStation() {
        return station;
    }

    void SetStation(string value) {
        station = value;
    }

    string source;

    public string GetSource() {
        return source;
    }

    void SetSource(string value) {
        source = value;
    }

    string title;

    public string GetTitle() {
        return title;
    }

    void SetTitle(string value) {
        title = value;
    }

    public string GetPlayerId() {
        // Drops the first five characters and removes every "_MR". For example, "uuid:ABC_MR"
        // becomes "ABC".
        return GetDeviceUdn().Substring(5).Replace("_MR", string.Empty);
    }

    /// <summary>
    /// Holds the Tiid of the last media object seen for the rated source, and is the track that
    /// SendFeedbackAsync rates. It is reset to empty when metadata is rebuilt without a media
    /// object.
    /// </summary>
    string trackId;

    /// <summary>
    /// Splits one combined mode into two values. For example, "shuffle_repeat_one" gives f("on")
    /// and e("one"), "shuffle" gives on/all, and "shuffle_norepeat" gives on/off. Matching is
    /// case-sensitive, so any unlisted string gives off/off.
    /// </summary>
    protected override void secAoNr(string playMode) {

        k(playMode);

        switch (playMode) {

            case "shuffle":
            case "shuffle_norepeat":
            case "shuffle_repeat_one":

                f("on");

                break;

            default:

                f("off");

                break;
        }

        switch (playMode) {

            case "repeat_all":
            case "shuffle":

                e("all");

                break;

            case "repeat_one":
            case "shuffle_repeat_one":

                e("one");

                break;

            default:

                e("off");

                break;
        }
    }

    /// <summary>
    /// Last media object received, kept so the title-only overload can rebuild metadata without a
    /// new one.
    /// </summary>
    UpnpMediaObject mediaObject;

    protected override void secAoNa(UpnpMediaObject media) {

        mediaObject = media;

        UpdateMetadata();
    }

    /// <summary>
    /// Works in two phases: first it works out the source from ResourceUri, then it picks the
    /// album, art, artist and title and passes them to g, h, i and j. The source is left unchanged
    /// when there is no media object or no resource URI.
    /// </summary>
    private void UpdateMetadata() {

        if (mediaObject != null) {

            if (mediaObject.ResourceUri != null) {

                Dictionary<int, string> serviceNames = DeviceBase3.a();

                string resourceUri = mediaObject.ResourceUri;

                string sourceName = string.Empty;

                int serviceId = -1;

                // The sid value is used only if it parses as an int and is a key of serviceNames.
                // Otherwise the two URI prefixes built from this player's id are tried in order.
                // If none matches, the source is set to the empty string.
                Dictionary<string, string> query = UrlUtilities.ParseQueryString(UrlUtilities.GetQueryString(resourceUri));

                if (query != null
                    && query.ContainsKey("sid")
                    && int.TryParse(query["sid"], out serviceId)
                    && serviceNames.ContainsKey(serviceId)) {

                    sourceName = serviceNames[serviceId];
                }
                else if (resourceUri.StartsWith(string.Format("x-rincon-stream:{0}", GetPlayerId()))) {

                    sourceName = "Line-In";
                }
                else if (resourceUri.StartsWith(string.Format("x-sonos-htastream:{0}", GetPlayerId()))) {

                    sourceName = "TV input";
                }

                // The station is cleared only when the track id changes. This lets a value set by
                // SendFeedbackAsync survive repeated events for the same track.
                if (sourceName == "Pandora") {

                    string currentTrackId = mediaObject.Tiid;

                    if (currentTrackId != trackId) {

                        trackId = currentTrackId;

                        SetStation(string.Empty);
                    }
                }

                SetSource(sourceName);
            }
        }

        string mediaTitle;
        string album;
        string albumArt;
        string artist;

        if (mediaObject != null) {

            // Radio branch: the artist is the text before the last comma of RadioShowMd. For
            // example, "Morning,p1" gives "Morning", and with no comma the whole string is used.
            // The title comes from the title stored by the IMediaObject overload.
            if (!string.IsNullOrEmpty(mediaObject.RadioShowMd)
                || !string.IsNullOrEmpty(mediaObject.StreamContent)) {

                string radioShow = string.Empty;

                int separatorIndex = mediaObject.RadioShowMd?.LastIndexOf(',') ?? -1;

                if (separatorIndex > -1)
                    radioShow = mediaObject.RadioShowMd.Substring(0, separatorIndex);
                else
                    radioShow = mediaObject.RadioShowMd ?? string.Empty;

                album = mediaObject.StreamContent;
                artist = radioShow;
                mediaTitle = GetTitle();
            }
            else {

                // Null album or creator becomes empty, and a blank title falls back to the stored
                // title.
                album = mediaObject.Album != null ? mediaObject.Album : string.Empty;
                artist = mediaObject.Creator != null ? mediaObject.Creator : string.Empty;
                mediaTitle = mediaObject.Title;

                if (string.IsNullOrWhiteSpace(mediaTitle))
                    mediaTitle = GetTitle();
            }

            albumArt = hix(mediaObject.AlbumArtUri);
        }
        else {

            // With no media object everything is blanked. Clearing trackId makes the next Tiid
            // count as a change.
            album = string.Empty;
            albumArt = string.Empty;
            artist = string.Empty;
            mediaTitle = string.Empty;

            trackId = string.Empty;
        }

        // The null check is needed because both the stored title and Title can be null. ToLower
        // makes the marker match case-insensitive.
        if (mediaTitle == null || mediaTitle.ToLower().Contains("sonosapi"))
            mediaTitle = string.Empty;

        g(album);
        h(albumArt);
        i(artist);
        j(mediaTitle?.Trim());
    }

    string uuid;

    public string GetUuid() {
        return uuid;
    }

    void SetUuid(string value) {
        uuid = value;
    }

    EventHandler uuidChanged;

    /// <summary>
    /// Lock-free add: the loop combines against the value it read and retries whenever another
    /// thread swapped the field in between, so no handler is lost.
    /// </summary>
    public void AddUuidChanged(EventHandler handler) {

        EventHandler previous;

        EventHandler current = uuidChanged;

        do {

            previous = current;

            EventHandler combined = (EventHandler)Delegate.Combine(previous, handler);

            current = Interlocked.CompareExchange(ref uuidChanged, combined, previous);

        } while (current != previous);
    }

    /// <summary>
    /// Same retry loop as AddUuidChanged, with Delegate.Remove in place of Combine.
    /// </summary>
    public void RemoveUuidChanged(EventHandler handler) {

        EventHandler previous;

        EventHandler current = uuidChanged;

        do {

            previous = current;

            EventHandler remaining = (EventHandler)Delegate.Remove(previous, handler);

            current = Interlocked.CompareExchange(ref uuidChanged, remaining, previous);

        } while (current != previous);
    }

    /// <summary>
    /// base.secAoNa runs first, then the group UUID is recomputed. If c() starts with "x-rincon:"
    /// in any case, the text after those 9 characters is used; otherwise this player's own id. For
    /// example, "x-rincon:ABC" gives "uuid:ABC". Subscribers are notified only when the value
    /// actually changes.
    /// </summary>
    protected override void secAoNa() {

        base.secAoNa();

        string newUuid;

        if (base.c() != null
            && base.c().ToLower().StartsWith("x-rincon:")) {

            newUuid = "uuid:" + base.c().Substring(9);
        }
        else {

            newUuid = "uuid:" + GetPlayerId();
        }

        if (GetUuid() != newUuid) {

            SetUuid(newUuid);

            uuidChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Stores the title even when it is null, then rebuilds the metadata from the last media
    /// object.
    /// </summary>
    protected override void secAoNa(IMediaObject media) {

        SetTitle(media?.Title);

        UpdateMetadata();
    }

    async public Task BecomeStandaloneGroupAsync(CancellationToken token) {

        var arguments = new Dictionary<string, object> {

            { "InstanceID", 0 }
        };

        await InvokeActionAsync("BecomeCoordinatorOfStandaloneGroup", arguments, token);
    }

    /// <summary>
    /// Prefixes the target with "x-rincon:", the same prefix the parameterless secAoNa parses.
    /// After joining, that method derives "uuid:" followed by the given uri.
    /// </summary>
    async public Task JoinGroupAsync(string uri, CancellationToken token) {

        var arguments = new Dictionary<string, object> {

            { "InstanceID", 0 },
            { "CurrentURI", string.Concat("x-rincon:", uri) },
            { "CurrentURIMetaData", "" }
        };

        await InvokeActionAsync("SetAVTransportURI", arguments, token);
    }

    /// <summary>
    /// Needs the current source to match the rated source. c() must parse as an absolute Uri, and
    /// its first path segment, unescaped, is the station id. The service is the first one whose
    /// hku().a() equals the query's "sn" value; a query without that key makes the dictionary
    /// indexer throw.
    /// </summary>
    async public Task SendFeedbackAsync(DeviceHost host, string feedbackType, CancellationToken token) {

        if (GetSource() != "Pandora")
            throw new Exception("Feedback is only supported for Pandora Radio");

        var currentUri = new Uri(c());
        var stationId = Uri.UnescapeDataString(currentUri.Segments[0]);
        var query = UrlUtilities.ParseQueryString(currentUri.Query);

        var service = (await host.gnj(token))
            .Where(candidate => candidate.hku()?.a() == query["sn"])
            .FirstOrDefault();

        if (service == null)
            throw new Exception("Pandora service could not be found");

        MusicServiceSession session = await MusicServiceSession.a(service.hku());

        // Positive feedback sends love and stores the feedback type as the station. Negative
        // feedback sends ban, awaits hjf only while l() is "playing", and then clears the station.
        // Any other string throws.
        switch (feedbackType) {

            case "like":
            case "thumbs_up":

                await session.a(stationId, trackId, RatingKind.love);

                SetStation(feedbackType);

                break;

            case "dislike":
            case "thumbs_down":

                await session.a(stationId, trackId, RatingKind.ban);

                if (l() == "playing") {

                    await hjf(token);
                }

                SetStation(string.Empty);

                break;

            default:
                throw new Exception("Invalid feedback");
        }
    }

    /// <summary>
    /// Builds the play mode from the requested repeat value and the current shuffle value read from
    /// f(). For example, "one" with shuffle "on" sends "SHUFFLE_REPEAT_ONE", and "off" with shuffle
    /// "off" sends "NORMAL". A shuffle value other than on or off throws.
    /// </summary>
    async public override Task secAoNb(string repeatMode, CancellationToken token) {

        string shuffle = f();

        switch (repeatMode) {

            case "one": {

                    if (shuffle == "on")
                        await h("SHUFFLE_REPEAT_ONE", token);
                    else if (shuffle == "off")
                        await h("REPEAT_ONE", token);
                    else
                        throw new Exception("Unexpected 'shuffle' value");

                    break;
                }

            case "all": {

                    if (shuffle == "on")
                        await h("SHUFFLE", token);
                    else if (shuffle == "off")
                        await h("REPEAT_ALL", token);
                    else
                        throw new Exception("Unexpected 'shuffle' value");

                    break;
                }

            case "off": {

                    if (shuffle == "on")
                        await h("SHUFFLE_NOREPEAT", token);
                    else if (shuffle == "off")
                        await h("NORMAL", token);
                    else
                        throw new Exception("Unexpected 'shuffle' value");

                    break;
                }

            default:

                throw new Exception("Invalid 'repeat' value");
        }
    }

    /// <summary>
    /// Mirror of secAoNb: the requested shuffle value is paired with the repeat value read from
    /// e(). For example, "on" with repeat "all" sends "SHUFFLE". An unknown repeat value throws.
    /// </summary>
    async public override Task secAoNc(string shuffleMode, CancellationToken token) {

        string repeat = String.Empty;

        repeat = e();

        switch (shuffleMode) {

            case "on": {

                    if (repeat == "all")
                        await h("SHUFFLE", token);
                    else if (repeat == "one")
                        await h("SHUFFLE_REPEAT_ONE", token);
                    else if (repeat == "off")
                        await h("SHUFFLE_NOREPEAT", token);
                    else
                        throw new Exception("Unexpected 'repeat' value");

                    break;
                }

            case "off": {

                    if (repeat == "all")
                        await h("REPEAT_ALL", token);
                    else if (repeat == "one")
                        await h("REPEAT_ONE", token);
                    else if (repeat == "off")
                        await h("NORMAL", token);
                    else
                        throw new Exception("Unexpected 'repeat' value");

                    break;
                }

            default:

                throw new Exception("Invalid 'shuffle' value");
        }
    }
}
