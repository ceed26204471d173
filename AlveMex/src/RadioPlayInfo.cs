/*
 * Parses a receiver status XML reply into display strings for one zone's radio playback, which are
 * then read through the public Get methods. LoadFromXml is the only writer. It picks one of two
 * XML layouts by the DirectSoundTuner flag and reads each value with null-conditional lookups, so
 * a missing element becomes null. Fields persist across calls, so a value the current layout does
 * not supply keeps whatever an earlier call stored.
 */
using AlveMex.Data;
using System;
using System.Xml.Linq;

internal sealed class RadioPlayInfo
{
    /// <summary>
    /// Raw strings as read from the XML. Null means the element was absent or the field was never
    /// set.
    /// </summary>
    private string _frequencyUnitField;
    private string _frequencyField;
    private string _monoStereoField;
    private string _presetSelectedField;
    private string _bandField;
    private string _stationNameField;
    private string _availableProgramNumberField;
    private string _programNumberField;
    private string _categoryField;
    private string _titleField;
    private string _artistField;
    private string _albumField;
    private string _clockTimeField;
    private string _EONField;
    private string _programServiceField;
    private string _programTypeField;
    private string _radioTextAField;
    private string _radioTextBField;

    public RadioPlayInfo()
    {
    }

    /// <summary>
    /// Getters return the stored string unchanged. Setters are private, so only LoadFromXml and its
    /// helpers change state.
    /// </summary>
    public string GetFrequencyUnit()
    {
        return _frequencyUnitField;
    }

    private void SetFrequencyUnit(string value)
    {
        _frequencyUnitField = value;
    }

    public string GetFrequencyValue()
    {
        return _frequencyField;
    }

    private void SetFrequencyValue(string value)
    {
        _frequencyField = value;
    }

    public string GetStereoMode()
    {
        return _monoStereoField;
    }

    private void SetStereoMode(string value)
    {
        _monoStereoField = value;
    }

    public string GetPreset()
    {
        return _presetSelectedField;
    }

    private void SetPreset(string value)
    {
        _presetSelectedField = value;
    }

    public string GetBand()
    {
        return _bandField;
    }

    private void SetBand(string value)
    {
        _bandField = value;
    }

    public string GetStationName()
    {
        return _stationNameField;
    }

    private void SetStationName(string value)
    {
        _stationNameField = value;
    }

    public string GetAvailableHdPrograms()
    {
        return _availableProgramNumberField;
    }

    private void SetAvailableHdPrograms(string value)
    {
        _availableProgramNumberField = value;
    }

    public string GetProgramNumber()
    {
        return _programNumberField;
    }

    private void SetProgramNumber(string value)
    {
        _programNumberField = value;
    }

    public string GetCategory()
    {
        return _categoryField;
    }

    private void SetCategory(string value)
    {
        _categoryField = value;
    }

    public string GetTitle()
    {
        return _titleField;
    }

    private void SetTitle(string value)
    {
        _titleField = value;
    }

    public string GetArtist()
    {
        return _artistField;
    }

    private void SetArtist(string value)
    {
        _artistField = value;
    }

    public string GetAlbum()
    {
        return _albumField;
    }

    private void SetAlbum(string value)
    {
        _albumField = value;
    }

    public string GetClockTime()
    {
        return _clockTimeField;
    }

    private void SetClockTime(string value)
    {
        _clockTimeField = value;
    }

    public string GetEon()
    {
        return _EONField;
    }

    private void SetEon(string value)
    {
        _EONField = value;
    }

    public string GetProgramService()
    {
        return _programServiceField;
    }

    private void SetProgramService(string value)
    {
        _programServiceField = value;
    }

    public string GetProgramType()
    {
        return _programTypeField;
    }

    private void SetProgramType(string value)
    {
        _programTypeField = value;
    }

    public string GetRadioTextA()
    {
        return _radioTextAField;
    }

    private void SetRadioTextA(string value)
    {
        _radioTextAField = value;
    }

    public string GetRadioTextB()
    {
        return _radioTextBField;
    }

    private void SetRadioTextB(string value)
    {
        _radioTextBField = value;
    }

