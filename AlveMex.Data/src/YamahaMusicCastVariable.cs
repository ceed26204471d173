/*
 * Variable whose only setting is an attribute enum, saved as an XML attribute.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class YamahaMusicCastVariable : BaseDeviceVariable
    {
        #region data properties
        [XmlAttribute]
        public YamahaMusicCastAttribute Attribute { get; set; }
        #endregion
    }
}
