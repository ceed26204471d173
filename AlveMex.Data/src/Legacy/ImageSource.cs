/*
 * Image reference given by a fixed image name, an image variable, or a list of ImageSelectorItem
 * pairs with a selector variable name.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlveMex.Data.Legacy
{
    public class ImageSource
    {
        [XmlAttribute]
        public string ImageName { get; set; }
        /// <summary>
        /// The entries sit inside an ImageSource.ImageSelector wrapper element.
        /// </summary>
        [XmlArray("ImageSource.ImageSelector")]
        public List<ImageSelectorItem> ImageSelector { get; set; }
        [XmlAttribute]
        public string ImageSelectorVariable { get; set; }
        [XmlAttribute]
        public string ImageVariable { get; set; }
    }
}
