/*
 * Stores OAuth client credentials, service and redirect URIs and a password for a Lightify
 * account. URI and RedirectURI start from private constants, so files without those attributes
 * load with the built-in endpoints. The other stored fields start null.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Represents an Osram Lightify system.
    /// </summary>
    public class LightifyClient : BaseDeviceSource
    {
        private const string DefaultURI = "https://na.lightify-api.com";
        private const string DefaultRedirectURI = "http://app.example/oauth/lightify";
        [XmlIgnore]
        public override string Description => "Osram Lightify";
        [XmlIgnore]
        public override string Logo => "osram.png";
        [XmlAttribute]
        public string OAuthClientID { get; set; }
        [XmlAttribute]
        public string OAuthClientSecret { get; set; }
        [XmlAttribute]
        public string URI { get; set; } = DefaultURI;
        [XmlAttribute]
        public string RedirectURI { get; set; } = DefaultRedirectURI;
        [XmlAttribute]
        public string Password { get; set; }
    }
}
