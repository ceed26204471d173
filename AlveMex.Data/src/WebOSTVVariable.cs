/*
 * Variable on the TV source, addressed by two free-form strings that are saved as XML attributes.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class WebOSTVVariable : BaseDeviceVariable
    {
        #region data properties
        [XmlAttribute]
        public string Identifier { get; set; }

        [XmlAttribute]
        public string Attribute { get; set; }
        #endregion
    }
}
