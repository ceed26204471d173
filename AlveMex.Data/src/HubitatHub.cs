/*
 * Stores how to reach a Hubitat hub: host, app id, access token, optional hub id and a
 * cloud-access switch. Every persisted property routes its writes through SetProperty from the
 * base class. The Description attributes give Host and HubId their editor labels.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Represents a Hubitat device.
    /// </summary>
    public class HubitatHub : BaseDeviceSource
    {
        [XmlIgnore]
        public override string Description => "Hubitat";

        [XmlIgnore]
        public override string Logo => "hubitat.png";

        private string host;
        [XmlAttribute]
        [Description("IP Address")]
        public string Host { get { return host; } set { SetProperty(ref host, value); } }
        private string appId;
        [XmlAttribute]
        public string AppId { get { return appId; } set { SetProperty(ref appId, value); } }
        private string accessToken;
        [XmlAttribute]
        public string AccessToken { get { return accessToken; } set { SetProperty(ref accessToken, value); } }
        private string hubId;
        [XmlAttribute]
        [Description("Hub Id (Optional)")]
        public string HubId { get { return hubId; } set { SetProperty(ref hubId, value); } }
        /// <summary>
        /// Starts true, so a saved file without the EnableCloudAccess attribute loads with cloud
        /// access on.
        /// </summary>
        private bool enableCloudAccess = true;
        [XmlAttribute]
        public bool EnableCloudAccess { get { return enableCloudAccess; } set { SetProperty(ref enableCloudAccess, value); } }
    }
}
