using AlveMex.AutoGen;
using AlveMex.AutoGen.Objects;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using AlveMex.Data;

namespace AlveMex.Communication
{
internal sealed class SensorDevice : EwelinkDevice
{
	string _battery, _humidity, _temperature;

	public SensorDevice(string deviceId, string deviceKey, EwelinkUiid uiid) : base(deviceId, deviceKey, uiid) { }

    internal override IEnumerable<Data.Device> CreateDeviceObjects()
    {
		var builder = new DeviceBuilder(CreateDeviceObjectId());
		builder.Name = Name;
		builder.IsTemperatureMeasurement = true;
		builder.IsRelativeHumidityMeasurement = true;
		builder.IsBattery = true;
		yield return builder.Build();
    }

	internal override void LoadState(JObject obj)
	{
		base.LoadState(obj);

		JToken v;
		if (obj.TryGetValue("battery", out v)) { this._battery = (string)v; }
		// Raw readings come in hundredths, so 4520 becomes "45.2"; the string uses the current
		// culture's decimal separator.
		if (obj.TryGetValue("humidity", out v)) { this._humidity = (int)v / 100d + ""; }
		if (obj.TryGetValue("temperature", out v)) { this._temperature = (int)v / 100d + ""; }
	}

	internal override void UpdateVariables()
	{
		base.UpdateVariables();

		// Only items whose key matches a stored reading are updated; values not yet received are
		// written as null.
		foreach (EwelinkVariable item in Variables)
		{
			switch (item.Attribute)
			{
				case "battery": item.SetVariable(_battery); break;
				case "humidity": item.SetVariable(_humidity); break;
				case "temperature": item.SetVariable(_temperature); break;
			}
		}
	}
}
}
