/*
 * A TcpVariable holding the Command to send, a StatusPath and a Description, each saved as an XML
 * attribute.
 */
using System.Xml;
using System.Xml.Serialization;

namespace AlveMex.Data {
    public class TcpVariable : BaseDeviceVariable {
        [XmlAttribute]
        [Editor(EditorType.RichTextBox)]
        public string Command { get; set; }

        [XmlAttribute]
        public string StatusPath { get; set; }

        [XmlAttribute]
        public string Description { get; set; }
    }
}
