using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Denon or Marantz receiver found over UPnP or entered by address; URI is the base address of
    /// its web interface.
    /// </summary>
    public class DMReceiver : BaseDeviceSource, IUpnpDevice
    {
        #region data properties
        [XmlIgnore]
        public override string Description { get { return "Denon/Marantz Receiver"; } }

        [XmlIgnore]
        public override string Logo { get { return "denon.png"; } }

        [Editor(EditorType.ReadOnly)]
        [XmlAttribute]
        public string UDN { get; set; }

        [Editor(EditorType.ReadOnly)]
        [XmlAttribute]
        public string Manufacturer { get; set; }

        string uri;
        [XmlAttribute]
        public string URI
        {
            get { return uri; }
            set { SetProperty(ref uri, value); }
        }
        #endregion
    }
}
