using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Represents a type of variable available for KasaSmart devices.
    /// </summary>
    public class KasaVariable : BaseDeviceVariable
    {
        [XmlAttribute]
        public KasaCategory Category { get; set; }

        [XmlAttribute]
        public string Identifier { get; set; }

        [XmlAttribute]
        public string Attribute { get; set; }

        /// <summary>
        /// ChildIndex defaults to 0 when the attribute is absent.
        /// </summary>
        [XmlAttribute]
        public int ChildIndex { get; set; }
    }
}
