using System.Xml.Serialization;

namespace AlveMex.Data {
    /// <summary>
    /// One rule of a virtual variable: when the new value matches Value, ActionType runs on
    /// ActionVariable with ActionValue.
    /// </summary>
    public class VariableAction {
        [XmlAttribute]
        public string Value { get; set; }

        [XmlAttribute]
        public string ActionVariable { get; set; }

        [XmlAttribute]
        public string ActionValue { get; set; }

        [XmlAttribute]
        public VariableActionType ActionType { get; set; }
    }
}
