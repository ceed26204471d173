/*
 * Persists the Insteon account user name, which is shown read-only in the editor, and the
 * temperature scale. The scale starts as "F" and keeps that value when the file lacks the
 * attribute.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Represents an Insteon hub.
    /// </summary>
    public class InsteonHub : BaseDeviceSource
    {
        [XmlIgnore]
        public override string Description => "Insteon";
        [XmlIgnore]
        public override string Logo => "insteon.png";
        private const string DefaultBaseURL = "https://graph.api.Insteon.com";
        private string username;
        [Editor(EditorType.ReadOnly)]
        [XmlAttribute]
        public string Username { get { return username; } set { SetProperty(ref username, value); } }
        [XmlAttribute]
        public string TemperatureScale { get; set; } = "F";
    }
}
