/*
 * Maps a grid-layout selector to XML: sizing and spacing as string attributes, and items and
 * triggers as GridView-prefixed property elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class GridView : BaseSelector
    {
        /// <summary>
        /// The "-1" default applies when the attribute is absent on read, and it is still written
        /// out when left unchanged.
        /// </summary>
        [XmlAttribute()]
        public string Columns { get; set; } = "-1";


        [XmlAttribute()]
        public string ItemWidth { get; set; }


        [XmlAttribute()]
        public string HorizontalSpacing { get; set; }


        [XmlAttribute()]
        public string VerticalSpacing { get; set; }


        [XmlArray("GridView.Items")]
        [XmlArrayItem(typeof(GridViewItem))]
        public override List<ListItem> Items { get; set; }


        [XmlArray("GridView.Triggers")]
        [XmlArrayItem(typeof(EventTrigger))]
        [XmlArrayItem(typeof(MultiDataTrigger))]
        [XmlArrayItem(typeof(Trigger))]
        [XmlArrayItem(typeof(DataTrigger))]
        public override List<TriggerBase> Triggers { get; set; }
    }
}
