using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Attribute is an enum, written to XML by member name.
    /// </summary>
    public class DMReceiverVariable : BaseDeviceVariable
    {
        #region data properties
        [XmlAttribute]
        public DMReceiverAttribute Attribute { get; set; }
        #endregion
    }
}
