/*
 * Holds the tuner's band, frequency unit, frequency and mode, read by XPath under a prefix
 * supplied by the caller; each LoadData call overwrites all four properties.
 */
using System.Xml.XPath;

namespace AlveMex.Communication
{
    internal class DMTunerStatus
    {
        public DMTunerStatus()
        {
        }

        public string tuner_band { get; set; }
        public string tuner_frequency_unit { get; set; }
        public string tuner_frequency { get; set; }
        public string tuner_mode { get; set; }

        public void LoadData(XPathNavigator navigator, string prefix)
        {
            this.tuner_band = navigator.SelectValue(prefix + "/band/text()");

            // Reads the band again to derive the unit: "AM" gives "kHz", "FM" gives "MHz", and any
            // other band passes through as its own unit.
            this.tuner_frequency_unit = this.TunerFrequencyUnitConverter(
                navigator.SelectValue(prefix + "/band/text()"));

            this.tuner_frequency = navigator.SelectValue(prefix + "/frequency/text()");
            this.tuner_mode = this.TunerModeConverter(navigator.SelectValue(prefix + "/automanual/text()"));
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
        /// Only the two short mode codes are rewritten; any other value passes through unchanged.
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
