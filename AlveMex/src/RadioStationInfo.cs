/*
 * Holds the now-playing and tuning details of one radio band as strings, each with a paired getter
 * and setter method. LoadFromXml reads each value through XPath from child elements under the
 * given band path, deriving the band unit from the band element and normalizing the auto/manual
 * code. The multicast channel is formatted last because FormatMulticastChannel reads the station
 * name, which must already be loaded.
 */
using System;
using System.Xml.XPath;

internal sealed class RadioStationInfo
{
    private string album;
    private string artist;
    private string band;
    private string bandUnit;
    private string frequency;
    private string genre;
    private string autoManual;
    private string multicastChannel;
    private string programType;
    private string signalLevel;
    private string stationName;
    private string title;
    public RadioStationInfo() { }
    public string Album() { return album; }
    public void Album(string a) { album = a; }
    public string Artist() { return artist; }
    public void Artist(string a) { artist = a; }
    public string Band() { return band; }
    public void Band(string a) { band = a; }
    public string BandUnit() { return bandUnit; }
    public void BandUnit(string a) { bandUnit = a; }
    public string Frequency() { return frequency; }
    public void Frequency(string a) { frequency = a; }
    public string Genre() { return genre; }
    public void Genre(string a) { genre = a; }
    public string AutoManual() { return autoManual; }
    public void AutoManual(string a) { autoManual = a; }
    public string MulticastChannel() { return multicastChannel; }
    public void MulticastChannel(string a) { multicastChannel = a; }
    public string ProgramType() { return programType; }
    public void ProgramType(string a) { programType = a; }
    public string SignalLevel() { return signalLevel; }
    public void SignalLevel(string a) { signalLevel = a; }
    public string StationName() { return stationName; }
    public void StationName(string a) { stationName = a; }
    public string Title() { return title; }
    public void Title(string a) { title = a; }
    public void LoadFromXml(XPathNavigator navigator, string cleanBand)
    {
        // Each query appends "/element/text()" to cleanBand, so a cleanBand of "fm" reads
        // "fm/album/text()" relative to navigator.
        Album(XmlExtensions.SelectStringValue(navigator, cleanBand + "/album/text()"));
        Artist(XmlExtensions.SelectStringValue(navigator, cleanBand + "/artist/text()"));
        Band(XmlExtensions.SelectStringValue(navigator, cleanBand + "/band/text()"));
        // The band text is read twice: once stored unchanged and once mapped to its unit.
        BandUnit(FormatBandUnit(XmlExtensions.SelectStringValue(navigator, cleanBand + "/band/text()")));
        Frequency(XmlExtensions.SelectStringValue(navigator, cleanBand + "/frequency/text()"));
        Genre(XmlExtensions.SelectStringValue(navigator, cleanBand + "/genre/text()"));
        AutoManual(NormalizeAutoManual(XmlExtensions.SelectStringValue(navigator, cleanBand + "/automanual/text()")));
        ProgramType(XmlExtensions.SelectStringValue(navigator, cleanBand + "/programtype/text()"));
        SignalLevel(XmlExtensions.SelectStringValue(navigator, cleanBand + "/signallevel/text()"));
        StationName(XmlExtensions.SelectStringValue(navigator, cleanBand + "/stationname/text()"));
        Title(XmlExtensions.SelectStringValue(navigator, cleanBand + "/title/text()"));
        // Moving this above StationName would make the check use the previous station name.
        MulticastChannel(FormatMulticastChannel(XmlExtensions.SelectStringValue(navigator, cleanBand + "/multicastchannel/text()")));
    }
    internal string FormatMulticastChannel(string hd)
    {
        // A null, empty or whitespace station name yields an empty string; otherwise "2" becomes
        // "HD2", and a null hd gives "HD".
        var results = StationName();
        if (results != null && results.Trim() != string.Empty)
            return string.Format("HD{0}", hd);
        return string.Empty;
    }
    internal string FormatBandUnit(string key)
    {
        // Matching is exact and case-sensitive, so "am" or null is returned unchanged.
        if (key == "AM")
            return "kHz";
        if (key == "FM")
            return "MHz";
        return key;
    }
    internal string NormalizeAutoManual(string key)
    {
        // Only these two exact codes are rewritten; any other value, including null, passes
        // through.
        if (key == "ANMANU")
            return "ANAMANU";
        if (key == "ANAUTO")
            return "ANAAUTO";
        return key;
    }
}
