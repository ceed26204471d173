/*
 * A TuneInRadio source whose only stored setting is a zip code, written through the base
 * SetProperty into a private field.
 */
using System.Xml.Serialization;

namespace AlveMex.Data {
    public class TuneInRadio : BaseDeviceSource {
        [XmlIgnore]
        public override string Description =>
            "TuneIn";

        [XmlIgnore]
        public override string Logo =>
            "tunein.png";

        [XmlAttribute]
        public string ZipCode {
            get { return this.zipCode; }
            set { SetProperty(ref this.zipCode, value); }
        }

        private string zipCode;
    }
}
