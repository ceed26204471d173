/*
 * A source with a constant Description and Logo; new instances take that Description as their
 * display name.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class InternalSource : BaseDeviceSource
    {
        [XmlIgnore]
        public override string Description { get { return "Internal"; } }

        [XmlIgnore]
        public override string Logo { get { return "virtual_device.png"; } }
    }
}
