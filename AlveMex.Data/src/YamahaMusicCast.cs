/*
 * Device source that also implements IUpnpDevice. UDN is read-only in the editor, URI stores
 * through SetProperty, and RefreshRate defaults to 1000.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class YamahaMusicCast : BaseDeviceSource, IUpnpDevice
    {
        #region data properties
        [XmlIgnore]
        public override string Description { get { return "Yamaha MusicCast"; } }

        [XmlIgnore]
        public override string Logo { get { return "yamaha.png"; } }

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
        /// The initializer runs before XmlSerializer reads attributes, so a file without
        /// RefreshRate keeps 1000 rather than 0.
        /// </summary>
        [XmlAttribute]
        public int RefreshRate { get; set; } = 1000;
        #endregion
    }
}
