/*
 * Wraps a Belkin bridge service. StatusChange events are parsed into StateEvent objects and raised
 * through StatusChangeReceived. Two actions read the bridge's paired device list and set one
 * capability of a device or group through a DeviceStatus XML document filled from a fixed
 * template.
 */
using AlveMex.Communication.Belkin;
using AlveMex.Net.Upnp;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace AlveMex.Communication
{
    class BelkinBridgeService : UpnpServiceBase
    {
        public const string ID = "urn:Belkin:serviceId:bridge1";

        /// <summary>
        /// Placeholders in order: group flag, device ID, capability ID and capability value,
        /// inserted as given.
        /// </summary>
        private const string DeviceStatusListXml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><DeviceStatus><IsGroupAction>{0}</IsGroupAction><DeviceID available=\"YES\">{1}</DeviceID><CapabilityID>{2}</CapabilityID><CapabilityValue>{3}</CapabilityValue></DeviceStatus>";

        public event EventHandler<StateEvent> StatusChangeReceived;

        public BelkinBridgeService(Net.Upnp.Data.Device device) : base(device, ID)
        {
        }

        protected override void ProcessEventProperty(string serviceId, XmlReader reader)
        {
            if (reader.Name == "StatusChange")
            {
                var value = reader.ReadElementContentAsString();
                // Empty status changes are dropped without raising the event.
                if (!string.IsNullOrEmpty(value))
                {
                    StateEvent stateEvent = StateEvent.Parse(value);
                    OnStatusChangeReceived(stateEvent);
                }
            }
        }

        internal async Task SetDeviceStatus(string isGroupAction, string deviceId, string capabilityId, string value, CancellationToken cancellationToken)
        {
            string deviceStatusList = string.Format(DeviceStatusListXml, isGroupAction, deviceId, capabilityId, value);
            var args = new Dictionary<string, object>
            {
                { "DeviceStatusList", deviceStatusList}
            };
            var values = await InvokeActionProtected("SetDeviceStatus", args, cancellationToken);

            // The bridge lists the devices it failed to change in ErrorDeviceIDs; a non-empty list
            // becomes an exception naming them.
            if (!string.IsNullOrEmpty(values["ErrorDeviceIDs"]))
            {
                throw new Exception($"Failed to change device '{values["ErrorDeviceIDs"]}'");
            }
        }

        internal async Task<DeviceList> GetDeviceList(CancellationToken cancellationToken)
        {
            // Asks for the paired end devices of this bridge's own UDN and parses the returned
            // list.
            var args = new Dictionary<string, object>
            {
                { "DevUDN", Udn },
                { "ReqListType", "PAIRED_LIST" }
            };
            var values = await InvokeActionProtected("GetEndDevices", args, cancellationToken);

            return DeviceList.Parse(values["DeviceLists"]);
        }

        protected virtual void OnStatusChangeReceived(StateEvent e)
        {
            StatusChangeReceived?.Invoke(this, e);
        }
    }
}
