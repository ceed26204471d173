/*
 * Maps a grid element to XML: Background as an attribute, and column definitions, row definitions
 * and triggers as Grid-prefixed property elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class Grid : Panel
    {
        [XmlAttribute()]
        public string Background { get; set; }


        /// <summary>
        /// Definition items are qualified with the WPF presentation namespace, as are the row
        /// definitions below.
        /// </summary>
        [XmlArray("Grid.ColumnDefinitions")]
        [XmlArrayItem(typeof(ColumnDefinition), Namespace = ("http://schemas.microsoft.com/winfx/2006/xaml/presentation"))]
        public List<ColumnDefinition> ColumnDefinitions { get; set; }

        [XmlArray("Grid.RowDefinitions")]
        [XmlArrayItem(typeof(RowDefinition), Namespace = ("http://schemas.microsoft.com/winfx/2006/xaml/presentation"))]
        public List<RowDefinition> RowDefinitions { get; set; }



        /// <summary>
        /// Overriding lets the trigger list use the Grid.Triggers wrapper element.
        /// </summary>
        [XmlArray("Grid.Triggers")]
        [XmlArrayItem(typeof(EventTrigger))]
        [XmlArrayItem(typeof(MultiDataTrigger))]
        [XmlArrayItem(typeof(Trigger))]
        [XmlArrayItem(typeof(DataTrigger))]
        public override List<TriggerBase> Triggers { get; set; }
    }
}
