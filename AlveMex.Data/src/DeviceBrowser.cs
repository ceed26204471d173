using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Tabbed device tile browser.
    /// </summary>
    public class DeviceBrowser : BaseControl1
    {
        /// <summary>
        /// Width in pixels of the device tiles.
        /// </summary>
        [XmlAttribute]
        public string TileWidth { get; set; } = "157";

        /// <summary>
        /// Height in pixels of the device tiles.
        /// </summary>
        [XmlAttribute]
        public string TileHeight { get; set; } = "157";

        /// <summary>
        /// Horizontal space in pixels between tiles.
        /// </summary>
        [XmlAttribute]
        public string HorizontalSpacing { get; set; } = "6";

        /// <summary>
        /// Vertical space in pixels between tiles.
        /// </summary>
        [XmlAttribute]
        public string VerticalSpacing { get; set; } = "6";

        /// <summary>
        /// Horizontal content alignment in widget placeholder.
        /// </summary>
        [XmlAttribute]
        public string HorizontalContentAlignment { get; set; }

        /// <summary>
        ///Vertical content alignment in widget placeholder.
        /// </summary>
        [XmlAttribute]
        public string VerticalContentAlignment { get; set; }

        /// <summary>
        /// Optional Device group in case this device browser is
        /// part of multiple browsers.
        /// </summary>
        [XmlAttribute]
        public string DeviceGroup { get; set; }

        /// <summary>
        /// Optional Group in this control this browser is in.
        /// </summary>
        [XmlAttribute]
        public string Group { get; set; }

        /// <summary>
        /// Background color.
        /// </summary>
        [XmlAttribute]
        public string Background { get; set; }

        /// <summary>
        /// Triggers.
        /// </summary>
        [XmlArray("DeviceBrowser.Triggers")]
        [XmlArrayItem(typeof(EventTrigger))]
        [XmlArrayItem(typeof(MultiDataTrigger))]
        [XmlArrayItem(typeof(Trigger))]
        [XmlArrayItem(typeof(DataTrigger))]
        public override List<TriggerBase> Triggers { get; set; }
    }
}
