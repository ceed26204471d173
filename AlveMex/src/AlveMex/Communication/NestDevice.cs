/*
 * Base type for anything the client tracks by id. It holds the owning client, the id and a list of
 * variables. Subclasses override LoadObjectData to parse incoming JSON, UpdateVariables to copy
 * parsed values into those variables, and SetAttribute to write changes back. The base versions do
 * nothing, except SetAttribute.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using NestClientAttribute = AlveMex.Data.NestClientAttribute;

namespace AlveMex.Communication
{
    /// <summary>
    /// Represents a device (thermostat, cam, safety) that exists within a structure in the API.
    /// </summary>
    class NestDevice
    {
        public event EventHandler Connected;

        public NestClient Client { get; }
        public string Id { get; }
        public List<NestClientVariable> Variables { get; }

        public NestDevice(NestClient client, string deviceId)
        {
            Client = client;
            Id = deviceId;
            Variables = new List<NestClientVariable>();
        }

        public virtual void LoadObjectData(string objectKey, JObject objectData)
        {
        }

        public virtual void OnConnected(EventArgs e)
        {
            Connected?.Invoke(this, e);
        }

        public virtual Task SetAttribute(NestClientAttribute attribute, string value, CancellationToken cancellationToken)
        {
            // A device type that cannot be written to keeps this default, so any attribute write
            // on it fails.
            throw new NotSupportedException();
        }

        public virtual void UpdateVariables()
        {
        }
    }
}
