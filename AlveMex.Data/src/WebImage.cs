/*
 * Layout control for an image whose source is given either as an attribute or, through a
 * WebImage.Source element, as a multi-binding. Stretch defaults to Uniform when the attribute is
 * missing, and Triggers accepts four trigger types.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class WebImage : BaseControl1
    {
        [XmlAttribute]
        public string AutoRefresh { get; set; }

        [XmlAttribute]
        public string AutoRefreshInterval { get; set; }

        [XmlAttribute]
        public string Source { get; set; }

        [XmlElement(nameof(WebImage)+"."+nameof(Source))]
        public MultiBindingProperty MultiBindingSource { get; set; }

        [XmlAttribute]
        public Stretch Stretch { get; set; } = Stretch.Uniform;

        #region Triggers
        [XmlArray(nameof(WebImage) + "." + nameof(Triggers))]
        [XmlArrayItem(typeof(EventTrigger))]
        [XmlArrayItem(typeof(MultiDataTrigger))]
        [XmlArrayItem(typeof(Trigger))]
        [XmlArrayItem(typeof(DataTrigger))]
        public override List<TriggerBase> Triggers { get; set; }
        #endregion
    }
}
