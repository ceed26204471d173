/*
 * Layout control for web content: Html and Url are plain attributes, while a WebBrowser.Url child
 * element can carry a multi-binding instead. Auto-refresh settings are kept as strings, and the
 * Triggers override lists the four trigger types it may contain.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class WebBrowser : BaseControl1
    {
        [XmlAttribute]
        public string Html { get; set; }

        [XmlAttribute]
        public string Url { get; set; }

        [XmlElement(nameof(WebBrowser) + "." + nameof(Url))]
        public MultiBindingProperty MultiBindingUrl { get; set; }

        #region AutoRefresh
        [XmlAttribute]
        public string AutoRefresh { get; set; }

        [XmlAttribute]
        public string AutoRefreshInterval { get; set; }
        #endregion

        #region Triggers
        [XmlArray(nameof(WebBrowser) + "." + nameof(Triggers))]
        [XmlArrayItem(typeof(EventTrigger))]
        [XmlArrayItem(typeof(MultiDataTrigger))]
        [XmlArrayItem(typeof(Trigger))]
        [XmlArrayItem(typeof(DataTrigger))]
        public override List<TriggerBase> Triggers { get; set; }
        #endregion
    }
}
