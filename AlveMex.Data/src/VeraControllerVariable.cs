/*
 * Locates a VeraControllerVariable value by category and device id, with separate service and
 * action names for commands, service and variable names for display, and a scene id.
 */
using System.Xml.Serialization;

namespace AlveMex.Data {

    public class VeraControllerVariable : BaseDeviceVariable {
        [XmlAttribute]
        public VeraCategory Category { get; set; }

        [XmlAttribute]
        public string DeviceID { get; set; }

        [XmlAttribute]
        public string CommandService { get; set; }

        [XmlAttribute]
        public string CommandAction { get; set; }

        [XmlAttribute]
        public string DisplayService { get; set; }

        [XmlAttribute]
        public string DisplayVariable { get; set; }

        /// <summary>
        /// ControlID is XmlIgnore, so it is lost on save and reload.
        /// </summary>
        [XmlIgnore]
        public string ControlID { get; set; }

        [XmlAttribute]
        public string SceneID { get; set; }
    }
}
