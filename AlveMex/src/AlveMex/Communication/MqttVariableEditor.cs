/*
 * Supplies editor labels for MQTT variable properties, giving readable names to the two QoS
 * properties and passing the caller's default label through for all others.
 */
using AlveMex.Data;

namespace AlveMex.Communication
{
    class MqttVariableEditor : DefaultVariableEditor
    {
        public MqttVariableEditor(MqttClient source, AlveMex.Data.MqttVariable variableData) : base(source, variableData)
        {
        }

        public override string GetLabel(string propertyName, string defaultLabel)
        {
            switch (propertyName)
            {
                case nameof(MqttVariable.PublishQoS):
                    return "Publish QoS";

                case nameof(MqttVariable.SubscribeQoS):
                    return "Subscribe QoS";

                // Any other property name, including one the editor does not know, keeps the label
                // it was given.
                default:
                    return defaultLabel;
            }
        }
    }
}
