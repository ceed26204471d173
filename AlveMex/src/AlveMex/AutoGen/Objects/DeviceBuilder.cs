/*
 * Builds a plain Device record: creates it, lets the base class fill every derived field, and
 * returns it.
 */
using AlveMex.Data;

namespace AlveMex.AutoGen.Objects
{
    class DeviceBuilder : AutoGenObject
    {
        public DeviceBuilder(string id) : base(id)
        {
        }

        public override Device Build()
        {
            Device dev = new Device();
            InitializeDevice(dev);
            return dev;
        }
    }
}
