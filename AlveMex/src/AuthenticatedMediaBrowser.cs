/*
 * Gets an auth token through a refreshAuthToken service action before the first browse, then
 * passes the browse on to the base class. AddRequestHeaders adds a fixed API key header to each
 * header set passed to it. It adds a bearer Authorization header only once the token field is set.
 */
using AlveMex.Upnp;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

sealed class AuthenticatedMediaBrowser : DeviceBase3
{
    private string authToken;

    public AuthenticatedMediaBrowser(DeviceHost host, int id, string udn, int index, string name, string protocol, MediaAccount account = null)
        : base(host, id, udn, index, name, protocol, account)
    {
    }

    #region Methods
    public override async Task<MediaBrowserItemCollection> BrowseAsync(string id, CancellationToken ct)
    {
        // The token is fetched only while empty. If the response lacks a refreshAuthTokenResult
        // element, the field stays empty and the next browse asks again.
        if (string.IsNullOrEmpty(authToken))
        {
            var stRefreshGroupAction = new XElement(ServiceNamespace + "refreshAuthToken");

            var doc = await Refresh("refreshAuthToken", stRefreshGroupAction, ct, true);
            var el = doc.Descendants(ServiceNamespace + "refreshAuthTokenResult").FirstOrDefault();
            if (el != null)
                authToken = el.Element(ServiceNamespace + "authToken").Value;
        }

        return await base.BrowseAsync(id, ct);
    }

    protected override void AddRequestHeaders(HttpRequestHeaders headers)
    {
        base.AddRequestHeaders(headers);
        headers.Add("X-Goog-Api-Key", "<GOOGLE_API_KEY>");
        if (!string.IsNullOrEmpty(authToken))
            headers.Add("Authorization", "Bearer " + authToken);
    }
    #endregion
}
