/*
 * Persists the Honeywell device id and user id. DeviceID is hidden from the property grid and the
 * editor, and UserId is shown read-only, so the user types in neither.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Represents a Honeywell Lyric Thermostat.
    /// </summary>
    public class LyricThermostat : BaseDeviceSource
    {
        [XmlIgnore]
        public override string Description => "Honeywell Home";
        [XmlIgnore]
        public override string Logo => "honeywell.png";
        private string deviceID;
        [Editor(EditorType.Unavailable)]
        [Browsable(false)]
        [XmlAttribute]
        public string DeviceID { get { return deviceID; } set { SetProperty(ref deviceID, value); } }
        private string userId;
        [XmlAttribute]
        [Editor(EditorType.ReadOnly)]
        public string UserId { get { return userId; } set { SetProperty(ref userId, value); } }
    }
}
