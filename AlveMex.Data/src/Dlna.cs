/*
 * Gives the Dlna source kind a fixed UPnP description and logo, both kept out of XML.
 */
using System.Xml.Serialization;

namespace AlveMex.Data {

    public class Dlna : BaseSourceInfo {
        [XmlIgnore]
        public override string Description =>
            "UPnP";

        [XmlIgnore]
        public override string Logo =>
            "upnp.png";
    }
}
