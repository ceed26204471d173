using AlveMex.Data;

namespace AlveMex.Communication
{
internal sealed class HABinarySensorEntity : HAEntity
{
    public HABinarySensorEntity(string address) : base(address) { }
    /// <summary>
    /// Answers only for "temperature_alarm". When the state is "on" the result is the device_class
    /// attribute, which is null when there are no attributes. Any other state is returned as is.
    /// </summary>
    protected override bool TryGetCustomAttribute(string attributeName, out object result)
    {
        if (attributeName == "temperature_alarm")
        {
            switch (State)
            {
                case "on":
                    result = (string)Attributes?["device_class"];
                    break;
                default:
                    result = State;
                    break;
            }
            return (true);
        }
        result = null;
        return false;
    }
}
}
