/*
 * Pairs a selector value with an image name, both written as attributes.
 */
using System.Xml.Serialization;

namespace AlveMex.Data.Legacy
{
    public class ImageSelectorItem
    {
        [XmlAttribute]
        public string Value { get; set; }
        [XmlAttribute]
        public string ImageName { get; set; }
    }
}
