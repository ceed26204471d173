/*
 * Variable located by a Category enum plus Identifier and Attribute strings, all three written as
 * XML attributes.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class ZipatoVariable : BaseDeviceVariable
    {
        #region data properties
        [XmlAttribute]
        public ZipatoCategory Category { get; set; }

        [XmlAttribute]
        public string Identifier { get; set; }

        [XmlAttribute]
        public string Attribute { get; set; }
        #endregion
    }
}
