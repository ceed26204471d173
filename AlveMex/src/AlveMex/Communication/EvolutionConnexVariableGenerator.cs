using AlveMex.Data;

namespace AlveMex.Communication
{

internal sealed class EvolutionConnexVariableGenerator : BaseVariableGenerator
{
  public EvolutionConnexVariableGenerator()
  {
  }

  /// <summary>
  /// Reads the thermostat's "rh" attribute under the sub-id
  /// split from device.Id at ':'.
  /// </summary>
  protected override AlveMex.Data.BaseDeviceVariable CreateHumidityVariable(Device device)
  {
    string parent;
    string subId;
    ParseDeviceInfo(device.Id, out parent, out subId, ':');

    var ret = new AlveMex.Data.EvolutionConnexVariable();
    ret.Parent = parent;
    ret.Category = AlveMex.Data.CarrierCategory.zone;
    ret.Identifier = subId;
    ret.Attribute = "rh";

    return ret;
  }

  protected override AlveMex.Data.BaseDeviceVariable CreateTemperatureVariable(Device device)
  {
    string parent;
    string subId;
    ParseDeviceInfo(device.Id, out parent, out subId, ':');

    var ret = new AlveMex.Data.EvolutionConnexVariable();
    ret.Parent = parent;
    ret.Category = AlveMex.Data.CarrierCategory.zone;
    ret.Identifier = subId;
    ret.Attribute = "rt";

    return ret;
  }

  /// <summary>
  /// Reads the "htsp" attribute.
  /// </summary>
  protected override AlveMex.Data.BaseDeviceVariable CreateHeatingSetpointVariable(Device device)
  {
    string parent;
    string subId;
    ParseDeviceInfo(device.Id, out parent, out subId, ':');

    var ret = new AlveMex.Data.EvolutionConnexVariable();
    ret.Parent = parent;
    ret.Category = AlveMex.Data.CarrierCategory.zone;
    ret.Identifier = subId;
    ret.Attribute = "htsp";

    return ret;
  }

  /// <summary>
  /// Reads the "clsp" attribute.
  /// </summary>
  protected override AlveMex.Data.BaseDeviceVariable CreateCoolingSetpointVariable(Device device)
  {
    string parent;
    string subId;
    ParseDeviceInfo(device.Id, out parent, out subId, ':');

    var ret = new AlveMex.Data.EvolutionConnexVariable();
    ret.Parent = parent;
    ret.Category = AlveMex.Data.CarrierCategory.zone;
    ret.Identifier = subId;
    ret.Attribute = "clsp";

    return ret;
  }

  /// <summary>
  /// Mode is read from the INIT category with the parent itself as identifier, not from the sub-id.
  /// </summary>
  protected override AlveMex.Data.RemappedVariable CreateThermostatModeVariable(Device device)
  {
    string parent;
    string subId;
    ParseDeviceInfo(device.Id, out parent, out subId, ':');

    var send = new AlveMex.Data.EvolutionConnexVariable();
    send.Parent = parent;
    send.Category = AlveMex.Data.CarrierCategory.system;
    send.Identifier = parent;
    send.Attribute = "mode";

    var ret = new AlveMex.Data.RemappedVariable(send);
    ret.AddMapping("Auto", "Auto");
    ret.AddMapping("Cool", "Cool");
    ret.AddMapping("Heat", "Heat");
    ret.AddMapping("FanOnly", "FanOnly");
    ret.AddMapping("Off", "Off");

    return ret;
  }

  /// <summary>
  /// A fixed local list, so it never queries the device; the entries match the keys mapped by
  /// CreateThermostatModeVariable.
  /// </summary>
  protected override AlveMex.Data.BaseDeviceVariable CreateSupportedThermostatModesVariable(Device device)
  {
    var ret = new AlveMex.Data.LocalVariable();
    ret.DefaultArray = new string[] { "Auto", "Heat", "Cool", "FanOnly", "Off" };
    return ret;
  }

