/*
 * Parses an XML status reply for one tuner source and copies its fields into string properties
 * that only LoadData and SetMaxProgramNumber can set. LoadData reads one of two layouts. The
 * legacy one keeps most values directly under Play_Info. The newer one nests values under Current,
 * Preset_Sel and Meta_Info. Frequency formatting depends on tuner_frequency_unit, so the unit is
 * always assigned first. Properties are never cleared between calls, so any field a given path
 * skips keeps its value from an earlier call.
 */
using System;
using System.Xml.Linq;

namespace AlveMex.Communication
{
    /// <summary>
    /// Tuner state read from either the legacy or the newer reply layout; HD Radio program data is
    /// read only when the caller says the device has it.
    /// </summary>
    internal class YamahaTunerPlayInfo
    {
        public string tuner_frequency_unit { get; private set; }
        public string tuner_frequency { get; private set; }
        public string tuner_audio_mode { get; private set; }
        public string tuner_preset { get; private set; }
        public string tuner_band { get; private set; }
        public string tuner_station { get; private set; }
        public string tuner_max_program_number { get; private set; }
        public string tuner_program_number { get; private set; }
        public string tuner_category { get; private set; }
        public string tuner_title { get; private set; }
        public string tuner_artist { get; private set; }
        public string tuner_album { get; private set; }
        public string tuner_rds_ct { get; private set; }
        public string tuner_rds_eon { get; private set; }
        public string tuner_rds_ps { get; private set; }
        public string tuner_rds_pty { get; private set; }
        public string tuner_rds_rt_a { get; private set; }
        public string tuner_rds_rt_b { get; private set; }

        public void LoadData(string tunerSource, string data, bool hasHdRadio, bool useLegacy)
        {
            // XDocument.Parse throws on malformed XML. If the root has no child named tunerSource,
            // playInfo and tuning are null and every read below yields null.
            var document = XDocument.Parse(data);
            var playInfo = document.Root.Element(tunerSource)?.Element("Play_Info");
            var tuning = playInfo?.Element("Tuning");

            // The legacy path never assigns category, clock time, EON, program service or radio
            // text, so those keep whatever an earlier newer-layout reply stored.
            if (useLegacy)
            {
                // The unit must be set before TunerFrequencyRead, which decides the scaling from
                // it.
                var freq = tuning?.Element("Freq");
                this.tuner_frequency_unit = freq?.Element("Unit")?.Value;
                this.tuner_frequency = TunerFrequencyRead(freq?.Element("Val")?.Value);
                this.tuner_audio_mode = playInfo?.Element("Stereo_Mono")?.Value;
                this.tuner_preset = playInfo?.Element("Preset")?.Value;
                this.tuner_band = tuning?.Element("Band")?.Value;
                this.tuner_station = playInfo?.Element("Station_Name")?.Value;
                // Program numbers not starting with "HD" are blanked here, e.g. "HD2" stays as it
                // is but "2" becomes empty.
                this.tuner_program_number = TunerProgramNumberRead(playInfo?.Element("Pgm_Number")?.Value);
                this.tuner_title = playInfo?.Element("Title")?.Value;
                this.tuner_artist = playInfo?.Element("Artist")?.Value;
                this.tuner_album = playInfo?.Element("Album")?.Value;
                this.tuner_rds_pty = playInfo?.Element("Pgm_Type")?.Value;

                // When hasHdRadio is false, tuner_max_program_number is left as it was (null on a
                // fresh instance), in both layouts.
                if (hasHdRadio)
                {
                    SetMaxProgramNumber(playInfo?.Element("Available_Pgm_Number"));
                }
            }
            else
            {
                // The newer layout nests the current frequency one level deeper under
                // Freq/Current, and its unit sits beside Val there.
                var freq = tuning?.Element("Freq")?.Element("Current");
                this.tuner_frequency_unit = freq?.Element("Unit")?.Value;
                this.tuner_frequency = TunerFrequencyRead(freq?.Element("Val")?.Value);
                this.tuner_audio_mode = playInfo?.Element("Audio_Mode")?.Element("Current")?.Value;
                this.tuner_preset = playInfo?.Element("Preset")?.Element("Preset_Sel")?.Value;
                this.tuner_band = tuning?.Element("Band")?.Value;
                var meta = playInfo?.Element("Meta_Info");
                // Without Meta_Info the station and RDS fields keep their previous values.
                if (meta != null)
                {
                    this.tuner_station = meta?.Element("Station")?.Value;
                    this.tuner_program_number = TunerProgramNumberRead(meta?.Element("Program_Number")?.Value);
                    this.tuner_category = meta?.Element("Category")?.Value;
                    this.tuner_title = meta?.Element("Title")?.Value;
                    this.tuner_artist = meta?.Element("Artist")?.Value;
                    this.tuner_album = meta?.Element("Album")?.Value;
                    this.tuner_rds_ct = meta?.Element("Clock_Time")?.Value;
                    this.tuner_rds_eon = meta?.Element("EON")?.Value;
                    this.tuner_rds_ps = meta?.Element("Program_Service")?.Value;
                    this.tuner_rds_pty = meta?.Element("Program_Type")?.Value;
                    this.tuner_rds_rt_a = meta?.Element("Radio_Text_A")?.Value;
                    this.tuner_rds_rt_b = meta?.Element("Radio_Text_B")?.Value;
                }

                if (hasHdRadio)
                {
                    SetMaxProgramNumber(playInfo?.Element("Signal_Info")?.Element("Available_Program_Number"));
                }
            }
        }

