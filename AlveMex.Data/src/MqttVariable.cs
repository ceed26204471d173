/*
 * Maps the combined fields Topic, Format, Path, QoS and Retain onto separate publish and subscribe
 * fields. Those five always read back their default values, which match their DefaultValue
 * attributes, so XmlSerializer never writes them. On load, their setters copy any non-default
 * value into the separate fields.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Represents a type of variable available for MQTT devices.
    /// </summary>
    public class MqttVariable : BaseDeviceVariable
    {
        /// <summary>
        /// One Topic fills both directions, so "home/lamp" sets PublishTopic and SubscribeTopic.
        /// Null or empty input leaves both unchanged.
        /// </summary>
        [DefaultValue("")]
        [XmlAttribute]
        [Editor(EditorType.Unavailable)]
        public string Topic { get { return ""; } set { if (!string.IsNullOrEmpty(value)) { PublishTopic = value; SubscribeTopic = value; } } }
        [DefaultValue("")]
        [XmlAttribute]
        [Editor(EditorType.Unavailable)]
        public string Format { get { return ""; } set { if (!string.IsNullOrEmpty(value)) { PublishPayload = value; } } }
        [DefaultValue("")]
        [XmlAttribute]
        [Editor(EditorType.Unavailable)]
        public string Path { get { return ""; } set { if (!string.IsNullOrEmpty(value)) { SubscribePath = value; } } }
        /// <summary>
        /// QoS feeds only PublishQoS, and SubscribeQoS is not touched. Zero is ignored, so a saved
        /// 0 never clears PublishQoS.
        /// </summary>
        [DefaultValue(0)]
        [XmlAttribute]
        [Editor(EditorType.Unavailable)]
        public int QoS { get { return 0; } set { if (value != 0) { PublishQoS = value; } } }

        [DefaultValue(false)]
        [XmlAttribute]
        [Editor(EditorType.Unavailable)]
        public bool Retain { get { return false; } set { if (value) { PublishRetain = value; } } }

        [XmlAttribute]
        public string SubscribeTopic { get; set; }

        [XmlAttribute]
        public string SubscribePath { get; set; }

        [XmlAttribute]
        public int SubscribeQoS { get; set; }

        [XmlAttribute]
        public string PublishTopic { get; set; }

        [Editor(EditorType.RichTextBox)]
        [XmlAttribute]
        public string PublishPayload { get; set; }

        [XmlAttribute]
        public int PublishQoS { get; set; }

        [XmlAttribute]
        public bool PublishRetain { get; set; }
    }
}
