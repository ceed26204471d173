using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Cloud account of smart switches and plugs (signed in with Username, an e-mail address or a
    /// phone number, and Password); the variables carry each device's id and key.
    /// </summary>
    public class Ewelink : BaseDeviceSource
    {
        #region data properties
        [XmlIgnore]
        public override string Description { get { return "eWeLink"; } }

        [XmlIgnore]
        public override string Logo { get { return "ewelink.png"; } }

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
