/*
 * A dimmable light source that inherits UDN and RootUDN from LegacyUpnpDevice; its Urn const holds
 * the UPnP device type string and is not serialized.
 */
using System.Xml.Serialization;

namespace AlveMex.Data {
    public class UpnpDimmableLight1 : LegacyUpnpDevice {
        [XmlIgnore]
        public override string Description =>
                "UPnP Dimmable Light";

        [XmlIgnore]
        public override string Logo =>
                "http.png";

        public const string Urn = "urn:schemas-upnp-org:device:DimmableLight:1";
    }
}
