/*
 * Holds ProfileToken and Attribute with no XML attributes, so XmlSerializer writes them as child
 * elements.
 */
using System.Xml.Serialization;

namespace AlveMex.Data {
    public class OnvifVariable : BaseDeviceVariable {
        public string ProfileToken { get; set; }
        public string Attribute { get; set; }
    }
}
