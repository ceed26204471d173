/*
 * Variable whose only setting is an attribute enum, saved as an XML attribute.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class YamahaReceiverVariable : BaseDeviceVariable
    {
        #region data properties
        [XmlAttribute]
        public YamahaReceiverAttribute Attribute { get; set; }
        #endregion
    }
}
