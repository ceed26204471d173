/*
 * A variable selecting one dimmer attribute, which is saved as an XML attribute.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class UpnpBelkinDimmer1Variable : BaseDeviceVariable
    {
        [XmlAttribute]
        public UpnpBelkinDimmerAttribute Attribute { get; set; }
    }
}
