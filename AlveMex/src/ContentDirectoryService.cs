/*
 * Client for a UPnP ContentDirectory service. It records the SystemUpdateID from incoming status
 * events and raises contentUpdated whenever that id changes. It also wraps the Browse action and
 * returns its Result output.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using AlveMex.Net.Upnp.Data;

internal sealed class ContentDirectoryService : UpnpServiceClient
{
    private string updateId;
    private EventHandler contentUpdated;

    public ContentDirectoryService(Device parent)
        : base(parent, "urn:upnp-org:serviceId:ContentDirectory")
    {
    }

    /// <summary>
    /// Returns the SystemUpdateID last seen in a status event, or null until the first one arrives.
    /// </summary>
    public string GetCancellationToken()
    {
        return updateId;
    }

    private void SetUpdateId(string value)
    {
        updateId = value;
    }

    public void AddStateChangedHandler(EventHandler handler)
    {
        EventHandler current = contentUpdated;
        // Lock-free add: delegates are immutable, so a new combined delegate is swapped in only if
        // the field still holds the value that was read. If another thread changed it in between,
        // CompareExchange returns the newer value and the loop retries with it.
        for (;;)
        {
            EventHandler old = current;
            EventHandler combined = old + handler;
            current = Interlocked.CompareExchange(ref contentUpdated, combined, old);
            if (current == old)
                break;
        }
    }

    public void RemoveStateChangedHandler(EventHandler handler)
    {
        EventHandler current = contentUpdated;
        for (;;)
        {
            EventHandler old = current;
            // Removing a handler that is not subscribed leaves the delegate unchanged; removing
            // the last one leaves the field null.
            EventHandler combined = old - handler;
            current = Interlocked.CompareExchange(ref contentUpdated, combined, old);
            if (current == old)
                break;
        }
    }

    protected override void OnStatusUpdateNoNullCheck(string variableName, XmlReader valueReader)
    {
        // The name must be read first, because ReadElementContentAsString moves the reader past
        // the element.
        string name = valueReader.Name;
        string value = valueReader.ReadElementContentAsString();

        // The event fires only when the id changes. Since updateId starts as null, the first
        // SystemUpdateID received always fires it. Other variables are read and ignored.
        if (name == "SystemUpdateID" && GetCancellationToken() != value)
        {
            SetUpdateId(value);
            contentUpdated?.Invoke(this, EventArgs.Empty);
        }
    }

    public async Task<string> BrowseAsync(string objectId, BrowseFlag browseFlag, string filter, int startingIndex, int requestedCount, string sortCriteria, CancellationToken ct)
    {
        var arguments = new Dictionary<string, object>
                            {
                                { "ObjectID", objectId },
                                { "BrowseFlag", browseFlag },
                                { "Filter", filter },
                                { "StartingIndex", startingIndex },
                                { "RequestedCount", requestedCount },
                                { "SortCriteria", sortCriteria },
                            };
        var result = await this.InvokeActionAsync("Browse", arguments, ct);
        // Only the Result output of Browse is returned to the caller.
        return result["Result"];
    }
}
