using AlveMex.Data;

internal sealed class EvolutionConnexVariableFactory: DeviceVariableBuilder
{
  public EvolutionConnexVariableFactory()
  {
  }

  /// <summary>
  /// Despite the method name, this variable reads the thermostat's "rh" attribute under the sub-id
  /// split from device.Id at ':'.
  /// </summary>
  protected override BaseDeviceVariable CreateWasherJobState(Device device)
  {
    string parent;
    string subId;
    base.SplitName(device.Id, out parent, out subId, ':');

    var ret = new EvolutionConnexVariable();
    ret.Parent = parent;
    ret.Category = CarrierCategory.THERMOSTAT;
    ret.Identifier = subId;
    ret.Attribute = "rh";

    return ret;
  }

  protected override BaseDeviceVariable CreateTemperature(Device device)
  {
    string parent;
    string subId;
    base.SplitName(device.Id, out parent, out subId, ':');

    var ret = new EvolutionConnexVariable();
    ret.Parent = parent;
    ret.Category = CarrierCategory.THERMOSTAT;
    ret.Identifier = subId;
    ret.Attribute = "rt";

    return ret;
  }

  /// <summary>
  /// Despite the method name, this variable reads the "htsp" attribute.
  /// </summary>
  protected override BaseDeviceVariable CreateOvenJobState(Device device)
  {
    string parent;
    string subId;
    base.SplitName(device.Id, out parent, out subId, ':');

    var ret = new EvolutionConnexVariable();
    ret.Parent = parent;
    ret.Category = CarrierCategory.THERMOSTAT;
    ret.Identifier = subId;
    ret.Attribute = "htsp";

    return ret;
  }

  /// <summary>
  /// Despite the method name, this variable reads the "clsp" attribute.
  /// </summary>
  protected override BaseDeviceVariable CreateWeather(Device device)
  {
    string parent;
    string subId;
    base.SplitName(device.Id, out parent, out subId, ':');

    var ret = new EvolutionConnexVariable();
    ret.Parent = parent;
    ret.Category = CarrierCategory.THERMOSTAT;
    ret.Identifier = subId;
    ret.Attribute = "clsp";

    return ret;
  }

  /// <summary>
  /// Mode is read from the INIT category with the parent itself as identifier, not from the sub-id.
  /// </summary>
  protected override RemappedVariable CreateThermostatMode(Device device)
  {
    string parent;
    string subId;
    base.SplitName(device.Id, out parent, out subId, ':');

    var send = new EvolutionConnexVariable();
    send.Parent = parent;
    send.Category = CarrierCategory.INIT;
    send.Identifier = parent;
    send.Attribute = "mode";

    var ret = new RemappedVariable(send);
    ret.AddMapping("Auto", "Auto");
    ret.AddMapping("Cool", "Cool");
    ret.AddMapping("Heat", "Heat");
    ret.AddMapping("FanOnly", "FanOnly");
    ret.AddMapping("Off", "Off");

    return ret;
  }

  /// <summary>
  /// A fixed local list, so it never queries the device; the entries match the keys mapped by
  /// CreateThermostatMode.
  /// </summary>
  protected override BaseDeviceVariable CreateSupportedThermostatModes(Device device)
  {
    var ret = new LocalVariable();
    ret.DefaultArray = new string[] { "Auto", "Heat", "Cool", "FanOnly", "Off" };
    return ret;
  }

  /// <summary>
  /// Maps modeStatus values to operating-state labels; "Off" is shown as "Idle".
  /// </summary>
  protected override RemappedVariable CreateThermostatOperatingState(Device device)
  {
    string parent;
    string subId;
    base.SplitName(device.Id, out parent, out subId, ':');

    var gmodeSend = new EvolutionConnexVariable();
    gmodeSend.Parent = parent;
    gmodeSend.Category = CarrierCategory.INIT;
    gmodeSend.Identifier = parent;
    gmodeSend.Attribute = "modeStatus";

    var ret = new RemappedVariable(gmodeSend);
    ret.AddMapping("Cool", "Cooling");
    ret.AddMapping("Heat", "Heating");
    ret.AddMapping("FanOnly", "FanOnly");
    ret.AddMapping("Off", "Idle");

    return ret;
  }

  /// <summary>
  /// Despite the method name, this variable reads the fan attribute; the device value "off" is
  /// shown as the fan mode "Auto".
  /// </summary>
  protected override RemappedVariable CreateCurrent(Device device)
  {
    string parent;
    string subId;
    base.SplitName(device.Id, out parent, out subId, ':');

    var fanSend = new EvolutionConnexVariable();
    fanSend.Parent = parent;
    fanSend.Category = CarrierCategory.THERMOSTAT;
    fanSend.Identifier = subId;
    fanSend.Attribute = "fan";

    var ret = new RemappedVariable(fanSend);
    ret.AddMapping("off", "Auto");
    ret.AddMapping("low", "Low");
    ret.AddMapping("med", "Medium");
    ret.AddMapping("high", "High");

    return ret;
  }

  /// <summary>
  /// A fixed local list whose entries are the labels produced by CreateCurrent's mapping.
  /// </summary>
  protected override BaseDeviceVariable CreateSupportedThermostatFanModes(Device device)
  {
    var ret = new LocalVariable();
    ret.DefaultArray = new string[] { "High", "Medium", "Low", "Auto" };
    return ret;
  }

  protected override BaseDeviceVariable CreateThermostatHoldEndTime(Device device)
  {
    string parent;
    string subId;
    base.SplitName(device.Id, out parent, out subId, ':');

    var ret = new EvolutionConnexVariable();
    ret.Parent = parent;
    ret.Category = CarrierCategory.THERMOSTAT;
    ret.Identifier = subId;
    ret.Attribute = "hold.endTime";

    return ret;
  }

  protected override BaseDeviceVariable CreateThermostatHoldActivity(Device device)
  {
    string parent;
    string subId;
    base.SplitName(device.Id, out parent, out subId, ':');

    var ret = new EvolutionConnexVariable();
    ret.Parent = parent;
    ret.Category = CarrierCategory.THERMOSTAT;
    ret.Identifier = subId;
    ret.Attribute = "hold.activity";

    return ret;
  }

  protected override BaseDeviceVariable CreateSupportedThermostatHoldActivities(Device device)
  {
    string parent;
    string subId;
    base.SplitName(device.Id, out parent, out subId, ':');

    var ret = new EvolutionConnexVariable();
    ret.Parent = parent;
    ret.Category = CarrierCategory.THERMOSTAT;
    ret.Identifier = subId;
    ret.Attribute = "hold.activities";

    return ret;
  }

  protected override BaseDeviceVariable CreateThermostatHoldState(Device device)
  {
    string parent;
    string subId;
    base.SplitName(device.Id, out parent, out subId, ':');

    var ret = new EvolutionConnexVariable();
    ret.Parent = parent;
    ret.Category = CarrierCategory.THERMOSTAT;
    ret.Identifier = subId;
    ret.Attribute = "hold.state";

    return ret;
  }
}
