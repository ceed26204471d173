/*
 * Variable on the bridge, located by a Category enum, an Identifier string and an Attribute enum,
 * all saved as XML attributes.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class WeMoLinkVariable : BaseDeviceVariable
    {
        #region data properties
        [XmlAttribute]
        public WeMoLinkCategory Category { get; set; }

        [XmlAttribute]
        public string Identifier { get; set; }

        [XmlAttribute]
        public WeMoLinkAttribute Attribute { get; set; }
        #endregion
    }
}
