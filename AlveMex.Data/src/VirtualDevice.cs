/*
 * A virtual device source with no stored settings of its own, only a fixed description and logo.
 */
using System.Xml.Serialization;

namespace AlveMex.Data {
    public class VirtualDevice : BaseDeviceSource {
        [XmlIgnore]
        public override string Description =>
            "Virtual Device";

        [XmlIgnore]
        public override string Logo =>
            "virtual_device.png";
    }
}
