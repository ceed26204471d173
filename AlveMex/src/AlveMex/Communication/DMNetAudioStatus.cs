/*
 * Turns one network-audio status XML block into display fields: a seven-line browser view, page
 * counters and now-playing data. LoadData reads the cursor, list position and list size first,
 * because the per-line converters and the page calculation derive everything from those three
 * numbers. Track, album, artist and bitrate are refreshed only while the browser is closed or
 * playback is stopped, so otherwise they keep the values from the previous call. _previousTrack
 * also carries over between calls to detect a track change for album art. SetBaseUri must run
 * before any load that reaches the artwork URL.
 */
using System;
using System.Xml.Linq;
using System.Xml.XPath;

namespace AlveMex.Communication
{
    internal class DMNetAudioStatus
    {
        /// <summary>
        /// Track text recorded by the last call that had album art; compared with the current track
        /// to set network_player_albumart_changed.
        /// </summary>
        private string _previousTrack;

        public DMNetAudioStatus()
        {
        }

        public int network_browser_cursor { get; set; }
        public string network_browser_type { get; set; }
        public string network_browser_isopen { get; set; }
        public string network_browser_line1_text { get; set; }
        public string network_browser_line1_type { get; set; }
        public string network_browser_line2_text { get; set; }
        public string network_browser_line2_type { get; set; }
        public string network_browser_line3_text { get; set; }
        public string network_browser_line3_type { get; set; }
        public string network_browser_line4_text { get; set; }
        public string network_browser_line4_type { get; set; }
        public string network_browser_line5_text { get; set; }
        public string network_browser_line5_type { get; set; }
        public string network_browser_line6_text { get; set; }
        public string network_browser_line6_type { get; set; }
        public string network_browser_line7_text { get; set; }
        public string network_browser_line7_type { get; set; }
        public int network_browser_listmax { get; set; }
        public int network_browser_listposition { get; set; }
        public string network_browser_status { get; set; }
        public string network_browser_pagenumber { get; set; }
        public string network_browser_pagecount { get; set; }
        public int network_browser_layer { get; set; }
        public string network_player_album { get; set; }
        public string network_player_albumart { get; set; }
        public string network_player_albumart_changed { get; set; }
        public string network_player_albumart_url { get; set; }
        public string network_player_artist { get; set; }
        public string network_player_bitrate { get; set; }
        public string network_player_playback { get; set; }
        public string network_player_source { get; set; }
        public string network_player_repeat { get; set; }
        public string network_player_shuffle { get; set; }
        public string network_player_track { get; set; }
        public string network_source { get; set; }
        public string network_title { get; set; }
        public Uri BaseUri { get; private set; }

        public void SetBaseUri(Uri baseUri)
        {
            BaseUri = baseUri;
        }

        /// <summary>
        /// The path is absolute, so it replaces any path in BaseUri and keeps only scheme, host and
        /// port. A null BaseUri makes the Uri constructor throw ArgumentNullException.
        /// </summary>
        internal string GetArtworkUri()
        {
            return new Uri(BaseUri, "/NetAudio/art.asp-jpg").AbsoluteUri;
        }

