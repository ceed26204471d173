/*
 * A device source that implements IUpnpDevice and whose only stored value of its own is UDN.
 */
using System.Xml.Serialization;

namespace AlveMex.Data {

    public class UpnpBelkinInsight1 : BaseDeviceSource, IUpnpDevice {
        [XmlAttribute]
        public string UDN { get; set; }
    }
}
