/*
 * A SpotifyMusic source that persists only a linked account name and number, each written through
 * the base SetProperty into its own backing field.
 */
using System.Xml.Serialization;

namespace AlveMex.Data {
    public class SpotifyMusic : BaseDeviceSource {
        [XmlIgnore]
        public override string Description =>
            "Spotify";

        [XmlIgnore]
        public override string Logo =>
            "spotify.png";

        /// <summary>
        /// Tagged ReadOnly for editing, yet publicly settable, so XmlSerializer can restore it on
        /// load.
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

        private string sonosAccountName;
        private string sonosAccountNumber;
    }
}
