/*
 * Pairs a selector value with a camera name, both written as attributes.
 */
using System.Xml.Serialization;

namespace AlveMex.Data.Legacy
{
    public class IPCameraSelectorItem
    {
        [XmlAttribute]
        public string Value { get; set; }
        [XmlAttribute]
        public string IPCamera { get; set; }
    }
}
