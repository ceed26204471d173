/*
 * Keeps the LoadLevelStatus reported by a UPnP Dimming service's events and sends
 * SetLoadLevelTarget with the level passed in unchanged.
 */
using System;
using System.Collections.Generic;
using AlveMex.Net.Upnp;
using System.Xml;
using System.Threading.Tasks;
using System.Threading;

namespace AlveMex.Communication
{
    class DimmingService : UpnpServiceBase
    {
        public const string ID = "urn:upnp-org:serviceId:Dimming1";

        public string LoadLevelStatus { get; private set; }

        public DimmingService(Net.Upnp.Data.Device device) : base(device, ID)
        {
        }

        protected override void ProcessEventProperty(string serviceId, XmlReader reader)
        {
            var name = reader.Name;
            var value = reader.ReadElementContentAsString();
            if (name == "LoadLevelStatus")
            {
                LoadLevelStatus = value;
            }
        }

        /// <summary>
        /// LoadLevelStatus is not set here; only an event updates it.
        /// </summary>
        public async Task SetLoadLevelTarget(string value, CancellationToken cancellationToken)
        {
            var args = new Dictionary<string, object>
            {
                { "newLoadlevelTarget", value }
            };
            await InvokeActionProtected("SetLoadLevelTarget", args, cancellationToken);
        }
    }
}
