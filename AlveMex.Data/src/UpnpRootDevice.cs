/*
 * A generic UPnP root source that stores only a UDN tagged ReadOnly, with the same description and
 * logo as Dlna.
 */
using System.Xml.Serialization;

namespace AlveMex.Data {
    public class UpnpRootDevice : BaseDeviceSource {
        [XmlIgnore]
        public override string Description =>
            "UPnP";

        [XmlIgnore]
        public override string Logo =>
            "upnp.png";

        [Editor(EditorType.ReadOnly)]
        [XmlAttribute]
        public string UDN { get; set; }
    }
}
