/*
 * Variable on the hub whose settings are all XML attributes: a control-type enum plus plain
 * strings naming a device and its type, a group, a scene and an attribute.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class WinkVariable : BaseDeviceVariable
    {
        #region data properties
        [XmlAttribute]
        public WinkControlType ControlType { get; set; }

        [XmlAttribute]
        public string DeviceID { get; set; }

        [XmlAttribute]
        public string DeviceType { get; set; }

        [XmlAttribute]
        public string GroupID { get; set; }

        [XmlAttribute]
        public string Attribute { get; set; }

        /// <summary>
        /// An absent attribute leaves this false, the bool default.
        /// </summary>
        [XmlAttribute]
        public bool UseDesiredStateAsStatus { get; set; }

        [XmlAttribute]
        public string SceneID { get; set; }
        #endregion
    }
}