        public void LoadData(XPathNavigator navigator, string prefix)
        {
            // Takes the id of the text element flagged as the selected line; an id such as "line3"
            // gives cursor 3, and anything that cannot be read that way gives -1.
            this.network_browser_cursor = this.NetworkBrowserCursorConverter(
                navigator.SelectValue(prefix + "/text[starts-with(@flag, 'ds') or starts-with(@flag, 'ps') or starts-with(@flag, 'cps') or starts-with(@flag, 'bs') or starts-with(@flag, 's')]/@id"));

            int listPosition;
            var listPositionText = navigator.SelectValue(prefix + "/listposition/text()");
            // A missing or non-numeric list position becomes 0.
            if (!string.IsNullOrEmpty(listPositionText) && int.TryParse(listPositionText, out listPosition))
                this.network_browser_listposition = listPosition;
            else
                this.network_browser_listposition = 0;

            int listMax;
            var listMaxText = navigator.SelectValue(prefix + "/listmax/text()");
            // A missing or non-numeric list size becomes 0.
            if (!string.IsNullOrEmpty(listMaxText) && int.TryParse(listMaxText, out listMax))
                this.network_browser_listmax = listMax;
            else
                this.network_browser_listmax = 0;

            this.network_browser_type = navigator.SelectValue(prefix + "/type/text()");

            // These converters read the cursor, list position and list max set just above, so
            // those assignments must come first.
            this.network_browser_line1_text = this.NetworkBrowserLineTextConverter(
                navigator.SelectValue(prefix + "/text[@id='line0']/text()"), 0);
            this.network_browser_line1_type = this.NetworkBrowserLineTypeConverter(
                navigator.SelectValue(prefix + "/text[@id='line0']"), 0);

            this.network_browser_line2_text = this.NetworkBrowserLineTextConverter(
                navigator.SelectValue(prefix + "/text[@id='line1']/text()"), 1);
            this.network_browser_line2_type = this.NetworkBrowserLineTypeConverter(
                navigator.SelectValue(prefix + "/text[@id='line1']"), 1);

            this.network_browser_line3_text = this.NetworkBrowserLineTextConverter(
                navigator.SelectValue(prefix + "/text[@id='line2']/text()"), 2);
            this.network_browser_line3_type = this.NetworkBrowserLineTypeConverter(
                navigator.SelectValue(prefix + "/text[@id='line2']"), 2);

            this.network_browser_line4_text = this.NetworkBrowserLineTextConverter(
                navigator.SelectValue(prefix + "/text[@id='line3']/text()"), 3);
            this.network_browser_line4_type = this.NetworkBrowserLineTypeConverter(
                navigator.SelectValue(prefix + "/text[@id='line3']"), 3);

            this.network_browser_line5_text = this.NetworkBrowserLineTextConverter(
                navigator.SelectValue(prefix + "/text[@id='line4']/text()"), 4);
            this.network_browser_line5_type = this.NetworkBrowserLineTypeConverter(
                navigator.SelectValue(prefix + "/text[@id='line4']"), 4);

            this.network_browser_line6_text = this.NetworkBrowserLineTextConverter(
                navigator.SelectValue(prefix + "/text[@id='line5']/text()"), 5);
            this.network_browser_line6_type = this.NetworkBrowserLineTypeConverter(
                navigator.SelectValue(prefix + "/text[@id='line5']"), 5);

            this.network_browser_line7_text = this.NetworkBrowserLineTextConverter(
                navigator.SelectValue(prefix + "/text[@id='line6']/text()"), 6);
            this.network_browser_line7_type = this.NetworkBrowserLineTypeConverter(
                navigator.SelectValue(prefix + "/text[@id='line6']"), 6);

            // Depends on network_browser_type loaded above; only the type "play" counts as closed.
            this.network_browser_isopen = this.NetworkBrowserIsOpenConverter();

            // Also sets network_browser_pagenumber and network_browser_pagecount as a side effect.
            this.network_browser_status = this.NetworkBrowserStatusConverter();

            this.network_player_playback = navigator.SelectValue(prefix + "/playstatus/text()");

            this.network_player_source = navigator.SelectValue(prefix + "/playcontents/text()");

            this.network_player_repeat = navigator.SelectValue(prefix + "/repeat/text()");

            this.network_player_shuffle = navigator.SelectValue(prefix + "/shuffle/text()");

            // The scrid text is split at its dots: for "3.2" the source is "3" and the layer is 2.
            this.network_source = this.NetworkSourceConverter(navigator.SelectValue(prefix + "/text[@id='scrid']/text()"));

            this.network_browser_layer = this.NetworkLayerConverter(navigator.SelectValue(prefix + "/text[@id='scrid']/text()"));

            this.network_title = navigator.SelectValue(prefix + "/text[@id='title']/text()");

            // While the browser is open and playback is not stopped, these fields are left
            // untouched and keep whatever an earlier call loaded.
            if (network_browser_isopen != "true" || network_player_playback == "Stop")
            {
                this.network_player_track = navigator.SelectValue(prefix + "/text[@id='track']/text()");
                this.network_player_album = navigator.SelectValue(prefix + "/text[@id='album']/text()");
                this.network_player_albumart = navigator.SelectValue(prefix + "/text[@id='albart']/text()");

                // Needs BaseUri to be set, otherwise the load throws here.
                this.network_player_albumart_url = this.NetworkPlayerAlbumArtUrlConverter();

                this.network_player_artist = navigator.SelectValue(prefix + "/text[@id='artist']/text()");
                this.network_player_bitrate = navigator.SelectValue(prefix + "/text[@id='bitrate']/text()");
            }

            string thisTrack = this.network_player_track;

            // Flags a change only when art is present and the track differs from the stored one;
            // loading track "A" twice with art gives "true", then "false". Without art, the stored
            // track is not updated.
            if (this.network_player_albumart == "yes")
            {
                if (this._previousTrack != thisTrack)
                {
                    this._previousTrack = thisTrack;
                    this.network_player_albumart_changed = "true";
                }
                else
                {
                    this.network_player_albumart_changed = "false";
                }
            }
            else
            {
                this.network_player_albumart_changed = "false";
            }
        }

