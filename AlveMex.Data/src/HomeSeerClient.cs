/*
 * HomeSeer source with credentials, host name, a MyHS switch and a refresh rate, all stored as XML
 * attributes.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class HomeSeerClient : BaseDeviceSource
    {
        [XmlIgnore]
        public override string Description => "HomeSeer";

        [XmlIgnore]
        public override string Logo => "homeseer.png";

        [XmlAttribute]
        public string Username { get; set; }

        [XmlAttribute]
        [Editor(EditorType.PasswordBox)]
        public string Password { get; set; }

        [XmlAttribute]
        public string HostName { get; set; }

        /// <summary>
        /// EnableMyHS starts true for new objects.
        /// </summary>
        [XmlAttribute]
        [Description("Enable MyHS")]
        public bool EnableMyHS { get; set; } = true;

        /// <summary>
        /// Browsable(false) hides RefreshRate from property browsing; it still serializes,
        /// defaulting to 2000.
        /// </summary>
        [XmlAttribute]
        [Browsable(false)]
        public int RefreshRate { get; set; } = 2000;
    }
}
