/*
 * Holds a TcpClient source's host, port, text encoding, line ending, refresh rate, status settings
 * and a list of named status requests, all serialized with XmlSerializer.
 */
using System.Collections.ObjectModel;
using System.Xml;
using System.Xml.Serialization;

namespace AlveMex.Data {

    public class TcpClient : BaseDeviceSource {
        [XmlIgnore]
        public override string Description =>
            "TCP Client";

        [XmlIgnore]
        public override string Logo =>
            "network.png";

        [XmlAttribute]
        public string HostName { get; set; }

        [XmlAttribute]
        public string Encoding { get; set; } = "utf-8";

        /// <summary>
        /// The default is the two-character text backslash followed by r, not a carriage return,
        /// because the backslash is escaped in the literal.
        /// </summary>
        [XmlAttribute]
        public string EndOfLine { get; set; } = "\\r";

        [XmlAttribute]
        public int Port { get; set; }

        [XmlAttribute]
        public int RefreshRate { get; set; } = -1;

        [XmlArray]
        [XmlArrayItem(typeof(TcpStatusRequest))]
        public ObservableCollection<TcpStatusRequest> StatusRequests { get; set; }

        [XmlAttribute]
        public TcpStatusPathType StatusExpressionType { get; set; }

        /// <summary>
        /// Returns EndOfLine while its own field is null or empty. For example, with EndOfLine set
        /// to backslash-n and nothing assigned here, it returns backslash-n. Serializing reads this
        /// getter, so the fallback value is written out and, after a reload, no longer follows
        /// EndOfLine.
        /// </summary>
        [XmlAttribute]
        public string StatusEndOfLine {
            get {
                if (string.IsNullOrEmpty(_StatusEndOfLine)) {
                    return EndOfLine;
                }
                else {
                    return _StatusEndOfLine;
                }
            }
            set {
                _StatusEndOfLine = value;
            }
        }

        [XmlAttribute]
        public string MessageReceived { get; set; }

        private string _StatusEndOfLine;
    }
}
