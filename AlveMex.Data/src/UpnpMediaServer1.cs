/*
 * A media server source that declares its own UDN and RootUDN instead of deriving from
 * LegacyUpnpDevice, with UDN tagged ReadOnly, plus a device type constant.
 */
using System.Xml.Serialization;

namespace AlveMex.Data {
    public class UpnpMediaServer1 : BaseDeviceSource {
        [XmlIgnore]
        public override string Description =>
                "UPnP Media Server";

        [XmlIgnore]
        public override string Logo =>
                "upnp.png";

        [Editor(EditorType.ReadOnly)]
        [XmlAttribute]
        public string UDN { get; set; }

        [XmlAttribute]
        public string RootUDN { get; set; }

        public const string Urn = "urn:schemas-upnp-org:device:MediaServer:1";
    }
}
