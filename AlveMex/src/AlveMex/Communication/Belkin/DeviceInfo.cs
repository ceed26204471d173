namespace AlveMex.Communication.Belkin
{
    /// <summary>
    /// One paired device (or group, see ItemContainer) of a bridge listing: its id, name and the
    /// capability ids with their current values as parallel arrays.
    /// </summary>
    internal class DeviceInfo
    {
        private string uniqueId;
        private string name;
        private string[] capabilityIds = new string[0];
        private string[] capabilityValues = new string[0];

        internal string UniqueID() => uniqueId;

        internal string Name() => name;

        internal string[] Capabilities() => capabilityIds;

        internal string[] CapabilityValues() => capabilityValues;

        internal void SetDeviceId(string value) => uniqueId = value;

        internal void SetGroupId(string value) => uniqueId = value;

        internal void SetFriendlyName(string value) => name = value;

        internal void SetGroupName(string value) => name = value;

        internal void SetCapabilityIds(string[] value) => capabilityIds = value;

        internal void SetCurrentState(string[] value) => capabilityValues = value;

        internal void SetCapabilityValues(string[] value) => capabilityValues = value;
    }
}
