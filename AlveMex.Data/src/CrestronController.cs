/*
 * Settings for a controller source: host, passcode, TLS flag and port (preset to 41790 until
 * loaded XML supplies one) persist as XML attributes, while Description and Logo are constants.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class CrestronController : BaseDeviceSource
    {
        [XmlIgnore]
        public override string Description { get { return "Crestron Controller"; } }
        [XmlIgnore]
        public override string Logo { get { return "crestron.png"; } }

        [XmlAttribute]
        public string HostName { get; set; }
        [XmlAttribute]
        [Editor(EditorType.PasswordBox)]
        public string Passcode { get; set; }
        [XmlAttribute]
        public bool TLS { get; set; }
        [XmlAttribute]
        public int Port { get; set; } = 41790;
    }
}
