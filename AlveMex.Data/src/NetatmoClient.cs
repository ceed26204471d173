/*
 * Stores a NetatmoClient source's account email as an XML attribute, with a fixed description and
 * logo that stay out of XML.
 */
using System.Xml.Serialization;

namespace AlveMex.Data {
    public class NetatmoClient : BaseDeviceSource {
        [XmlIgnore]
        public override string Description =>
            "Netatmo";

        [XmlIgnore]
        public override string Logo =>
            "netatmo.png";

        /// <summary>
        /// Writes go through the base SetProperty on the private email field rather than through an
        /// auto-property.
        /// </summary>
        [XmlAttribute]
        [Editor(EditorType.ReadOnly)]
        public string Email {
            get { return this.email; }
            set { SetProperty(ref this.email, value); }
        }

        private string email;
    }
}
