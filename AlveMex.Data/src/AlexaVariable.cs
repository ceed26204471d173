/*
 * Serializable variable type that adds a device name, stored as an XML attribute.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class AlexaVariable : BaseDeviceVariable
    {
        [XmlAttribute]
        public string DeviceName { get; set; }
    }
}