        /// <summary>
        /// Reports the highest "HD_n" child marked "Available", or "0" if none; a non-numeric
        /// suffix makes int.Parse throw.
        /// </summary>
        private void SetMaxProgramNumber(XElement availableProgramNumber)
        {
            // Starting at 0 makes the result "0" when the element is null or no child is marked
            // Available.
            var maxProgramNumber = 0;

            if (availableProgramNumber != null)
            {
                foreach (var element in availableProgramNumber.Elements())
                {
                    var name = element.Name.LocalName;
                    var value = element.Value;

                    // Both the name prefix and the "Available" value must match exactly, case
                    // included. For example, HD_1=Available, HD_2=Unavailable and HD_3=Available
                    // give 3.
                    if (name.StartsWith("HD_") && value == "Available")
                    {
                        // Replace strips the prefix, so "HD_12" becomes "12" and parses to 12.
                        var programNumber = int.Parse(name.Replace("HD_", ""));
                        if (programNumber > maxProgramNumber)
                        {
                            maxProgramNumber = programNumber;
                        }
                    }
                }
            }

            this.tuner_max_program_number = maxProgramNumber.ToString();
        }

        /// <summary>
        /// MHz values arrive in hundredths, e.g. "8750" gives "87.50"; an unparsable value shows
        /// "0.00". Other units pass through unchanged.
        /// </summary>
        internal string TunerFrequencyRead(string freq)
        {
            // The unit check is exact and case-sensitive. Any other unit, or a null unit, returns
            // freq unchanged.
            if (this.tuner_frequency_unit == "MHz")
            {
                if (freq != null)
                {
                    int.TryParse(freq, out var freqI);
                    // Decimal division keeps the result exact, e.g. "10110" gives 101.1, formatted
                    // as "101.10". The "F2" format uses the current culture's decimal separator.
                    return Math.Round(freqI / (decimal)100.0, 2).ToString("F2");
                }
            }
            return freq;
        }

        /// <summary>
        /// Non-null values not starting with "HD" become empty; null stays null.
        /// </summary>
        internal string TunerProgramNumberRead(string value)
        {
            // An empty string does not start with "HD", so it stays empty. Only null and
            // "HD"-prefixed values pass through unchanged.
            return value != null && !value.StartsWith("HD") ? string.Empty : value;
        }
    }
}
