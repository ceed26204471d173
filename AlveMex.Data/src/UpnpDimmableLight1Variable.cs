/*
 * Selects one UpnpDimmableLightAttribute value, stored as an XML attribute.
 */
using System.Xml.Serialization;
namespace AlveMex.Data {

    public class UpnpDimmableLight1Variable : BaseDeviceVariable {
        [XmlAttribute]
        public UpnpDimmableLightAttribute Attribute { get; set; }
    }
}
