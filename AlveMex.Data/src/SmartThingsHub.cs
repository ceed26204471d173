/*
 * A SmartThingsHub source that persists only an access token, written through the base
 * SetProperty; its description and logo match SmartThingsClient's.
 */
using System.Xml.Serialization;

namespace AlveMex.Data {
    public class SmartThingsHub : BaseDeviceSource {
        [XmlIgnore]
        public override string Description =>
            "SmartThings";

        [XmlIgnore]
        public override string Logo =>
            "smartthings.png";

        [XmlAttribute]
        public string AccessToken {
            get { return this.accessToken; }
            set { SetProperty(ref this.accessToken, value); }
        }

        private string accessToken;
    }
}
