/*
 * Obtains a bearer token with a SOAP refreshAuthToken call before the first browse and keeps it
 * for the life of the instance. Every SOAP request then carries a fixed API key header and, once
 * the token is known, an Authorization header.
 */
using System;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using AlveMex.Upnp;

namespace AlveMex.Communication {
    internal class YouTubeMusicService : SonosMusicService {
        private string _bearerToken;

        public YouTubeMusicService(SonosDevice device, int id, string name, int type, string uri, string manifestUri, SonosAccount account = null)
            : base(device, id, name, type, uri, manifestUri, account) {
        }

        public override async Task<MediaBrowserItemCollection> CreateMediaItems(string containerId, CancellationToken cancellationToken) {
            // When the reply has no refreshAuthTokenResult, the token stays empty and the call is
            // tried again on the next browse.
            if (string.IsNullOrEmpty(_bearerToken)) {
                var parameters = new XElement(SonosServicesNamespace + "refreshAuthToken");
                // This refresh request goes out without an Authorization header, because
                // _bearerToken is still empty at that point.
                var result = (await SendSoapAction("refreshAuthToken", parameters, cancellationToken, true)).Descendants(SonosServicesNamespace + "refreshAuthTokenResult").FirstOrDefault();
                if (result != null) {
                    _bearerToken = result.Element(SonosServicesNamespace + "authToken").Value;
                }
            }
            return await base.CreateMediaItems(containerId, cancellationToken);
        }

        protected override void AddExtraHeadersToSoapAction(HttpRequestHeaders headers) {
            base.AddExtraHeadersToSoapAction(headers);
            headers.Add("X-Goog-Api-Key", "YOUR_GOOGLE_API_KEY");
            if (!string.IsNullOrEmpty(_bearerToken)) {
                headers.Add("Authorization", "Bearer " + _bearerToken);
            }
        }
    }
}