  /// <summary>
  /// Maps modeStatus values to operating-state labels; "Off" is shown as "Idle".
  /// </summary>
  protected override AlveMex.Data.RemappedVariable CreateThermostatOperatingStateVariable(Device device)
  {
    string parent;
    string subId;
    ParseDeviceInfo(device.Id, out parent, out subId, ':');

    var gmodeSend = new AlveMex.Data.EvolutionConnexVariable();
    gmodeSend.Parent = parent;
    gmodeSend.Category = AlveMex.Data.CarrierCategory.system;
    gmodeSend.Identifier = parent;
    gmodeSend.Attribute = "modeStatus";

    var ret = new AlveMex.Data.RemappedVariable(gmodeSend);
    ret.AddMapping("Cool", "Cooling");
    ret.AddMapping("Heat", "Heating");
    ret.AddMapping("FanOnly", "FanOnly");
    ret.AddMapping("Off", "Idle");

    return ret;
  }

  /// <summary>
  /// Reads the fan attribute; the device value "off" is
  /// shown as the fan mode "Auto".
  /// </summary>
  protected override AlveMex.Data.RemappedVariable CreateThermostatFanModeVariable(Device device)
  {
    string parent;
    string subId;
    ParseDeviceInfo(device.Id, out parent, out subId, ':');

    var fanSend = new AlveMex.Data.EvolutionConnexVariable();
    fanSend.Parent = parent;
    fanSend.Category = AlveMex.Data.CarrierCategory.zone;
    fanSend.Identifier = subId;
    fanSend.Attribute = "fan";

    var ret = new AlveMex.Data.RemappedVariable(fanSend);
    ret.AddMapping("off", "Auto");
    ret.AddMapping("low", "Low");
    ret.AddMapping("med", "Medium");
    ret.AddMapping("high", "High");

    return ret;
  }

  /// <summary>
  /// A fixed local list whose entries are the labels produced by CreateThermostatFanModeVariable's mapping.
  /// </summary>
  protected override AlveMex.Data.BaseDeviceVariable CreateSupportedThermostatFanModesVariable(Device device)
  {
    var ret = new AlveMex.Data.LocalVariable();
    ret.DefaultArray = new string[] { "High", "Medium", "Low", "Auto" };
    return ret;
  }

  protected override AlveMex.Data.BaseDeviceVariable CreateThermostatHoldEndTimeVariable(Device device)
  {
    string parent;
    string subId;
    ParseDeviceInfo(device.Id, out parent, out subId, ':');

    var ret = new AlveMex.Data.EvolutionConnexVariable();
    ret.Parent = parent;
    ret.Category = AlveMex.Data.CarrierCategory.zone;
    ret.Identifier = subId;
    ret.Attribute = "hold.endTime";

    return ret;
  }

  protected override AlveMex.Data.BaseDeviceVariable CreateThermostatHoldActivityVariable(Device device)
  {
    string parent;
    string subId;
    ParseDeviceInfo(device.Id, out parent, out subId, ':');

    var ret = new AlveMex.Data.EvolutionConnexVariable();
    ret.Parent = parent;
    ret.Category = AlveMex.Data.CarrierCategory.zone;
    ret.Identifier = subId;
    ret.Attribute = "hold.activity";

    return ret;
  }

  protected override AlveMex.Data.BaseDeviceVariable CreateSupportedThermostatHoldActivitiesVariable(Device device)
  {
    string parent;
    string subId;
    ParseDeviceInfo(device.Id, out parent, out subId, ':');

    var ret = new AlveMex.Data.EvolutionConnexVariable();
    ret.Parent = parent;
    ret.Category = AlveMex.Data.CarrierCategory.zone;
    ret.Identifier = subId;
    ret.Attribute = "hold.activities";

    return ret;
  }

  protected override AlveMex.Data.BaseDeviceVariable CreateThermostatHoldStateVariable(Device device)
  {
    string parent;
    string subId;
    ParseDeviceInfo(device.Id, out parent, out subId, ':');

    var ret = new AlveMex.Data.EvolutionConnexVariable();
    ret.Parent = parent;
    ret.Category = AlveMex.Data.CarrierCategory.zone;
    ret.Identifier = subId;
    ret.Attribute = "hold.state";

    return ret;
  }
}
}
