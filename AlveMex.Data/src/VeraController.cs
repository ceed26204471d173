/*
 * Holds a VeraController's login, host address, serial number, version and cloud access flag as
 * XML attributes. Most settable values write through the base SetProperty into private fields,
 * while Version is a plain auto-property. HostName is a separate member that is marked obsolete,
 * hidden from property browsers and tagged Unavailable.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace AlveMex.Data {
    public class VeraController : BaseDeviceSource {
        [XmlIgnore]
        public override string Description =>
            "Vera";

        [XmlIgnore]
        public override string Logo =>
            "vera.png";

        [XmlAttribute]
        public string UserName {
            get { return this.userName; }
            set { SetProperty(ref this.userName, value); }
        }

        [Editor(EditorType.PasswordBox)]
        [XmlAttribute]
        public string Password {
            get { return this.password; }
            set { SetProperty(ref this.password, value); }
        }

        /// <summary>
        /// Host carries the "IP Address" display label. It is distinct from the obsolete HostName
        /// below, which has its own backing field.
        /// </summary>
        [XmlAttribute]
        [Description("IP Address")]
        public string Host {
            get { return this.host; }
            set { SetProperty(ref this.host, value); }
        }

        [Editor(EditorType.ReadOnly)]
        [XmlAttribute]
        public string SerialNumber {
            get { return this.serialNumber; }
            set { SetProperty(ref this.serialNumber, value); }
        }

        [Editor(EditorType.ReadOnly)]
        [XmlAttribute]
        public VeraVersion Version { get; set; }

        /// <summary>
        /// The false flag on Obsolete means code that uses HostName still builds, with a warning
        /// rather than an error.
        /// </summary>
        [Obsolete("This property has been deprecated and should no longer be used.", false), Browsable(false), Editor(EditorType.Unavailable)]
        [XmlAttribute]
        public string HostName {
            get
            {
                return this.hostName;
            }

            set
            {
                SetProperty(ref this.hostName, value);
            }
        }

        [XmlAttribute]
        public bool EnableCloudAccess {
            get { return this.enableCloudAccess; }
            set { SetProperty(ref this.enableCloudAccess, value); }
        }

        private string userName;
        private string password;
        private string host;
        private string serialNumber;
        private string hostName;
        /// <summary>
        /// Starts true and stays true when the EnableCloudAccess attribute is absent from the XML.
        /// </summary>
        private bool enableCloudAccess = true;
    }
}
