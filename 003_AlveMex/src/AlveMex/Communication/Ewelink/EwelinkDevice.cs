using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
    /// <summary>
    /// One eWeLink device: builds its change requests, keeps the state it reports and pushes it to
    /// the variables bound to it. Its device objects carry the id "id,key,uiid" that
    /// EwelinkVariableGenerator splits again.
    /// </summary>
    abstract class EwelinkDevice
    {
        protected EwelinkDevice(string deviceId, string deviceKey, EwelinkUiid uiid)
        {
            DeviceId = deviceId;
            DeviceKey = deviceKey;
            Uiid = uiid;
            Variables = new List<EwelinkVariable>();
        }

        public string DeviceId { get; }
        public string DeviceKey { get; }
        public EwelinkUiid Uiid { get; }
        public string Name { get; set; }
        public List<EwelinkVariable> Variables { get; }

        /// <summary>
        /// True for devices that answer on the local network (port 8081, AES-encrypted data).
        /// </summary>
        public virtual bool LocalAccess => false;

        protected string CreateDeviceObjectId() => string.Format("{0},{1},{2}", DeviceId, DeviceKey, (int)Uiid);

        protected string CreateDeviceObjectId(int channel) => string.Format("{0},{1},{2},{3}", DeviceId, DeviceKey, (int)Uiid, channel);

        internal abstract IEnumerable<Data.Device> CreateDeviceObjects();

        /// <summary>
        /// Read-only devices (sensors) take no change request.
        /// </summary>
        internal virtual JObject GetChangeRequestParams(string deviceId, int channel, string attribute, string value)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// The parameters a device takes on the local network; by default the same as
        /// GetChangeRequestParams.
        /// </summary>
        internal virtual JObject GetLocalChangeRequestParams(string deviceId, int channel, string attribute, string value)
        {
            return GetChangeRequestParams(deviceId, channel, attribute, value);
        }

        internal virtual void LoadState(JObject state)
        {
        }

        internal virtual void OnSuccessfulChangeRequest(string deviceId, int channel, string attribute, string value)
        {
        }

        internal virtual void UpdateVariables()
        {
        }
    }
}
