/*
 * Device source for a TV. HostName and ClientKey store through the base class's SetProperty using
 * explicit backing fields. The MAC addresses and UDN are plain auto-properties that are read-only
 * in the editor.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class WebOSTV : BaseDeviceSource
    {
        #region data properties
        [XmlIgnore]
        public override string Description { get { return "LG webOS TV"; } }

        [XmlIgnore]
        public override string Logo { get { return "lg.png"; } }

        string hostName;
        [XmlAttribute]
        public string HostName
        {
            get { return hostName; }
            set { SetProperty(ref hostName, value); }
        }

        /// <summary>
        /// Backing field for ClientKey, declared here apart from its property.
        /// </summary>
        string clientKey;

        [XmlAttribute]
        [Editor(EditorType.ReadOnly)]
        public string WiredMac { get; set; }

        [XmlAttribute]
        [Editor(EditorType.ReadOnly)]
        public string WifiMac { get; set; }

        [XmlAttribute]
        [Editor(EditorType.ReadOnly)]
        public string UDN { get; set; }

        /// <summary>
        /// Written to and read from XML like the others, but marked EditorType.Unavailable rather
        /// than ReadOnly.
        /// </summary>
        [XmlAttribute]
        [Editor(EditorType.Unavailable)]
        public string ClientKey
        {
            get { return clientKey; }
            set { SetProperty(ref clientKey, value); }
        }
        #endregion
    }
}
