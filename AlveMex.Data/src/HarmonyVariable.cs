using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Represents a type of variable available for Logitech Harmony devices.
    /// </summary>
    public class HarmonyVariable : BaseDeviceVariable
    {
        /// <summary>
        /// Category and Attribute are saved by enum member name.
        /// </summary>
        [XmlAttribute]
        public HarmonyCategory Category { get; set; }

        [XmlAttribute]
        public string Identifier { get; set; }

        [XmlAttribute]
        public HarmonyAttribute Attribute { get; set; }

        /// <summary>
        /// Command is saved but has no editor.
        /// </summary>
        [Editor(EditorType.Unavailable)]
        [XmlAttribute]
        public string Command { get; set; }
    }
}
