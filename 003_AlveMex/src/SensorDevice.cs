using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using AlveMex.Data;

internal sealed class SensorDevice : UpnpEntity
{
	string _battery, _humidity, _temperature;

	public SensorDevice(string deviceName, string uuid, DeviceContext context) : base(deviceName, uuid, context) { }

	internal override IEnumerable<Device> GetDevices()
	{
		yield return new Device(GetName(), GetUuid(), new Thermostat(this), GetIcon(), GetDownThemeKey(), GetUpThemeKey(), GetActiveBind());
		yield break;
	}

	internal override void ProcessJson(JObject obj)
	{
		base.ProcessJson(obj);

		JToken v;
		if (obj.TryGetValue("battery", out v)) { this._battery = (string)v; }
		// Raw readings come in hundredths, so 4520 becomes "45.2"; the string uses the current
		// culture's decimal separator.
		if (obj.TryGetValue("humidity", out v)) { this._humidity = (int)v / 100d + ""; }
		if (obj.TryGetValue("temperature", out v)) { this._temperature = (int)v / 100d + ""; }
	}

	internal override void Refresh()
	{
		base.Refresh();

		// Only items whose key matches a stored reading are updated; values not yet received are
		// written as null.
		foreach (DeviceProperty2 item in GetItems())
		{
			switch (item.c())
			{
				case "battery": item.d(_battery); break;
				case "humidity": item.d(_humidity); break;
				case "temperature": item.d(_temperature); break;
			}
		}
	}
}
