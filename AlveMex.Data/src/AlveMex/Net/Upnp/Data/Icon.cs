using System.Xml.Serialization;

namespace AlveMex.Net.Upnp.Data
{
    /// <summary>
    /// A device icon.
    /// </summary>
    [XmlType("icon")]
    public class Icon
    {
        /// <summary>
        /// The path to the icon.
        /// </summary>
        [XmlElement("url")]
        public string UrlFragment { get; set; }

        /// <summary>
        /// The type of icon.
        /// </summary>
        [XmlElement("mimetype")] public string MimeType { get; set; }

        /// <summary>
        /// Icon width.
        /// </summary>
        [XmlElement("width")]
        public int Width { get; set; }

        /// <summary>
        /// Icon height.
        /// </summary>
        [XmlElement("height")]
        public int Height { get; set; }

        /// <summary>
        /// Bits per pixel.
        /// </summary>
        [XmlElement("depth")]
        public int Depth { get; set; }
    }
}
