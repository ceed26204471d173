/*
 * Holds one attribute of a device together with the variable that carries its value and the
 * variable that carries its unit. All four values are fixed at construction and read-only
 * afterwards.
 */
namespace AlveMex.Data
{
    public class AttributeStateVariable : InternalVariable
    {
        public Device Device { get; }
        public string Attribute { get; }
        public BaseDeviceVariable ValueVariable { get; }
        public BaseDeviceVariable UnitVariable { get; }

        public AttributeStateVariable(Device device, string attribute, BaseDeviceVariable valueVariable, BaseDeviceVariable unitVariable)
        {
            Device = device;
            Attribute = attribute;
            ValueVariable = valueVariable;
            UnitVariable = unitVariable;
        }
    }
}
