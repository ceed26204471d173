using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Maps one variable to a device or scene of the home center by identifier and attribute.
    /// </summary>
    public class FghcVariable : BaseDeviceVariable
    {
        #region data properties
        [XmlAttribute]
        public FghcCategory Category { get; set; }

        [XmlAttribute]
        public string Identifier { get; set; }

        [XmlAttribute]
        public string Attribute { get; set; }
        #endregion
    }
}
