/*
 * Turns device entries into Crestron join variables. The device id gives a join type and a join
 * number. Attributes with two states also get a variable that maps the raw values "false" and
 * "true" to named labels. The attributes in the second group get only the plain join variable,
 * with no mapping.
 */
using AlveMex.Data;
using Newtonsoft.Json.Linq;
using System;

internal sealed class CrestronVariableMapper : DeviceVariableBuilder
{
    public CrestronVariableMapper()
    {
    }

    #region Convert

    /// <summary>
    /// Takes the join type from the part of the id before ':' and the join number from the part
    /// after it, for example "analog:12" gives an analog join numbered by ParseInt("12").
    /// </summary>
    private CrestronControllerVariable ConvertVariableId(Device device)
    {
        CrestronJoinType joinType;

        SplitName(device.Id, out string joinTypeStr, out string joinIdStr, ':');
        switch (joinTypeStr)
        {
            case "analog":
                joinType = CrestronJoinType.Analog;
                break;
            case "digital":
                joinType = CrestronJoinType.Digital;
                break;
            case "serial":
                joinType = CrestronJoinType.Serial;
                break;
            // Any unrecognised or missing type text falls back to a digital join instead of
            // failing.
            default:
                joinType = CrestronJoinType.Digital;
                break;
        }

        return new CrestronControllerVariable()
        {
            JoinNumber = ParseInt(joinIdStr),
            JoinType = joinType,
        };
    }

    #endregion

    #region RemappedVariable

    /// <summary>
    /// Wraps the plain join variable and adds each pair in the order given, so the first tuple is
    /// always the "false" mapping.
    /// </summary>
    private RemappedVariable ConvertToRemappedVariable(Device device, params (string Value, string Mapping)[] mappings)
    {
        var variable = new RemappedVariable(ConvertVariableId(device));
        foreach (var mapping in mappings)
            variable.AddMapping(mapping.Value, mapping.Mapping);
        return variable;
    }

    /// <summary>
    /// Each override below differs only in its two labels; for example, an acceleration value of
    /// "true" is shown as Active and "false" as Inactive.
    /// </summary>
    protected override RemappedVariable CreateAcceleration(Device device) => ConvertToRemappedVariable(device, ("false", "Inactive"), ("true", "Active"));
    protected override RemappedVariable CreateValue(Device device) => ConvertToRemappedVariable(device, ("false", "Clear"), ("true", "Detected"));
    protected override RemappedVariable CreateSensor(Device device) => ConvertToRemappedVariable(device, ("false", "Closed"), ("true", "Open"));
    protected override RemappedVariable CreateMotion(Device device) => ConvertToRemappedVariable(device, ("false", "Inactive"), ("true", "Active"));
    protected override RemappedVariable CreateLocationMode(Device device) => ConvertToRemappedVariable(device, ("false", "NotPresent"), ("true", "Present"));
    protected override RemappedVariable CreateSupportedLocationModes(Device device) => ConvertToRemappedVariable(device, ("false", "Dry"), ("true", "Wet"));
    protected override RemappedVariable CreateSound(Device device) => ConvertToRemappedVariable(device, ("false", "NotDetected"), ("true", "Detected"));
    protected override RemappedVariable CreateBatteryState(Device device) => ConvertToRemappedVariable(device, ("false", "Clear"), ("true", "Detected"));
    protected override RemappedVariable CreateColorTemperature(Device device) => ConvertToRemappedVariable(device, ("false", "Off"), ("true", "On"));
    protected override RemappedVariable CreateLock(Device device) => ConvertToRemappedVariable(device, ("false", "Unlocked"), ("true", "Locked"));
    protected override RemappedVariable CreateLocation(Device device) => ConvertToRemappedVariable(device, ("false", "Closed"), ("true", "Open"));

    #endregion

    #region BaseDeviceVariable
    /// <summary>
    /// These attributes carry numeric or free-form values, so the join variable is returned without
    /// any value mapping.
    /// </summary>
    protected override BaseDeviceVariable CreateIlluminance(Device device) => ConvertVariableId(device);
    protected override BaseDeviceVariable CreateDryerJobState(Device device) => ConvertVariableId(device);
    protected override BaseDeviceVariable CreateWindowShade(Device device) => ConvertVariableId(device);
    protected override BaseDeviceVariable CreateBattery(Device device) => ConvertVariableId(device);
    protected override BaseDeviceVariable CreateMachineState(Device device) => ConvertVariableId(device);
    protected override BaseDeviceVariable CreateTemperature(Device device) => ConvertVariableId(device);
    protected override BaseDeviceVariable CreateWasherJobState(Device device) => ConvertVariableId(device);
    #endregion
}
