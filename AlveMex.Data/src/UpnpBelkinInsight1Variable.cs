/*
 * Selects one UpnpBelkinInsightAttribute value, stored as an XML attribute.
 */
using System.Xml.Serialization;

namespace AlveMex.Data {

    public class UpnpBelkinInsight1Variable : BaseDeviceVariable {
        [XmlAttribute]
        public UpnpBelkinInsightAttribute Attribute { get; set; }
    }
}
