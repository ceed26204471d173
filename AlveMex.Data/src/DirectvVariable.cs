using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Maps one variable to a satellite receiver value by identifier and attribute name; an
    /// attribute starting with "$" is a JSON path into the receiver's answer.
    /// </summary>
    public class DirectvVariable : BaseDeviceVariable
    {
        #region data properties
        [XmlAttribute]
        public string Identifier { get; set; }

        [XmlAttribute]
        public string Attribute { get; set; }
        #endregion
    }
}
