/*
 * Persists the settings for one Harmony hub as XML attributes. The display name and logo are fixed
 * values, and XmlIgnore keeps them out of the file.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Represents a Logitech Harmony hub.
    /// </summary>
    public class HarmonyHub : BaseDeviceSource, IUpnpDevice
    {
        /// <summary>
        /// UPnP device-type URN, exposed as a constant so it can be read without an instance.
        /// </summary>
        public const string Urn = "urn:myharmony-com:device:harmony:1";

        [XmlIgnore]
        public override string Description => "Logitech Harmony";
        [XmlIgnore]
        public override string Logo => "logitech.png";
        [XmlAttribute]
        public string HostName { get; set; }
        /// <summary>
        /// UDN and RemoteId are shown read-only in the editor, unlike HostName.
        /// </summary>
        [Editor(EditorType.ReadOnly)]
        [XmlAttribute]
        public string UDN { get; set; }
        [Editor(EditorType.ReadOnly)]
        [XmlAttribute]
        public string RemoteId { get; set; }
    }
}
