using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Addresses one attribute of a device by its id and key; Uiid is the device model and Channel
    /// the outlet of a multi-channel device.
    /// </summary>
    public class EwelinkVariable : BaseDeviceVariable
    {
        #region data properties
        [XmlAttribute]
        public EwelinkCategory Category { get; set; }

        [XmlAttribute]
        public string Attribute { get; set; }

        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string Key { get; set; }

        [XmlAttribute]
        public int Uiid { get; set; }

        [XmlAttribute]
        public int Channel { get; set; }
        #endregion
    }
}
