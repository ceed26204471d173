/*
 * Shared shape for list-style selectors. Appearance and item members are abstract and ignored
 * here, so ComboBox and GridView can give them control-specific element names. Item layout
 * settings and the selection-changed handler name are plain attributes.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlveMex.Data.Legacy
{
    public abstract class BaseSelector : BaseControl1
    {
        [XmlIgnore]
        public abstract TextAppearanceProperty Appearance { get; set; }
        [XmlIgnore]
        public abstract TextAppearanceProperty ItemAppearance { get; set; }
        [XmlIgnore]
        public abstract TextAppearanceProperty SelectedItemAppearance { get; set; }
        [XmlIgnore]
        public abstract List<ListItem> Items { get; set; }
        [XmlAttribute]
        public string SelectionChanged { get; set; }
        [XmlAttribute]
        public string ApplyForegroundToImage { get; set; }
        [XmlAttribute]
        public string ImageMargin { get; set; }
        [XmlAttribute]
        public string TextMargin { get; set; }
        /// <summary>
        /// A value type with no DefaultValue, so it is always written, as 0 when never set.
        /// </summary>
        [XmlAttribute]
        public double ItemHeight { get; set; }
        [XmlAttribute]
        public string ItemAlignment { get; set; }
        [XmlAttribute]
        public string ImageAlignment { get; set; }
        [XmlAttribute]
        public string TextAlignment { get; set; }
        [XmlAttribute]
        public string SelectedValueVariable { get; set; }
    }
}
