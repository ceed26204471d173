/*
 * Holds a connector's type and address, both settable after construction.
 */
namespace AlveMex.Communication
{
    using System.Net.Http;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;


    using Data;

    internal class GCConnector
    {
        public GCConnectorType ConnectorType { get; set; }
        public string Address { get; set; }

        public GCConnector(GCConnectorType type, string address)
        {
            this.ConnectorType = type;
            this.Address = address;
        }
    }
}
