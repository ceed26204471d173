/*
 * Talks to a UPnP ContentDirectory. It follows SystemUpdateID events, raising
 * SystemUpdateIdChanged only when the ID differs from the last one seen, and BrowseAsync sends one
 * Browse request and returns its Result text without parsing it.
 */
using AlveMex.Net.Upnp;
using AlveMex.Net.Upnp.Data;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace AlveMex.Communication
{
    /// <summary>
    /// The Browse flag of the UPnP content directory; the names are sent as they are.
    /// </summary>
    enum BrowseFlag
    {
        BrowseMetadata,
        BrowseDirectChildren
    }

    class ContentDirectoryService : UpnpServiceBase
    {
        public const string ID = "urn:upnp-org:serviceId:ContentDirectory";

        protected override void ProcessEventProperty(string serviceId, XmlReader reader)
        {
            var name = reader.Name;
            var value = reader.ReadElementContentAsString();
            // The stored ID starts null, so the first SystemUpdateID event after construction
            // raises the event.
            if (name == "SystemUpdateID" && SystemUpdateID != value)
            {
                SystemUpdateID = value;
                SystemUpdateIdChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public string SystemUpdateID { get; private set; }

        public event EventHandler SystemUpdateIdChanged;

        public ContentDirectoryService(Device device)
            : base(device, ID)
        {
        }

        /// <summary>
        /// startingIndex and requestedCount page through the entries; the Result text is DIDL-Lite
        /// XML under the UPnP ContentDirectory standard.
        /// </summary>
        public async Task<string> BrowseAsync(string objectId, BrowseFlag browseFlag, string filter, int startingIndex, int requestedCount, string sortCriteria, CancellationToken cancellationToken)
        {
            var param = new Dictionary<string, object>
            {
                { "ObjectID", objectId },
                { "BrowseFlag", browseFlag },
                { "Filter", filter },
                { "StartingIndex", startingIndex },
                { "RequestedCount", requestedCount },
                { "SortCriteria", sortCriteria },
            };
            var values = await InvokeActionProtected("Browse", param, cancellationToken);

            return values["Result"];
        }
    }
}