        /// <summary>
        /// A line is shown while its list index does not pass the list end. With list position 10,
        /// cursor 2 and list max 12, line index 4 gives 10-2+4 = 12 and is valid, while index 5
        /// gives 13 and is not. A cursor of -1 hides every line.
        /// </summary>
        internal bool IsNetworkBrowserLineValid(int lineIndex)
        {
            try
            {
                var cursor = network_browser_cursor;

                if (cursor != -1)
                {
                    var listPosition = network_browser_listposition;
                    var listMax = network_browser_listmax;

                    if ((listPosition - cursor + lineIndex) > listMax) return false;

                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Expects a five-character id and reads its last character as a digit; any other length,
        /// null, or a non-digit gives -1.
        /// </summary>
        internal int NetworkBrowserCursorConverter(string value)
        {
            if (value != null && value.Length == 5)
            {
                var result = -1;

                if (Int32.TryParse(value.Substring(4, 1), out result))
                    return result;
            }

            return -1;
        }

        /// <summary>
        /// Any type other than "play", including null, reports the browser as open.
        /// </summary>
        internal string NetworkBrowserIsOpenConverter()
        {
            if (network_browser_type == "play")
                return "false";
            else
                return "true";
        }

        /// <summary>
        /// Hidden lines return an empty string, so no old text is shown for them.
        /// </summary>
        internal string NetworkBrowserLineTextConverter(string value, int lineIndex)
        {
            if (IsNetworkBrowserLineValid(lineIndex))
                return value;

            return string.Empty;
        }

        /// <summary>
        /// For a visible line, parses the value as an XML element and maps its flag prefix to a
        /// code: "d" gives "0", "cp" gives "1", "p" gives "2", "b" gives "3", and any other flag or
        /// no flag gives "-1". Hidden lines return "-1" without parsing. A value that is not XML
        /// makes XElement.Parse throw, and nothing here catches it.
        /// </summary>
        internal string NetworkBrowserLineTypeConverter(string value, int lineIndex)
        {
            if (IsNetworkBrowserLineValid(lineIndex))
            {
                var element = XElement.Parse(value);
                var flagElement = element.Attribute("flag");

                if (flagElement != null)
                {
                    value = flagElement.Value;

                    if (value.StartsWith("d"))
                        return "0";
                    else if (value.StartsWith("cp"))
                        return "1";
                    else if (value.StartsWith("p"))
                        return "2";
                    else if (value.StartsWith("b"))
                        return "3";

                    return "-1";
                }

                return "-1";
            }

            return "-1";
        }

        /// <summary>
        /// Splits the list into pages of seven around the visible window and returns "page of
        /// count". With list position 10, cursor 2 and list max 20, the window starts at 8, the 7
        /// entries above it make 1 page, the window ends at 14, and the 6 entries below round up to
        /// 1 page, giving "2 of 3". A cursor of -1 sets both counters to "0" and returns empty
        /// text.
        /// </summary>
        internal string NetworkBrowserStatusConverter()
        {
            try
            {
                var cursor = network_browser_cursor;

                if (cursor != -1)
                {
                    var listMax = network_browser_listmax;

                    // List index of the first visible line.
                    var currentLinemessageIndex = network_browser_listposition - cursor;

                    var currentNumberEntriesTopHalf = currentLinemessageIndex - 1;

                    var currentPagesTopHalf = currentNumberEntriesTopHalf / 7;

                    if ((currentNumberEntriesTopHalf % 7) > 0) currentPagesTopHalf++;

                    // Index of the last of the seven visible lines.
                    var currentLinemessageIndexBottom = currentLinemessageIndex + 6;

                    var currentNumberEntriesBottomHalf = listMax - currentLinemessageIndexBottom;

                    var currentPagesBottomHalf = currentNumberEntriesBottomHalf / 7;

                    if (currentNumberEntriesBottomHalf % 7 > 0) currentPagesBottomHalf++;

                    var pageCount = currentPagesTopHalf + 1 + currentPagesBottomHalf;

                    var pageNumber = currentPagesTopHalf + 1;            

                    network_browser_pagenumber = pageNumber.ToString();
                    network_browser_pagecount = pageCount.ToString();

                    return $"{pageNumber} of {pageCount}";

                }
                else
                {
                    network_browser_pagenumber = "0";
                    network_browser_pagecount = "0";
                    return string.Empty;
                }
            }
            catch
            {
                network_browser_pagenumber = "0";
                network_browser_pagecount = "0";
                return string.Empty;
            }
        }

        internal string NetworkPlayerAlbumArtUrlConverter()
        {
            return GetArtworkUri();
        }

        /// <summary>
        /// Keeps the part before the first dot; a value with no dot is returned whole, and null
        /// throws.
        /// </summary>
        internal string NetworkSourceConverter(string value)
        {
            return value.Split('.')[0];
        }
        /// <summary>
        /// Exactly two parts give the parsed second part, or 0 when it is not an integer; no dot,
        /// or more than one dot, gives 1. For example "3.x" gives 0 and "3" gives 1.
        /// </summary>
        internal int NetworkLayerConverter(string value)
        {
            var networkSource = value.Split('.');
            int networkLayer;
            if (networkSource.Length == 2)
            {
                try
                {
                    networkLayer = int.Parse(networkSource[1]);
                }
                catch
                {
                    networkLayer = 0;
                }
            }
            else
            {
                return 1;
            }
            return networkLayer;
        }
    }
}
