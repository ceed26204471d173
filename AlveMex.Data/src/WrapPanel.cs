/*
 * Panel whose background, orientation and item sizes are stored as attribute strings, with a
 * Triggers override under the WrapPanel.Triggers element that accepts four trigger types.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class WrapPanel : Panel
    {
        [XmlAttribute]
        public string Background { get; set; }
        [XmlAttribute]
        public string Orientation { get; set; }
        [XmlAttribute]
        public string ItemWidth { get; set; }
        [XmlAttribute]
        public string ItemHeight { get; set; }

        #region Triggers
        /// <summary>
        /// A trigger object of any other type in this list makes serialization fail.
        /// </summary>
        [XmlArray(nameof(WrapPanel) + "." + nameof(Triggers))]
        [XmlArrayItem(typeof(EventTrigger))]
        [XmlArrayItem(typeof(MultiDataTrigger))]
        [XmlArrayItem(typeof(Trigger))]
        [XmlArrayItem(typeof(DataTrigger))]
        public override List<TriggerBase> Triggers { get; set; }
        #endregion
    }
}
