/*
 * Holds a radio's state read from a JSON object. LoadFromJson copies the RDS text, band, AM and FM
 * fields, then derives a formatted FM frequency, the frequency for the current band and its unit.
 * The getters only return stored values, all null until LoadFromJson runs.
 */
using System;
using Newtonsoft.Json.Linq;

sealed class RadioState {
	string programType;
	string programService;
	string radioTextA;
	string radioTextB;
	string band;
	string autoScan;
	string amPreset;
	string amFrequency;
	string amTuned;
	string fmPreset;
	string fmFrequencyText;
	string fmTuned;
	string fmAudioMode;
	string currentFrequency;
	string frequencyUnit;
	string fmFrequencyRaw;

	public string GetProgramType() => programType;
	public string GetProgramService() => programService;
	public string GetRadioTextA() => radioTextA;
	public string GetRadioTextB() => radioTextB;
	public string GetBand() => band;
	public string GetAutoScan() => autoScan;
	public string GetAmPreset() => amPreset;
	public string GetAmFrequency() => amFrequency;
	public string GetAmTuned() => amTuned;
	public string GetFmPreset() => fmPreset;
	public string GetFmFrequencyText() => fmFrequencyText;
	public string GetFmTuned() => fmTuned;
	public string GetFmAudioMode() => fmAudioMode;
	public string GetCurrentFrequency() => currentFrequency;
	public string GetFrequencyUnit() => frequencyUnit;
	public string GetFmFrequencyRaw() => fmFrequencyRaw;

	/// <summary>
	/// A path missing from the JSON makes SelectToken return null, so that field becomes null.
	/// </summary>
	public void LoadFromJson(JObject json) {
		programType = (string)json.SelectToken("$.rds.program_type");
		programService = (string)json.SelectToken("$.rds.program_service");
		radioTextA = (string)json.SelectToken("$.rds.radio_text_a");
		radioTextB = (string)json.SelectToken("$.rds.radio_text_b");
		band = (string)json.SelectToken("$.band");
		autoScan = (string)json.SelectToken("$.auto_scan");
		amPreset = (string)json.SelectToken("$.am.preset");
		amFrequency = (string)json.SelectToken("$.am.freq");
		amTuned = (string)json.SelectToken("$.am.tuned");
		fmPreset = (string)json.SelectToken("$.fm.preset");
		fmFrequencyRaw = (string)json.SelectToken("$.fm.freq");
		fmTuned = (string)json.SelectToken("$.fm.tuned");
		fmAudioMode = (string)json.SelectToken("$.fm.audio_mode");
		// Order matters: FrequencyForBand reads fmFrequencyText, so the FM text must be formatted
		// first.
		fmFrequencyText = FormatFmFrequency();
		currentFrequency = FrequencyForBand();
		frequencyUnit = UnitForBand();
	}

	/// <summary>
	/// An unknown or null band gives an empty unit, while FrequencyForBand gives null for it.
	/// </summary>
	internal string UnitForBand() {
		switch (band) {
			case "am":
				return "kHz";
			case "fm":
				return "MHz";
			case "dab":
				return "";
			default:
				return "";
		}
	}

	internal string FrequencyForBand() {
		switch (band) {
			case "am":
				return amFrequency;
			case "fm":
				return fmFrequencyText;
			case "dab":
				return fmFrequencyRaw;
			default:
				return null;
		}
	}

	string FormatFmFrequency() {
		if (fmFrequencyRaw != null) {
			int freq;
			int.TryParse(fmFrequencyRaw, out freq);
			// Divides the raw value by 1000 and rounds to one decimal with midpoint-to-even
			// rounding: "98500" gives "98.5", and "98450" gives "98.4". An unparsable value leaves
			// freq at 0, giving "0.0".
			return Math.Round(freq / 1000m, 1).ToString("F1");
		}
		return null;
	}
}
