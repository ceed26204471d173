/*
 * An internal variable naming one property of a device; the name, device and property are set once
 * in the constructor.
 */
namespace AlveMex.Data
{
    public class DevicePropertyVariable : InternalVariable
    {
        public Device Device { get; }
        public string Property { get; }

        public DevicePropertyVariable(string name, Device device, string property)
        {
            Name = name;
            Device = device;
            Property = property;
        }
    }
}
