/*
 * Drop-down selector that gives the abstract members of BaseSelector ComboBox.X element names.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlveMex.Data.Legacy
{
    public class ComboBox : BaseSelector
    {
        [XmlElement("ComboBox.Appearance")]
        public override TextAppearanceProperty Appearance { get; set; }
        [XmlElement("ComboBox.ItemAppearance")]
        public override TextAppearanceProperty ItemAppearance { get; set; }
        [XmlElement("ComboBox.SelectedItemAppearance")]
        public override TextAppearanceProperty SelectedItemAppearance { get; set; }

        /// <summary>
        /// XmlArray wraps the entries in a single ComboBox.Items element with the entries as its
        /// children. A null list writes no wrapper.
        /// </summary>
        [XmlArray("ComboBox.Items")]
        public override List<ListItem> Items { get; set; }
        [XmlElement("ComboBox.Visibility")]
        public override VisibilityProperty Visibility { get; set; }
    }
}
