/*
 * Holds the connection settings of an Onvif camera source: credentials, internal and external
 * URLs, an external RTSP port and a read-only URN. Most settable values go through the base
 * SetProperty with private backing fields, while Urn is a plain auto-property. The
 * System.ComponentModel Description attributes give display labels to the properties they mark.
 * They are separate from the overridden Description property, which returns the fixed source
 * label.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace AlveMex.Data {
    public class Onvif : BaseDeviceSource {
        [XmlIgnore]
        public override string Description =>
            "ONVIF";

        [XmlIgnore]
        public override string Logo =>
            "onvif.png";

        /// <summary>
        /// Device is kept only in memory: XmlIgnore means it is never saved or restored.
        /// </summary>
        [XmlIgnore]
        public string Device {
            get { return this.device; }
            set { SetProperty(ref this.device, value); }
        }

        [XmlAttribute]
        public string Username {
            get { return this.username; }
            set { SetProperty(ref this.username, value); }
        }

        [Editor(EditorType.PasswordBox)]
        [XmlAttribute]
        public string Password {
            get { return this.password; }
            set { SetProperty(ref this.password, value); }
        }

        [XmlAttribute]
        [Description("Internal URL")]
        public string InternalUrl {
            get { return this.internalUrl; }
            set { SetProperty(ref this.internalUrl, value); }
        }

        [XmlAttribute]
        [Description("External URL")]
        public string ExternalUrl {
            get { return this.externalUrl; }
            set { SetProperty(ref this.externalUrl, value); }
        }

        /// <summary>
        /// This is an int attribute with no initializer, so it reads back as 0 when it is missing
        /// from the XML.
        /// </summary>
        [XmlAttribute]
        [Description("External RTSP Port")]
        public int ExternalRtspPort {
            get { return this.externalRtspPort; }
            set { SetProperty(ref this.externalRtspPort, value); }
        }

        [Editor(EditorType.ReadOnly)]
        [XmlAttribute]
        [Description("URN")]
        public string Urn { get; set; }

        private string device;
        private string username;
        private string password;
        private string internalUrl;
        private string externalUrl;
        private int externalRtspPort;
    }
}
