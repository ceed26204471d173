/*
 * Keeps the broker connection as XML attributes: client id, host, port, credentials and a TLS
 * switch. Port starts at 1883 and keeps that value when the file omits it. Password is edited in a
 * password box.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Represents an MQTT client.
    /// </summary>
    public class MqttClient : BaseDeviceSource
    {
        [XmlIgnore]
        public override string Description => "MQTT";
        [XmlIgnore]
        public override string Logo => "mqtt.png";
        [XmlAttribute]
        public string ClientID { get; set; }
        [XmlAttribute]
        public string HostName { get; set; }
        [XmlAttribute]
        public int Port { get; set; } = 1883;
        [XmlAttribute]
        public string Username { get; set; }
        [Editor(EditorType.PasswordBox)]
        [XmlAttribute]
        public string Password { get; set; }
        [XmlAttribute]
        public bool TLS { get; set; }
    }
}
