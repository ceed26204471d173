using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Bound to a part of the door station by Id, such as "camera:1" or "relay:1", and an attribute.
    /// </summary>
    public class DoorbirdVariable : BaseDeviceVariable
    {
        #region data properties
        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string Attribute { get; set; }
        #endregion
    }
}
