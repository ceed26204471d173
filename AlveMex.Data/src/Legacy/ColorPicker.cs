/*
 * Color picker control. The color variable name is an attribute, and visibility is a
 * ColorPicker.Visibility element.
 */
using System.Xml.Serialization;

namespace AlveMex.Data.Legacy
{
    public class ColorPicker : BaseControl1
    {
        [XmlAttribute]
        public string ColorVariable { get; set; }
        [XmlElement("ColorPicker.Visibility")]
        public override VisibilityProperty Visibility { get; set; }
    }
}
