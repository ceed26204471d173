/*
 * Color wheel control. The color variable name is an attribute, and visibility is a
 * ColorWheel.Visibility element.
 */
using System.Xml.Serialization;

namespace AlveMex.Data.Legacy
{
    public class ColorWheel : BaseControl1
    {
        [XmlAttribute]
        public string ColorVariable { get; set; }
        [XmlElement("ColorWheel.Visibility")]
        public override VisibilityProperty Visibility { get; set; }
    }
}
