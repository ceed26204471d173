/*
 * Turns the two QoS setting keys into spaced display captions for a variable editor, and passes
 * every other key's fallback through unchanged.
 */
using System.Net.Knx;
using AlveMex.Data;
using RtspClientSharp;
using System.Threading;
using Timer = System.Threading.Timer;

internal sealed class QosLabelProvider : MqttVariableEditorBase
{
    public QosLabelProvider(RemoteSessionContext theGroup, MqttVariable dataItem) : base(theGroup, dataItem)
    {
    }

    public override string GetLabel(string key, string fallback)
    {
        switch (key)
        {
            case "PublishQoS":
                return "Publish QoS";
            case "SubscribeQoS":
                return "Subscribe QoS";
        }
        // Matching is exact and case-sensitive, so any other key, including null, returns the
        // caller's fallback.
        return fallback;
    }
}
