/*
 * Turns one MusicCast tuner status JSON object into flat strings for RDS text, band, AM/FM
 * presets, tuning flags, and a display frequency with its unit. LoadData reads the raw values by
 * JSON path first and then derives the computed fields. Because the derived readers only look at
 * fields already set on this instance, the order of its assignments matters. Each LoadData call
 * overwrites all sixteen properties.
 */
using System;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
    internal class MusicCastTuner
    {
        public string tuner_rds_program_type { get; private set; }
        public string tuner_rds_program_service { get; private set; }
        public string tuner_rds_radio_text_a { get; private set; }
        public string tuner_rds_radio_text_b { get; private set; }
        public string tuner_band { get; private set; }
        public string tuner_auto_scan { get; private set; }
        public string tuner_am_preset { get; private set; }
        public string tuner_am_frequency { get; private set; }
        public string tuner_am_tuned { get; private set; }
        public string tuner_fm_preset { get; private set; }
        public string tuner_fm_frequency { get; private set; }
        public string tuner_fm_tuned { get; private set; }
        public string tuner_fm_audio_mode { get; private set; }
        public string tuner_frequency { get; private set; }
        public string tuner_frequency_unit { get; private set; }
        /// <summary>
        /// Raw fm.freq string as received; tuner_fm_frequency holds the converted value.
        /// </summary>
        public string fm_freq { get; private set; }

        public void LoadData(JObject json)
        {
            this.tuner_rds_program_type = json.EvaluateJsonPath("$.rds.program_type");
            this.tuner_rds_program_service = json.EvaluateJsonPath("$.rds.program_service");
            this.tuner_rds_radio_text_a = json.EvaluateJsonPath("$.rds.radio_text_a");
            this.tuner_rds_radio_text_b = json.EvaluateJsonPath("$.rds.radio_text_b");
            this.tuner_band = json.EvaluateJsonPath("$.band");
            this.tuner_auto_scan = json.EvaluateJsonPath("$.auto_scan");
            this.tuner_am_preset = json.EvaluateJsonPath("$.am.preset");
            this.tuner_am_frequency = json.EvaluateJsonPath("$.am.freq");
            this.tuner_am_tuned = json.EvaluateJsonPath("$.am.tuned");
            this.tuner_fm_preset = json.EvaluateJsonPath("$.fm.preset");
            this.fm_freq = json.EvaluateJsonPath("$.fm.freq");
            this.tuner_fm_tuned = json.EvaluateJsonPath("$.fm.tuned");
            this.tuner_fm_audio_mode = json.EvaluateJsonPath("$.fm.audio_mode");
            // Must come after the fm_freq read, and TunerFrequencyRead below needs both
            // tuner_fm_frequency and tuner_band already set.
            this.tuner_fm_frequency = TunerFmFrequencyRead();
            this.tuner_frequency = TunerFrequencyRead();
            this.tuner_frequency_unit = TunerFrequencyUnitRead();
        }

        /// <summary>
        /// Maps the band to a unit; "dab" and any unknown or null band give an empty string.
        /// </summary>
        internal string TunerFrequencyUnitRead()
        {
            switch (this.tuner_band)
            {
                case "am":
                    return "kHz";
                case "fm":
                    return "MHz";
                case "dab":
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// For "am" and "fm" returns the values already set; for "dab" returns the raw fm_freq
        /// string; any other band gives null.
        /// </summary>
        internal string TunerFrequencyRead()
        {
            switch (this.tuner_band)
            {
                case "am":
                    return this.tuner_am_frequency;
                case "fm":
                    return this.tuner_fm_frequency;
                case "dab":
                    return this.fm_freq;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Divides the raw value by 1000 and rounds to one decimal using the decimal default of
        /// round half to even. For example, "87500" gives "87.5", and "98150" becomes 98.15 and
        /// then "98.2". Text that does not parse as an int leaves result at 0 and yields "0.0". The
        /// F1 format uses the current culture's decimal separator.
        /// </summary>
        private string TunerFmFrequencyRead()
        {
            if (this.fm_freq != null)
            {
                int.TryParse(this.fm_freq, out var result);
                return Math.Round(result / (decimal)1000.0, 1).ToString("F1");
            }
            return null;
        }
    }
}
