/*
 * Stores a PandoraRadio source's login and the linked account name and number, all as XML
 * attributes routed through the base SetProperty.
 */
using System.Xml.Serialization;

namespace AlveMex.Data {
    public class PandoraRadio : BaseDeviceSource {
        [XmlIgnore]
        public override string Description =>
            "Pandora";

        [XmlIgnore]
        public override string Logo =>
            "pandora.png";

        [XmlAttribute]
        public string Username {
            get { return this.username; }
            set { SetProperty(ref this.username, value); }
        }

        /// <summary>
        /// The PasswordBox editor tag does not change how Password is serialized: it is stored as a
        /// plain attribute, like Username.
        /// </summary>
        [Editor(EditorType.PasswordBox)]
        [XmlAttribute]
        public string Password {
            get { return this.password; }
            set { SetProperty(ref this.password, value); }
        }

        /// <summary>
        /// The two account fields carry ReadOnly editor tags but still have public setters, so
        /// deserialization can fill them.
        /// </summary>
        [Editor(EditorType.ReadOnly)]
        [XmlAttribute]
        public string SonosAccountName {
            get { return this.sonosAccountName; }
            set { SetProperty(ref this.sonosAccountName, value); }
        }

        [Editor(EditorType.ReadOnly)]
        [XmlAttribute]
        public string SonosAccountNumber {
            get { return this.sonosAccountNumber; }
            set { SetProperty(ref this.sonosAccountNumber, value); }
        }

        private string username;
        private string password;
        private string sonosAccountName;
        private string sonosAccountNumber;
    }
}
