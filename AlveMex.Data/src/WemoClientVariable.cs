/*
 * Variable that names a device by an Id string and picks a value with an attribute enum, both
 * saved as XML attributes.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class WemoClientVariable : BaseDeviceVariable
    {
        #region data properties
        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public WemoClientAttribute Attribute { get; set; }
        #endregion
    }
}
