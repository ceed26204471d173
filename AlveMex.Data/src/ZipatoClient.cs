/*
 * Device source whose connection settings are plain auto-properties saved as XML attributes, with
 * no change handling through SetProperty. These settings are credentials, a serial number, a host
 * name and a version enum.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class ZipatoClient : BaseDeviceSource
    {
        #region data properties
        [XmlIgnore]
        public override string Description { get { return "Zipato"; } }

        [XmlIgnore]
        public override string Logo { get { return "zipato.png"; } }

        [XmlAttribute]
        public string Username { get; set; }

        /// <summary>
        /// PasswordBox changes only how the editor presents the value; serialization is the same as
        /// for the other attributes.
        /// </summary>
        [XmlAttribute]
        [Editor(EditorType.PasswordBox)]
        public string Password { get; set; }

        [XmlAttribute]
        public string SerialNumber { get; set; }

        [XmlAttribute]
        public string HostName { get; set; }

        [XmlAttribute]
        public ZipatoVersion Version { get; set; }
        #endregion
    }
}
