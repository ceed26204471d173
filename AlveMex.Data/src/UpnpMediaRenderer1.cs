/*
 * A media renderer source built on LegacyUpnpDevice. It carries two type constants: Urn for
 * version 1 and Urn2 for version 2 of the device type.
 */
using System.Xml.Serialization;

namespace AlveMex.Data {
    public class UpnpMediaRenderer1 : LegacyUpnpDevice {
        [XmlIgnore]
        public override string Description =>
            "UPnP Media Renderer";

        [XmlIgnore]
        public override string Logo =>
            "upnp.png";

        public const string Urn = "urn:schemas-upnp-org:device:MediaRenderer:1";
        public const string Urn2 = "urn:schemas-upnp-org:device:MediaRenderer:2";
    }
}
