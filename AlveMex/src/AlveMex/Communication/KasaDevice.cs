using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
/// <summary>
/// Cached state of a bulb or plug built from its info and status reports, and the channels that
/// show it.
/// </summary>
internal sealed class KasaDevice
{
	public KasaDevice(string deviceId)
	{
		this.SetDeviceId(deviceId);
		this.channels = new List<KasaVariable>();
		this.childStates = new Dictionary<int, ValueHolder>();
	}

	public string Alias()
	{
		return this.alias;
	}

	private void SetAlias(string value)
	{
		this.alias = value;
	}

	public string DeviceId()
	{
		return this.deviceId;
	}

	public void SetDeviceId(string value)
	{
		this.deviceId = value;
	}

	public KasaDeviceType Kind()
	{
		return this.kind;
	}

	private void SetKind(KasaDeviceType value)
	{
		this.kind = value;
	}

	public string AppServerUrl()
	{
		return this.appServerUrl;
	}

	private void SetAppServerUrl(string value)
	{
		this.appServerUrl = value;
	}

	public string DeviceModel()
	{
		return this.deviceModel;
	}

	private void SetDeviceModel(string value)
	{
		this.deviceModel = value;
	}

	public bool HasLength()
	{
		return !string.IsNullOrEmpty(this.Length());
	}

	/// <summary>
	/// A set length marks a light strip, which uses another service and command name than a single
	/// bulb.
	/// </summary>
	public string GetServiceName()
	{
		if (!this.HasLength())
		{
			return "smartlife.iot.smartbulb.lightingservice";
		}
		return "smartlife.iot.lightStrip";
	}

	public string GetStateCommand()
	{
		if (!this.HasLength())
		{
			return "transition_light_state";
		}
		return "set_light_state";
	}

	public DateTime LastUpdated()
	{
		return this.lastUpdated;
	}

	public void SetLastUpdated(DateTime value)
	{
		this.lastUpdated = value;
	}

	public List<KasaVariable> Channels()
	{
		return this.channels;
	}

	public Dictionary<int, ValueHolder> ChildStates()
	{
		return this.childStates;
	}

	public bool HasAnyChannelOn()
	{
		foreach (KasaVariable channel in this.Channels())
		{
			if (channel.IsOn())
			{
				return true;
			}
		}
		return false;
	}

	public string Brightness()
	{
		return this.brightness;
	}

	public void SetBrightness(string value)
	{
		this.brightness = value;
	}

	public string Color()
	{
		return this.color;
	}

	public void SetColor(string value)
	{
		this.color = value;
	}

	public string ColorTemp()
	{
		return this.colorTemp;
	}

	public void SetColorTemp(string value)
	{
		this.colorTemp = value;
	}

	public string Length()
	{
		return this.length;
	}

	public void SetLength(string value)
	{
		this.length = value;
	}

	public string OnOff()
	{
		return this.onOff;
	}

	public void SetOnOff(string value)
	{
		this.onOff = value;
	}

	public void ResetChannels()
	{
		foreach (KasaVariable channel in this.Channels())
		{
			channel.ResetVariable();
		}
	}

	public void ApplyStateToChannels()
	{
		foreach (KasaVariable channel in this.Channels())
		{
			// A channel with a child index of zero or more follows that outlet's state; an outlet
			// with no known state resets the channel.
			if (channel.GetChildIndex() > -1)
			{
				ValueHolder childState;
				if (this.ChildStates().TryGetValue(channel.GetChildIndex(), out childState))
				{
					channel.SetVariable(childState.GetCurrentValue());
				}
				else
				{
					channel.ResetVariable();
				}
			}
			else
			{
				// Channels with any other attribute are left untouched.
				switch (channel.GetAttribute())
				{
					case "brightness":
						channel.SetVariable(this.Brightness());
						break;
					case "color":
						channel.SetVariable(this.Color());
						break;
					case "color_temp":
						channel.SetVariable(this.ColorTemp());
						break;
					case "on_off":
						channel.SetVariable(this.OnOff());
						break;
				}
			}
		}
	}

	public void UpdateFromState(JObject data)
	{
		// Only Bulb and Plug are read; for Unknown the report is ignored.
		switch (this.Kind())
		{
			case KasaDeviceType.SmartBulb:
				JToken lightState = data["light_state"];
				bool? isColor = (bool?)data["is_color"];
				// Each light field is stored only when the device reports the matching capability,
				// so a plain bulb keeps its color null.
				if (isColor.HasValue && isColor.Value)
				{
					double? hue = (double?)lightState?["hue"];
					double? saturation = (double?)lightState?["saturation"];
					if (hue.HasValue && saturation.HasValue)
					{
						// Hue arrives in degrees and saturation in percent; both are scaled to
						// 0..1, and value is fixed at full. For example, hue 180 and saturation 50
						// give 0.5 and 0.5.
						this.SetColor(ColorConverter.HsvToHex(hue.Value / 360d, saturation.Value / 100d, 1d));
					}
				}
				bool? isVariableColorTemp = (bool?)data["is_variable_color_temp"];
				if (isVariableColorTemp.HasValue && isVariableColorTemp.Value)
				{
					this.SetColorTemp(lightState?["color_temp"]?.ToString());
				}
				int? length = (int?)data["length"];
				if (length.HasValue)
				{
					this.SetLength(length.ToString());
				}
				bool? isDimmable = (bool?)data["is_dimmable"];
				if (isDimmable.HasValue && isDimmable.Value)
				{
					this.SetBrightness(lightState?["brightness"]?.ToString());
				}
				this.SetOnOff(lightState?["on_off"]?.ToString());
				return;
			case KasaDeviceType.SmartPlug:
				this.SetOnOff(data["relay_state"]?.ToString());
				this.SetBrightness(data["brightness"]?.ToString());
				JArray children = data["children"] as JArray;
				if (children != null)
				{
					// Outlets are keyed by their place in the children array; the first report
					// fixes each id, later reports only update the state.
					for (int i = 0; i < children.Count; i++)
					{
						JToken child = children[i];
						ValueHolder childState;
						if (!this.ChildStates().TryGetValue(i, out childState))
						{
							childState = new ValueHolder((string)child["id"]);
							this.ChildStates().Add(i, childState);
						}
						childState.SetCurrentValue(child["state"]?.ToString());
					}
				}
				return;
		}
	}

	public void UpdateFromInfo(JObject data)
	{
		// A missing key sets the field to null.
		this.SetAlias((string)data["alias"]);
		this.SetDeviceId((string)data["deviceId"]);
		this.SetAppServerUrl((string)data["appServerUrl"]);
		this.SetDeviceModel((string)data["deviceModel"]);
		switch ((string)data["deviceType"])
		{
			case "IOT.SMARTBULB":
				this.SetKind(KasaDeviceType.SmartBulb);
				return;
			case "IOT.SMARTPLUGSWITCH":
				this.SetKind(KasaDeviceType.SmartPlug);
				return;
			// Any device type other than a bulb or a plug is kept as Unknown, so UpdateFromState
			// then reads nothing.
			default:
				this.SetKind(KasaDeviceType.Unknown);
				return;
		}
	}

	private string alias;

	private string deviceId;

	private KasaDeviceType kind;

	private string appServerUrl;

	private string deviceModel;

	private DateTime lastUpdated;

	private readonly List<KasaVariable> channels;

	private readonly Dictionary<int, ValueHolder> childStates;

	private string brightness;

	private string color;

	private string colorTemp;

	private string length;

	private string onOff;
}
}
