/*
 * Persists the Kasa account user name and password, and both pass their writes through
 * SetProperty. Password is edited in a password box, while the name and logo are fixed and not
 * serialized.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Represents a KasaSmart device.
    /// </summary>
    public class KasaClient : BaseDeviceSource
    {
        [XmlIgnore]
        public override string Description => "Kasa Smart";
        [XmlIgnore]
        public override string Logo => "kasa.png";
        private string username;
        [XmlAttribute]
        public string Username { get { return username; } set { SetProperty(ref username, value); } }
        private string password;
        [Editor(EditorType.PasswordBox)]
        [XmlAttribute]
        public string Password { get { return password; } set { SetProperty(ref password, value); } }
    }
}
