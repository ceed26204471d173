/*
 * Temperature picker control. The temperature variable name is an attribute, and visibility is a
 * ColorTemperaturePicker.Visibility element.
 */
using System.Xml.Serialization;

namespace AlveMex.Data.Legacy
{
    public class ColorTemperaturePicker : BaseControl1
    {
        [XmlAttribute]
        public string TemperatureVariable { get; set; }
        [XmlElement("ColorTemperaturePicker.Visibility")]
        public override VisibilityProperty Visibility { get; set; }
    }
}
