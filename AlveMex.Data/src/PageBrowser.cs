/*
 * Describes a control that shows another page: Device, Page and Background are string attributes,
 * and triggers are written as PageBrowser.Triggers.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace AlveMex.Data
{
    public class PageBrowser : BaseControl1
    {
        [XmlAttribute] 
        public string Device { get; set; }
        [XmlAttribute]
        public string Background { get; set;}
        [XmlArray(nameof(PageBrowser) + "." + nameof(Triggers))]
        [XmlArrayItem(typeof(EventTrigger))]
        [XmlArrayItem(typeof(MultiDataTrigger))]
        [XmlArrayItem(typeof(Trigger))]
        [XmlArrayItem(typeof(DataTrigger))]
        public override List<TriggerBase> Triggers { get; set; }
        [XmlAttribute]
        public string Page { get; set;}
    }
}
