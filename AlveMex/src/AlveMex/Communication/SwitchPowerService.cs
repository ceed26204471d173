using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
    internal class SwitchPowerService : Net.Upnp.UpnpServiceBase
    {
        public const string ID = "urn:upnp-org:serviceId:SwitchPower1";

        public string Status { get; private set; }

        public SwitchPowerService(Net.Upnp.Data.Device device) : base(device, ID)
        {
        }

        /// <summary>
        /// Each evented property is read here. ReadElementContentAsString moves the reader past the
        /// element, so it is called even for names that are ignored.
        /// </summary>
        protected override void ProcessEventProperty(string serviceId, System.Xml.XmlReader reader)
        {
            string name = reader.Name;
            string val = reader.ReadElementContentAsString();

            if (name == "Status")
            {
                Status = val;
            }
        }

        public async Task SetTarget(string value, CancellationToken cancellationToken)
        {
            var paramsDictionary = new Dictionary<string, object>();
            // The value is sent unchanged. The device defines which target values it accepts.
            paramsDictionary["newTargetValue"] = value;

            await InvokeActionProtected("SetTarget", paramsDictionary, cancellationToken);
        }
    }
}
