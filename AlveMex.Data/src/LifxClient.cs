using System.ComponentModel;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Represents authorization information for a LIFX device.
    /// </summary>
    public class LifxAuth
    {
        /// <summary>
        /// LifxAuth has no XML attributes and only carries a token.
        /// </summary>
        public string AccessToken { get; set; }
    }

    /// <summary>
    /// Represents a LIFX device.
    /// </summary>
    public class LifxClient : BaseDeviceSource
    {
        [XmlIgnore]
        public override string Description => "LIFX";
        [XmlIgnore]
        public override string Logo => "lifx.png";
        /// <summary>
        /// The Unavailable editor keeps the token out of editing, while it is still saved as an
        /// attribute.
        /// </summary>
        private string accessToken;
        [XmlAttribute]
        [Editor(EditorType.Unavailable)]
        public string AccessToken { get { return accessToken; } set { SetProperty(ref accessToken, value); } }
    }
}
