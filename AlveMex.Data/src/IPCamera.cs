/*
 * Describes an IP camera connection. Credentials, host, port, protocol and video path are written
 * as XML attributes, while Device, Channel and OnvifUrl are XmlIgnore and live only in memory.
 * Fields with backing stores pass their writes through SetProperty; the plain auto-properties do
 * not.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Represents an IP Camera.
    /// </summary>
    public class IPCamera : BaseDeviceSource
    {
        [XmlIgnore]
        public override string Description => "IP Camera";
        [XmlIgnore]
        public override string Logo => "ip_camera.png";
        private string device;
        [XmlIgnore]
        public string Device { get { return device; } set { SetProperty(ref device, value); } }
        /// <summary>
        /// Set to "0" on each new instance and never written to the file, so it resets on every
        /// load.
        /// </summary>
        [XmlIgnore]
        public string Channel { get; set; } = "0";
        private string username;
        [XmlAttribute]
        public string Username { get { return username; } set { SetProperty(ref username, value); } }
        private string password;
        [Editor(EditorType.PasswordBox)]
        [XmlAttribute]
        public string Password { get { return password; } set { SetProperty(ref password, value); } }
        private string hostName;
        [XmlAttribute]
        public string HostName { get { return hostName; } set { SetProperty(ref hostName, value); } }
        /// <summary>
        /// Port and Protocol start at 80 and "HTTP". A file that omits either attribute keeps these
        /// values after loading.
        /// </summary>
        private int port = 80;
        [XmlAttribute]
        public int Port { get { return port; } set { SetProperty(ref port, value); } }
        private string protocol = "HTTP";
        [XmlAttribute]
        public string Protocol { get { return protocol; } set { SetProperty(ref protocol, value); } }
        private string videoURI;
        [XmlAttribute]
        public string VideoURI { get { return videoURI; } set { SetProperty(ref videoURI, value); } }
        /// <summary>
        /// The stream decoder is chosen from Protocol at run time; Codec is kept but not shown.
        /// </summary>
        [XmlAttribute]
        public string Codec { get; set; }
        [XmlIgnore]
        public string OnvifUrl { get; set; }
        [XmlAttribute]
        public IPCameraAuthentication Authentication { get; set; }
        /// <summary>
        /// Set to 50 on construction and overwritten only when the saved attribute is present.
        /// </summary>
        [XmlAttribute]
        public int RefreshRate { get; set; }= 50;
    }
}
