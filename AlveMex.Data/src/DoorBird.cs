using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Door station reached at Host:Port; Mac lets a moved station be found again by discovery.
    /// </summary>
    public class DoorBird : BaseDeviceSource
    {
        #region data properties
        [XmlIgnore]
        public override string Description { get { return "DoorBird"; } }

        [XmlIgnore]
        public override string Logo { get { return "doorbird.png"; } }

        string host;
        [XmlAttribute]
        public string Host
        {
            get { return host; }
            set { SetProperty(ref host, value); }
        }

        /// <summary>
        /// Defaults to 80 when the attribute is missing.
        /// </summary>
        [XmlAttribute]
        public int Port { get; set; } = 80;

        [Editor(EditorType.ReadOnly)]
        [XmlAttribute]
        public string Mac { get; set; }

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
