/*
 * Holds a radio channel's band, band unit, frequency and mode as strings, which LoadFromXml fills
 * from child nodes under a caller-given XPath.
 */
using System.Xml.XPath;

internal sealed class RadioChannelInfo
{
	string _band, _bandUnit, _frequency, _mode;

	public RadioChannelInfo()
	{
	}

	public string Band() => _band;
	public void Band(string band) => _band = band;
	public string BandUnit() => _bandUnit;
	public void BandUnit(string bandUnit) => _bandUnit = bandUnit;
	public string Frequency() => _frequency;
	public void Frequency(string frequency) => _frequency = frequency;
	public string AutoManual() => _mode;
	public void AutoManual(string mode) => _mode = mode;

	/// <summary>
	/// The band text is read twice, once stored as is and once mapped to a unit, so a band of "AM"
	/// gives unit "kHz".
	/// </summary>
	public void LoadFromXml(XPathNavigator navigator, string baseXPath)
	{
		Band(XmlExtensions.SelectStringValue(navigator, baseXPath + "/band/text()"));
		BandUnit(ToBandUnit(XmlExtensions.SelectStringValue(navigator, baseXPath + "/band/text()")));
		Frequency(XmlExtensions.SelectStringValue(navigator, baseXPath + "/frequency/text()"));
		AutoManual(NormalizeAutoManual(XmlExtensions.SelectStringValue(navigator, baseXPath + "/automanual/text()")));
	}

	/// <summary>
	/// Only exact, case-sensitive "AM" and "FM" map to a unit; any other value, including null, is
	/// returned unchanged.
	/// </summary>
	internal string ToBandUnit(string meProp)
	{
		if (meProp == "AM") { return "kHz"; }
		else if (meProp == "FM") { return "MHz"; }
		else { return meProp; }
	}

	/// <summary>
	/// Rewrites only the two exact codes shown and returns any other value as given.
	/// </summary>
	internal string NormalizeAutoManual(string meProp)
	{
		if (meProp == "ANMANU") { return "ANAMANU"; }
		else if (meProp == "ANAUTO") { return "ANAAUTO"; }
		else { return meProp; }
	}
}
