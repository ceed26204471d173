/*
 * Device source holding a host name, user name and password, each set through SetProperty so bound
 * views see changes; all three are written as XML attributes.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class HeosClient : BaseDeviceSource
    {
        /// <summary>
        /// Device type URN exposed as a constant; being const, it is never written by
        /// XmlSerializer.
        /// </summary>
        public const string Urn = "urn:schemas-denon-com:device:ACT-Denon:1";

        [XmlIgnore]
        public override string Description => "HEOS";

        [XmlIgnore]
        public override string Logo => "heos.png";

        private string hostName;
        private string username;
        private string password;

        [XmlAttribute]
        public string HostName
        {
            get { return hostName; }
            set { SetProperty(ref hostName, value, nameof(HostName)); }
        }

        /// <summary>
        /// Username and Password carry the Unavailable editor marker, unlike HostName.
        /// </summary>
        [Editor(EditorType.Unavailable)]
        [XmlAttribute]
        public string Username
        {
            get { return username; }
            set { SetProperty(ref username, value, nameof(Username)); }
        }

        [Editor(EditorType.Unavailable)]
        [XmlAttribute]
        public string Password
        {
            get { return password; }
            set { SetProperty(ref password, value, nameof(Password)); }
        }
    }
}
