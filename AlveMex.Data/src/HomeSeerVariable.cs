/*
 * Variable selecting a HomeSeer item by category and numeric Identifier, plus a free-text
 * attribute name.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class HomeSeerVariable : BaseDeviceVariable
    {
        [XmlAttribute]
        public HomeSeerCategory Category { get; set; }

        [XmlAttribute]
        public int Identifier { get; set; }

        [XmlAttribute]
        public string Attribute { get; set; }
    }
}
