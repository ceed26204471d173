/*
 * A RussoundController source whose only stored setting is HostName; its description and logo are
 * fixed strings excluded from XML.
 */
using System.Xml.Serialization;

namespace AlveMex.Data {

    public class RussoundController : BaseDeviceSource {
        [XmlIgnore]
        public override string Description =>
                "Russound";

        [XmlIgnore]
        public override string Logo =>
                "russound.jpg";

        [XmlAttribute]
        public string HostName { get; set; }
    }
}
