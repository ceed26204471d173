/*
 * Describes a color through four attributes that XmlSerializer reads and writes.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class ThemeColor
    {
        /// <summary>
        /// The initializer and DefaultValue agree on 1, so a missing attribute reads as 1, and an
        /// opacity of exactly 1 is left out when writing.
        /// </summary>
        [DefaultValue(1d)]
        [XmlAttribute]
        public double Opacity
        {
            get;
            set;
        } = 1.0;

        [XmlAttribute]
        public ThemeColorType Theme
        {
            get;
            set;
        }

        [XmlAttribute]
        public string Custom
        {
            get;
            set;
        }

        [XmlAttribute]
        public string ColorVariable
        {
            get;
            set;
        }
    }
}
