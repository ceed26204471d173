/*
 * Persists a Hue bridge's host name, bridge id and user name. The bridge id and user name are
 * shown read-only in the editor, so users edit only HostName.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Represents a Hue Bridge.
    /// </summary>
    public class HueBridge : BaseDeviceSource
    {
        [XmlIgnore]
        public override string Description => "Philips Hue";
        [XmlIgnore]
        public override string Logo => "philips_hue.png";
        [XmlAttribute]
        public string HostName { get; set; }
        [Editor(EditorType.ReadOnly)]
        [XmlAttribute]
        public string BridgeID { get; set; }
        [Editor(EditorType.ReadOnly)]
        [XmlAttribute]
        public string UserName { get; set; }
    }
}
