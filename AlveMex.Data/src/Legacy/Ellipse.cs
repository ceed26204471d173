/*
 * Ellipse shape with only a visibility and a shape appearance, each an Ellipse.X property element.
 */
using System.Xml.Serialization;

namespace AlveMex.Data.Legacy
{
    public class Ellipse : BaseControl1
    {
        [XmlElement("Ellipse.Visibility")]
        public override VisibilityProperty Visibility { get; set; }
        [XmlElement("Ellipse.Appearance")]
        public ShapeAppearanceProperty Appearance { get; set; }
    }
}
