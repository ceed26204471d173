using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Attribute is an enum, written to XML by member name.
    /// </summary>
    public class DropcamVariable : BaseDeviceVariable
    {
        #region data properties
        [XmlAttribute]
        public DropcamAttribute Attribute { get; set; }
        #endregion
    }
}
