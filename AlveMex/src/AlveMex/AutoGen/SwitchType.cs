namespace AlveMex.AutoGen
{
    /// <summary>
    /// The kind of device a switch stands for. Automatic (the default) lets AutoGenObject choose
    /// from the capabilities; Remote has no kind of its own and leaves the device unknown.
    /// </summary>
    enum SwitchType
    {
        Automatic,
        Light,
        Dimmer,
        Outlet,
        Switch,
        Thermostat,
        Remote
    }
}
