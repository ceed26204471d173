/*
 * Holds what a Yamaha receiver reports as playing on its current network or USB source, parsed
 * from XML. LoadData finds the source's Play_Info under the root and reads either the legacy
 * layout (Status, Title) or the newer one (Feature_Availability, Playback_Info, Album_ART,
 * Feedback, Meta_Info). Both paths hand their metadata element to ParseNetAudioMetaData, which
 * fills artist, album, song and station. SetBaseUri must be called before a newer-layout load that
 * has a relative art URL, because the URL converter reads BaseUri.
 */
using System;
using System.Xml.Linq;

namespace AlveMex.Communication
{
    internal class YamahaNetUsbPlayInfo
    {
        public string net_audio_status { get; private set; }
        public string net_audio_playback { get; private set; }
        public string net_audio_repeat { get; private set; }
        public string net_audio_shuffle { get; private set; }
        public string net_audio_artist { get; private set; }
        public string net_audio_album { get; private set; }
        public string net_audio_song { get; private set; }
        public string net_audio_station { get; private set; }
        public string net_audio_albumart_url { get; private set; }
        public string net_audio_feedback { get; private set; }
        public string net_audio_source { get; private set; }
        public Uri BaseUri { get; private set; }

        public void SetBaseUri(Uri baseUri)
        {
            this.BaseUri = baseUri;
        }

        /// <summary>
        /// Clears only the track fields and sets playback to "Stop"; repeat, shuffle, status and
        /// feedback keep their last values.
        /// </summary>
        public void Reset()
        {
            this.net_audio_artist = string.Empty;
            this.net_audio_album = string.Empty;
            this.net_audio_song = string.Empty;
            this.net_audio_station = string.Empty;
            this.net_audio_albumart_url = string.Empty;
            this.net_audio_source = string.Empty;
            this.net_audio_playback = "Stop";
        }

        /// <summary>
        /// The root must contain an element named by currentNetUsbSource, because Element is called
        /// on it without a null check. Play_Info and everything below it may be absent, and then
        /// the properties read from it become null.
        /// </summary>
        public void LoadData(string data, string currentNetUsbSource, bool isLegacy)
        {
            var document = XDocument.Parse(data);
            var playInfo = document.Root.Element(currentNetUsbSource).Element("Play_Info");
            var playMode = playInfo?.Element("Play_Mode");

            this.net_audio_repeat = playMode?.Element("Repeat")?.Value;
            this.net_audio_shuffle = playMode?.Element("Shuffle")?.Value;

            if (isLegacy)
            {
                // In the legacy layout, single-track repeat arrives as "Single" and is stored as
                // "One".
                if (this.net_audio_repeat == "Single")
                {
                    this.net_audio_repeat = "One";
                }
                this.net_audio_playback = playInfo?.Element("Status")?.Value;
                this.net_audio_source = currentNetUsbSource;
                ParseNetAudioMetaData(playInfo?.Element("Title"));
            }
            else
            {
                // Only the newer layout sets status, album art and feedback; a legacy load leaves
                // them as they were.
                this.net_audio_status = playInfo?.Element("Feature_Availability")?.Value;
                this.net_audio_playback = playInfo?.Element("Playback_Info")?.Value;
                this.net_audio_albumart_url = NetusbAlbumartUrlConverter(playInfo?.Element("Album_ART")?.Element("URL")?.Value);
                this.net_audio_feedback = playInfo?.Element("Feedback")?.Value;
                this.net_audio_source = currentNetUsbSource;
                ParseNetAudioMetaData(playInfo?.Element("Meta_Info"));
            }
        }

        /// <summary>
        /// Reads only direct child elements. When names repeat, or when both Ch_Name and Station
        /// (or Track and Song) appear, the last one wins. A null element leaves all four fields
        /// empty.
        /// </summary>
        private void ParseNetAudioMetaData(XElement metaInfo)
        {
            var album = string.Empty;
            var artist = string.Empty;
            var song = string.Empty;
            var station = string.Empty;
            if (metaInfo != null)
            {
                foreach (var element in metaInfo.Elements())
                {
                    var name = element.Name.LocalName;
                    var value = element.Value;
                        switch (name)
                        {
                            case "Ch_Name":
                            case "Station":
                                // XElement.Value is already entity-decoded, so this undoes a
                                // second level of escaping.
                                station = value?.Replace("&amp;", "&");
                                break;
                            case "Artist":
                                artist = value?.Replace("&amp;", "&");
                                break;
                            case "Album":
                                album = value?.Replace("&amp;", "&");
                                break;
                            case "Track":
                            case "Song":
                                song = value?.Replace("&amp;", "&");
                                break;
                            default:
                                break;
                        }
                }
            }

            // With no artist, the song is split at the last " by ": "Stand by Me by Ben E. King"
            // gives song "Stand by Me" and artist "Ben E. King".
            if (artist == string.Empty)
            {
                var index = song.LastIndexOf(" by ");
                if (index > -1)
                {
                    string name = song;
                    song = name.Substring(0, index);
                    artist = name.Substring(index + 4, name.Length - (index + 4));
                }
            }

            // Runs after the artist split, so "Song by Radio X / Artist" ends as song "Song",
            // station "Radio X" and artist "Artist".
            if (station == string.Empty)
            {
                var index = artist.LastIndexOf(" / ");
                if (index > -1)
                {
                    string name = artist;
                    station = name.Substring(0, index);
                    artist = name.Substring(index + 3, name.Length - (index + 3));
                }
            }

            this.net_audio_album = album;
            this.net_audio_artist = artist;
            this.net_audio_song = song;
            this.net_audio_station = station;
        }

        /// <summary>
        /// Joins the base URI, with its trailing slash removed, to a relative path such as
        /// "/art.jpg". Empty input, values starting with "http", and names ending in YMF in any
        /// case all return an empty string, not the input.
        /// </summary>
        internal string NetusbAlbumartUrlConverter(string value)
        {
            if (!string.IsNullOrEmpty(value) && !value.StartsWith("http") && !value.ToUpper().EndsWith("YMF"))
            {
                return this.BaseUri.AbsoluteUri.TrimEnd('/') + value;
            }

            return string.Empty;
        }
    }
}
