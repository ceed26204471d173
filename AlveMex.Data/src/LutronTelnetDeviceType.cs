/*
 * Three device types, with Dimmer as 0 and so the default.
 */
namespace AlveMex.Data
{
    public enum LutronTelnetDeviceType
    {
        Dimmer,
        Switch,
        Keypad,
    }
}