    /// <summary>
    /// ZoneID names the child of the root that holds Play_Info. GetListUpdates decides whether the
    /// HD program count is recomputed; otherwise the count keeps its last value.
    /// </summary>
    public void LoadFromXml(string ZoneID, string XmlToParse, bool GetListUpdates, bool DirectSoundTuner)
    {
        // XDocument.Parse throws on malformed text before any field changes.
        XDocument doc = XDocument.Parse(XmlToParse);

        // Only the zone element is required: if it is missing, calling Element on null throws.
        // Everything beneath it is looked up with ?. and may be absent.
        XElement playInfoXElement = doc.Root.Element(ZoneID).Element("Play_Info");
        XElement tuningXElement = playInfoXElement?.Element("Tuning");

        // The direct layout keeps its values straight under Play_Info. The other layout nests them
        // under Current, Preset_Sel and Meta_Info.
        if (DirectSoundTuner)
        {
            //FM/AM
            XElement freqXElement = tuningXElement?.Element("Freq");

            // The unit must be stored first because FormatFrequency checks GetFrequencyUnit.
            // Swapping these two lines would format the value against the previous call's unit.
            SetFrequencyUnit(freqXElement?.Element("Unit")?.Value);
            SetFrequencyValue(this.FormatFrequency(freqXElement?.Element("Val")?.Value));
            SetStereoMode(playInfoXElement?.Element("Stereo_Mono")?.Value);
            SetPreset(playInfoXElement?.Element("Preset")?.Value);
            SetBand(tuningXElement?.Element("Band")?.Value);
            SetStationName(playInfoXElement?.Element("Station_Name")?.Value);
            SetProgramNumber(this.NormalizeProgramNumber(playInfoXElement?.Element("Pgm_Number")?.Value));
            SetTitle(playInfoXElement?.Element("Title")?.Value);
            SetArtist(playInfoXElement?.Element("Artist")?.Value);
            SetAlbum(playInfoXElement?.Element("Album")?.Value);
            SetProgramType(playInfoXElement?.Element("Pgm_Type")?.Value);
            // This layout never sets category, clock time, EON, program service or radio text, so
            // those keep their earlier values.
            if (GetListUpdates)
            {
                this.PopulateAvailableProgramNumberFromList(playInfoXElement?.Element("Available_Pgm_Number"));
            }
        }
        else
        {
            //Tuner
            XElement currentXElement = tuningXElement?.Element("Freq")?.Element("Current");

            // Same order rule as in the other branch: store the unit before the value.
            SetFrequencyUnit(currentXElement?.Element("Unit")?.Value);
            SetFrequencyValue(this.FormatFrequency(currentXElement?.Element("Val")?.Value));
            SetStereoMode(playInfoXElement?.Element("Audio_Mode")?.Element("Current")?.Value);
            SetPreset(playInfoXElement?.Element("Preset")?.Element("Preset_Sel")?.Value);
            SetBand(tuningXElement?.Element("Band")?.Value);

            XElement metaInfoXElement = playInfoXElement?.Element("Meta_Info");
            // Without Meta_Info, all twelve meta fields are left as they were, not cleared.
            if (metaInfoXElement != null)
            {
                SetStationName(metaInfoXElement?.Element("Station")?.Value);
                SetProgramNumber(this.NormalizeProgramNumber(metaInfoXElement?.Element("Program_Number")?.Value));
                SetCategory(metaInfoXElement?.Element("Category")?.Value);
                SetTitle(metaInfoXElement?.Element("Title")?.Value);
                SetArtist(metaInfoXElement?.Element("Artist")?.Value);
                SetAlbum(metaInfoXElement?.Element("Album")?.Value);
                SetClockTime(metaInfoXElement?.Element("Clock_Time")?.Value);
                SetEon(metaInfoXElement?.Element("EON")?.Value);
                SetProgramService(metaInfoXElement?.Element("Program_Service")?.Value);
                SetProgramType(metaInfoXElement?.Element("Program_Type")?.Value);
                SetRadioTextA(metaInfoXElement?.Element("Radio_Text_A")?.Value);
                SetRadioTextB(metaInfoXElement?.Element("Radio_Text_B")?.Value);
            }

            // The program list sits under Signal_Info rather than Meta_Info, so it is read even
            // when Meta_Info is missing.
            if (GetListUpdates)
            {
                // Radio Info may not contain Meta_Info
                this.PopulateAvailableProgramNumberFromList(playInfoXElement?.Element("Signal_Info")?.Element("Available_Program_Number"));
            }
        }
    }

    /// <summary>
    /// Stores, as a string, the highest N among children named HD_N whose text is Available.
    /// Example: HD_1=Available, HD_2=Available and HD_3=Not Available give "2". A null element or
    /// no available child gives "0".
    /// </summary>
    private void PopulateAvailableProgramNumberFromList(XElement availableProgramNumbersXElement)
    {
        int iNewMax = 0;

        if (availableProgramNumbersXElement != null)
        {
            foreach (XElement ele in availableProgramNumbersXElement.Elements())
            {
                String sName = ele.Name.LocalName;
                String sValue = ele.Value;

                // Name and value are compared case-sensitively, and any other children are
                // ignored.
                if (sName.StartsWith("HD_") && sValue == "Available")
                {
                    // int.Parse throws if the text after HD_ is not an integer, as in HD_A, and
                    // this aborts LoadFromXml.
                    int iVal = int.Parse(sName.Replace("HD_", ""));
                    if (iVal > iNewMax)
                        iNewMax = iVal;
                }
            }
        }

        SetAvailableHdPrograms(iNewMax.ToString());
    }

    /// <summary>
    /// For MHz, turns a reading given in hundredths into two decimals, so "8750" becomes "87.50".
    /// Any other unit, and null input, are returned as given.
    /// </summary>
    internal string FormatFrequency(string NumericString)
    {
        if (this.GetFrequencyUnit() == "MHz" && NumericString != null)
        {
            int num;
            // A non-numeric string leaves num at 0, giving "0.00". The decimal separator follows
            // the current culture.
            int.TryParse(NumericString, out num);
            //format to 2 decimal places
            return (Math.Round((decimal)num / 100, 2)).ToString("F2");
        }
        return NumericString;
    }

    /// <summary>
    /// Keeps null and values starting with HD, such as "HD2". Any other string, including an empty
    /// one, becomes empty.
    /// </summary>
    internal string NormalizeProgramNumber(string StringToCheck)
    {
        if (StringToCheck != null && !StringToCheck.StartsWith("HD"))
        {
            return string.Empty;
        }
        return StringToCheck;
    }

}
