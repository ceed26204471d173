/*
 * Describes an icon control for XML: each setting is a raw string attribute, and triggers are
 * written as a child list named IconElement.Triggers.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace AlveMex.Data
{
    public class IconElement : BaseControl1
    {
        [XmlAttribute]
        public string IconSize { get;set;}
        [XmlAttribute]
        public string Icon { get;set;}
        [XmlAttribute]
        public string Background { get;set;}
        [XmlAttribute]
        public string Foreground { get;set;}
        [XmlAttribute]
        public string ShowAsMonochrome { get;set;}
        /// <summary>
        /// The list element name follows the XAML Class.Property style, and each child element maps
        /// to one of the four listed trigger types.
        /// </summary>
        [XmlArray(nameof(IconElement) + "." + nameof(Triggers))]
        [XmlArrayItem(typeof(EventTrigger))]
        [XmlArrayItem(typeof(MultiDataTrigger))]
        [XmlArrayItem(typeof(Trigger))]
        [XmlArrayItem(typeof(DataTrigger))]
        public override List<TriggerBase> Triggers { get; set; }
    }

}
