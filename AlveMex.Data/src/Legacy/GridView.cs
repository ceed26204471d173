/*
 * Tiled selector with column count, item width and spacing attributes. It maps the abstract
 * members of BaseSelector to GridView.X elements and places its items in a GridView.Items wrapper.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlveMex.Data.Legacy
{
    public class GridView : BaseSelector
    {
        /// <summary>
        /// Starts at -1 and has no DefaultValue, so it is written even when unchanged.
        /// </summary>
        [XmlAttribute]
        public int Columns { get; set; } = -1;
        /// <summary>
        /// NaN is the starting width, and it is written out as the text NaN.
        /// </summary>
        [XmlAttribute]
        public double ItemWidth { get; set; } = double.NaN;
        [XmlAttribute]
        public double HorizontalSpacing { get; set; }
        [XmlAttribute]
        public double VerticalSpacing { get; set; }

        [XmlArray("GridView.Items")]
        public override List<ListItem> Items { get; set; }
        [XmlElement("GridView.Visibility")]
        public override VisibilityProperty Visibility { get; set; }
        [XmlElement("GridView.Appearance")]
        public override TextAppearanceProperty Appearance { get; set; }
        [XmlElement("GridView.ItemAppearance")]
        public override TextAppearanceProperty ItemAppearance { get; set; }
        [XmlElement("GridView.SelectedItemAppearance")]
        public override TextAppearanceProperty SelectedItemAppearance { get; set; }
    }
}
