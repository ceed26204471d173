/*
 * Base for appearance settings: font fields are stored as string XML attributes, while border and
 * color values are left out of XML and supplied by derived types.
 */
using System.Xml;
using System.Xml.Serialization;

namespace AlveMex.Data.Legacy
{
    public abstract class AppearanceBase
    {
		[XmlAttribute]
        public string FontWeight { get; set; }

		[XmlAttribute]
		public string FontStyle { get; set; }
		
        [XmlAttribute]
        public string FontSize { get; set; }

		[XmlAttribute]
		public string FontFamily { get; set; }

		/// <summary>
		/// Abstract, so every derived type must provide its own storage for this value.
		/// </summary>
		[XmlIgnore]
		public abstract ThemeColorProperty Border { get; set; }

		[XmlIgnore]
		public virtual double BorderThickness { get; set; }

		[XmlIgnore]
		public virtual double BorderRadius { get; set; }

		[XmlIgnore]
		public abstract ThemeColorProperty Background { get; set; }

		[XmlIgnore]
		public abstract ThemeColorProperty Foreground { get; set; }
    }
}
