/*
 * Base handler for one embedded UPnP device under a UpnpRootDevice, identified by the device's
 * Udn. Its connect, disconnect and attribute-write methods finish at once and do nothing, and
 * subclasses override them for each device type. The root fills Variables during its Initialize
 * and calls these methods from its own worker, disconnect and view-write paths.
 */
using AlveMex.Data;
using AlveMex.Net.Upnp;
using AlveMex.Net.Upnp.Data;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
    internal class UpnpRootDeviceChild
    {
        public UpnpRootDevice Client { get; }
        public string Id { get; }
        public AlveMex.Net.Upnp.Data.Device Data { get; }

        public List<UpnpDeviceVariable> Variables { get; }

        public UpnpRootDeviceChild(UpnpRootDevice client, AlveMex.Net.Upnp.Data.Device data)
        {
            Client = client;
            Data = data;
            Id = data.Udn;
            Variables = new List<UpnpDeviceVariable>();
        }

        public virtual Task SetAttribute(UpnpDeviceAttribute attribute, string value, CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }

        public virtual Task Connect(Uri baseUri, CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }

        public virtual Task Disconnect(CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }
    }
}
