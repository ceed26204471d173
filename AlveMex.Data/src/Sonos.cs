/*
 * A Sonos source that implements IUpnpDevice directly, with UDN and RootUDN stored as XML
 * attributes and hidden from property browsers by Browsable(false).
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace AlveMex.Data {
    public class Sonos : BaseDeviceSource, IUpnpDevice {
        [XmlIgnore]
        public override string Description =>
            "Sonos";

        [XmlIgnore]
        public override string Logo =>
            "sonos.png";

        /// <summary>
        /// This is a const, so it belongs to the type and is never serialized.
        /// </summary>
        public const string Urn = "urn:schemas-upnp-org:device:ZonePlayer:1";

        [Editor(EditorType.Unavailable)]
        [Browsable(false)]
        [XmlAttribute]
        public string UDN { get; set; }

        [Editor(EditorType.Unavailable)]
        [Browsable(false)]
        [XmlAttribute]
        public string RootUDN { get; set; }
    }
}
