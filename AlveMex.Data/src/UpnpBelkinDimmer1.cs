/*
 * A source identified by its UPnP UDN, which is saved as an XML attribute.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class UpnpBelkinDimmer1 : BaseDeviceSource, IUpnpDevice
    {
        [XmlAttribute]
        public string UDN { get; set; }
    }
}
