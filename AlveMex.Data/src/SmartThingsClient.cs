/*
 * Keeps the OAuth client settings, base URL, endpoint, token and refresh rate for a
 * SmartThingsClient source, all as XML attributes.
 */
using System.Xml.Serialization;

namespace AlveMex.Data {
    public class SmartThingsClient : BaseDeviceSource {
        [XmlIgnore]
        public override string Description =>
            "SmartThings";

        [XmlIgnore]
        public override string Logo =>
            "smartthings.png";

        [XmlAttribute]
        public string OAuthClientID { get; set; }

        [XmlAttribute]
        public string OAuthClientSecret { get; set; }

        private const string DefaultBaseURL = "https://graph.api.smartthings.com";

        [XmlAttribute]
        public string BaseURL { get; set; }

        [XmlAttribute]
        public string Endpoint { get; set; }

        [XmlAttribute]
        public string AccessToken { get; set; }

        /// <summary>
        /// Falls back to DefaultBaseURL when BaseURL is null or empty. For example, a BaseURL of ""
        /// returns the default, while any other text, even a single space, is returned as is.
        /// </summary>
        public string GetBaseURL() {
            if (!string.IsNullOrEmpty(BaseURL)) {
                return BaseURL;
            }
            else {
                return DefaultBaseURL;
            }
        }

        /// <summary>
        /// Defaults to 1000 and keeps that value if the attribute is absent from the XML.
        /// </summary>
        [XmlAttribute]
        public int RefreshRate { get; set; } = 1000;
    }
}
