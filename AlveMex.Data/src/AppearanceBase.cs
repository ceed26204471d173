using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// The base of all appearance properties.
    /// </summary>
    public abstract class AppearanceBase
    {
        /// <summary>
        /// Border color of the element.
        /// </summary>
        [XmlIgnore]
        public abstract ThemeColorProperty Border { get; set; }

        /// <summary>
        /// Background color of the element.
        /// </summary>
        [XmlIgnore]
        public abstract ThemeColorProperty Background { get; set; }

        /// <summary>
        /// Foreground color of the element.
        /// </summary>
        [XmlIgnore]
        public abstract ThemeColorProperty Foreground { get; set; }

        /// <summary>
        /// Font weight.
        /// </summary>
        [XmlAttribute]
        public string FontWeight { get; set; }

        /// <summary>
        /// Font style.
        /// </summary>
        [XmlAttribute]
        public string FontStyle { get; set; }

        /// <summary>
        /// Font size.
        /// </summary>
        [XmlAttribute]
        public string FontSize { get; set; }

        /// <summary>
        /// Font family.
        /// </summary>
        [XmlAttribute]
        public string FontFamily { get; set; }

        /// <summary>
        /// Gets and sets the border thickness.
        /// </summary>
        [XmlIgnore]
        public virtual double BorderThickness { get; set; }

        /// <summary>
        /// Gets and sets the border radius.
        /// </summary>
        [XmlIgnore]
        public virtual double BorderRadius { get; set; }
    }
}
