/*
 * Holds one snapshot of HD radio tuner status, read from a status XML document by XPath under a
 * prefix supplied by the caller. LoadData overwrites every property on each call and converts a
 * few raw values into display forms; the multicast converter reads the station name already
 * stored, so the load order matters.
 */
using System.Xml.XPath;

namespace AlveMex.Communication
{
    internal class DMHDRadioStatus
    {
        public DMHDRadioStatus()
        {
        }

        public string hdradio_album { get; set; }
        public string hdradio_artist { get; set; }
        public string hdradio_band { get; set; }
        public string hdradio_frequency_unit { get; set; }
        public string hdradio_frequency { get; set; }
        public string hdradio_genre { get; set; }
        public string hdradio_mode { get; set; }
        public string hdradio_multicastchannel { get; set; }
        public string hdradio_programtype { get; set; }
        public string hdradio_signallevel { get; set; }
        public string hdradio_stationname { get; set; }
        public string hdradio_title { get; set; }

        public void LoadData(XPathNavigator navigator, string prefix)
        {
            this.hdradio_album = navigator.SelectValue(prefix + "/album/text()");
            this.hdradio_artist = navigator.SelectValue(prefix + "/artist/text()");
            this.hdradio_band = navigator.SelectValue(prefix + "/band/text()");


            // The band is read a second time and mapped to its frequency unit, so "AM" gives "kHz"
            // and "FM" gives "MHz", while the raw band stays in hdradio_band.
            this.hdradio_frequency_unit = this.TunerFrequencyUnitConverter(navigator.SelectValue(prefix + "/band/text()"));

            this.hdradio_frequency = navigator.SelectValue(prefix + "/frequency/text()");
            this.hdradio_genre = navigator.SelectValue(prefix + "/genre/text()");
            this.hdradio_mode = this.TunerModeConverter(navigator.SelectValue(prefix + "/automanual/text()"));

            this.hdradio_programtype = navigator.SelectValue(prefix + "/programtype/text()");
            this.hdradio_signallevel = navigator.SelectValue(prefix + "/signallevel/text()");
            this.hdradio_stationname = navigator.SelectValue(prefix + "/stationname/text()");
            this.hdradio_title = navigator.SelectValue(prefix + "/title/text()");

            // Must stay after the station name is loaded, since the converter checks
            // hdradio_stationname.
            this.hdradio_multicastchannel = this.HdMulticastChannelConverter(
                navigator.SelectValue(prefix + "/multicastchannel/text()"));
        }

        /// <summary>
        /// Prefixes the channel with "HD" only when a station name is present: channel "2" with a
        /// station name gives "HD2", and with no station name the result is empty.
        /// </summary>
        internal string HdMulticastChannelConverter(string value)
        {
            if (!string.IsNullOrWhiteSpace(this.hdradio_stationname))
                return string.Format("HD{0}", value);

            return string.Empty;
        }

        internal string TunerFrequencyUnitConverter(string value)
        {
            if (value == "AM")
                return "kHz";

            if (value == "FM")
                return "MHz";

            return value;
        }

        /// <summary>
        /// Rewrites the two short mode codes into their longer spellings; any other value,
        /// including null, passes through unchanged.
        /// </summary>
        internal string TunerModeConverter(string value)
        {
            if (value == "ANMANU")
                return "ANAMANU";

            if (value == "ANAUTO")
                return "ANAAUTO";

            return value;
        }
    }
}
