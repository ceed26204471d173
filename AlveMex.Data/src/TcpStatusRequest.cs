/*
 * One named command in a TcpClient's list of status requests, stored as XML attributes.
 */
using System.Xml;
using System.Xml.Serialization;

namespace AlveMex.Data {

    public class TcpStatusRequest {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Command { get; set; }
    }
}
