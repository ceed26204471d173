using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Home center controller reached at Protocol://HostName:Port with basic authentication.
    /// </summary>
    public class FghcClient : BaseDeviceSource
    {
        #region data properties
        [XmlIgnore]
        public override string Description { get { return "Fibaro Home Center"; } }

        [XmlIgnore]
        public override string Logo { get { return "fibaro.png"; } }

        string hostName;
        [XmlAttribute]
        public string HostName
        {
            get { return hostName; }
            set { SetProperty(ref hostName, value); }
        }

        /// <summary>
        /// Defaults to 80 when the attribute is missing.
        /// </summary>
        [XmlAttribute]
        public int Port { get; set; } = 80;

        [XmlAttribute]
        public FghcProtocol Protocol { get; set; }

        [XmlAttribute]
        public FghcVersion Version { get; set; }

        string username;
        [XmlAttribute]
        public string Username
        {
            get { return username; }
            set { SetProperty(ref username, value); }
        }

        string password;
        [XmlAttribute]
        public string Password
        {
            get { return password; }
            set { SetProperty(ref password, value); }
        }
        #endregion
    }
}
