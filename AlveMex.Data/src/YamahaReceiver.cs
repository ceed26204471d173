/*
 * Device source laid out like the other IUpnpDevice type. It adds HostName, which is saved in XML
 * but marked EditorType.Unavailable in the editor.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class YamahaReceiver : BaseDeviceSource, IUpnpDevice
    {
        #region data properties
        [XmlIgnore]
        public override string Description { get { return "Yamaha Receiver"; } }

        [XmlIgnore]
        public override string Logo { get { return "yamaha.png"; } }

        [Editor(EditorType.Unavailable)]
        [XmlAttribute]
        public string HostName { get; set; }

        [Editor(EditorType.ReadOnly)]
        [XmlAttribute]
        public string UDN { get; set; }

        string uri;
        [XmlAttribute]
        public string URI
        {
            get { return uri; }
            set { SetProperty(ref uri, value); }
        }

        /// <summary>
        /// Starts at 1000 and keeps that value when the XML has no RefreshRate attribute, because
        /// the initializer runs at construction.
        /// </summary>
        [XmlAttribute]
        public int RefreshRate { get; set; } = 1000;
        #endregion
    }
}
