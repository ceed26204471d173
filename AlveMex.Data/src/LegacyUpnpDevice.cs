/*
 * An abstract base that gives UPnP device sources the UDN and RootUDN identifiers, both stored as
 * XML attributes.
 */
using System.Xml.Serialization;

namespace AlveMex.Data {
    public abstract class LegacyUpnpDevice : BaseDeviceSource, IUpnpDevice {
        [XmlAttribute]
        public string UDN { get; set; }

        [XmlAttribute]
        public string RootUDN { get; set; }
    }
}
