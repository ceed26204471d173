using System;
using System.Xml.Linq;

namespace AlveMex.Communication.Belkin
{
    /// <summary>
    /// One StatusChange notification of the bridge: the device (or group) id, the capability id
    /// (10006 on/off, 10008 brightness) and its new value.
    /// </summary>
    internal class StateEvent : EventArgs
    {
        internal string DeviceID { get; private set; }
        internal string CapabilityId { get; private set; }
        internal string Value { get; private set; }

        internal static StateEvent Parse(string xml)
        {
            XElement root = XDocument.Parse(xml).Root;
            return new StateEvent
            {
                DeviceID = (string)root.Element("DeviceID"),
                CapabilityId = (string)root.Element("CapabilityId"),
                Value = (string)root.Element("Value")
            };
        }
    }
}
