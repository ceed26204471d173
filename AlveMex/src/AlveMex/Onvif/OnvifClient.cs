/*
 * Speaks SOAP 1.2 to an ONVIF device. Login must run first: it stores the HttpClient and
 * credential, measures the device clock's offset from local UTC, and finds the media service
 * address from the device's capabilities. Each request method builds a body and wraps it in
 * CreateSoapEnvelope, which adds a WS-Security UsernameToken only once an offset is known.
 * SendAsync posts the envelope and returns the first child of the response Body, or throws on a
 * fault. Device calls go to ServiceUri and media calls go to the media address. Logout drops the
 * credential and offset, so later envelopes carry no security header.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

namespace AlveMex.Onvif
{

    internal class OnvifClient
    {
        public static readonly XNamespace EnvelopeNamespace = @"http://www.w3.org/2003/05/soap-envelope";
        private static readonly XNamespace SecurityNamespace = @"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        private static readonly XNamespace UtilityNamespace = @"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";

        public static readonly XNamespace CommonNamespace = @"http://www.onvif.org/ver10/schema";
        public static readonly XNamespace DeviceNamespace = @"http://www.onvif.org/ver10/device/wsdl";
        public static readonly XNamespace MediaNamespace = @"http://www.onvif.org/ver10/media/wsdl";

        /// <summary>
        /// Set false at the start of Login and true once either the clock offset or the media
        /// address has been obtained; Logout does not reset it.
        /// </summary>
        public bool IsValid { get; private set; }
        public Uri ServiceUri { get; private set; }

        private NetworkCredential _credential;
        private HttpClient _http;
        /// <summary>
        /// Device clock minus local UTC, measured in Login. Having a value switches envelopes to
        /// the secured form. It is added to local time for each token so the Created time matches
        /// the device's clock.
        /// </summary>
        private TimeSpan? _timeShift;

        /// <summary>
        /// Media service address: the path and query of the device's advertised XAddr, placed onto
        /// ServiceUri's scheme, host and port.
        /// </summary>
        private Uri _mediaUri;

        public OnvifClient()
        {
        }

        /// <summary>
        /// 16 bytes from a fresh GUID, so each security header carries a different nonce.
        /// </summary>
        private byte[] CreateNonce()
        {
            return Guid.NewGuid().ToByteArray();
        }

        /// <summary>
        /// Digest = Base64(SHA-1(nonce bytes + UTF-8 created time + UTF-8 password)). The created
        /// string must be exactly the text sent in the Created element, or the device computes a
        /// different hash.
        /// </summary>
        private string CreatePasswordDigest(string password, byte[] nonceBytes, string createdTime)
        {
            var timestampBytes = Encoding.UTF8.GetBytes(createdTime);
            var passwordBytes = Encoding.UTF8.GetBytes(password);
            var digestInput = nonceBytes.Concat(timestampBytes).Concat(passwordBytes).ToArray();

            var hash = SHA1.Create().ComputeHash(digestInput);
            return Convert.ToBase64String(hash);
        }

        /// <summary>
        /// Reads _timeShift.Value and _credential, so it is only reachable after Login has set
        /// both; the Password element's Type marks the value as a digest, not plain text.
        /// </summary>
        private XElement CreateSecurityHeader()
        {
            var nonce = CreateNonce();
            // Local UTC shifted by the measured offset: if the device is 90 s ahead, the stamp is
            // local UTC plus 90 s, written with milliseconds and a trailing Z.
            var now = (DateTime.UtcNow + _timeShift.Value).ToString("yyyy-MM-ddTHH:mm:ss.fffZ");

            // mustUnderstand="1" requires the device to process this header or return a fault.
            var security = new XElement(SecurityNamespace + "Security",
                    new XAttribute(EnvelopeNamespace + "mustUnderstand", "1"));

            var userNameToken = new XElement(SecurityNamespace + "UsernameToken");
            userNameToken.Add(
                new XElement(SecurityNamespace + "Username",
                    _credential.UserName),
                new XElement(SecurityNamespace + "Password",
                    new XAttribute("Type", @"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordDigest"),
                    CreatePasswordDigest(_credential.Password, nonce, now)),
                new XElement(SecurityNamespace + "Nonce",
                    new XAttribute("EncodingType", @"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary"),
                    Convert.ToBase64String(nonce)),
                new XElement(UtilityNamespace + "Created",
                    now)
            );

            security.Add(userNameToken);
            return security;
        }

        /// <summary>
        /// additionalNamespaces are xmlns declarations that give each call's elements readable
        /// prefixes; they affect only prefixes, not element names.
        /// </summary>
        private XElement CreateSoapEnvelope(XElement body, params XAttribute[] additionalNamespaces)
        {
            XElement envelope;
            // The offset is set only when Login is given a credential, so an anonymous login
            // produces envelopes with no Header at all.
            if (_timeShift.HasValue)
            {
                envelope = new XElement(EnvelopeNamespace + "Envelope",
                    new XAttribute(XNamespace.Xmlns + "wsu", UtilityNamespace),
                    new XAttribute(XNamespace.Xmlns + "wsse", SecurityNamespace),
                    additionalNamespaces,
                    new XAttribute(XNamespace.Xmlns + "env", EnvelopeNamespace.NamespaceName)
                );
                envelope.Add(new XElement(EnvelopeNamespace + "Header", CreateSecurityHeader()));
            }
            else
            {
                envelope = new XElement(EnvelopeNamespace + "Envelope",
                    additionalNamespaces,
                    new XAttribute(XNamespace.Xmlns + "env", EnvelopeNamespace.NamespaceName)
                );
            }

            // Body is added last so it follows any Header, as SOAP requires.
            envelope.Add(new XElement(EnvelopeNamespace + "Body", body));

            return envelope;
        }

        /// <summary>
        /// Requests every category; Login reads the media address from the returned Capabilities
        /// element. Returns null if the response has no Capabilities child.
        /// </summary>
        public async Task<XElement> GetCapabilitiesAsync(CancellationToken cancellationToken)
        {
            XElement body = new XElement(DeviceNamespace + "GetCapabilities",
                new XElement(DeviceNamespace + "Category", "All")
            );
            XElement envelope = CreateSoapEnvelope(body,
                new XAttribute(XNamespace.Xmlns + "tds", DeviceNamespace)
            );

            var response = await SendAsync(ServiceUri, envelope, cancellationToken);
            return response.Element(DeviceNamespace + "Capabilities");
        }

        /// <summary>
        /// Reads the device's UTC clock to whole seconds. With no UTCDateTime in the reply it
        /// returns local UTC, which makes Login's offset about zero. A missing Date or Time
        /// element, or a non-numeric field, throws.
        /// </summary>
        public async Task<DateTime> GetSystemDateAndTimeAsync(CancellationToken cancellationToken)
        {
            XElement body = new XElement(DeviceNamespace + "GetSystemDateAndTime");
            XElement envelope = CreateSoapEnvelope(body,
                new XAttribute(XNamespace.Xmlns + "tt", CommonNamespace),
                new XAttribute(XNamespace.Xmlns + "tds", DeviceNamespace)
            );

            var response = await SendAsync(ServiceUri, envelope, cancellationToken);
            // Descendants searches the whole response, so UTCDateTime is found regardless of
            // nesting.
            var dateTimeNode = response.Descendants(CommonNamespace + "UTCDateTime").FirstOrDefault();
            if (dateTimeNode == null)
                return DateTime.UtcNow;

            var d = dateTimeNode.Element(CommonNamespace + "Date");
            var t = dateTimeNode.Element(CommonNamespace + "Time");

            return new DateTime(
                (int)d.Element(CommonNamespace + "Year"), (int)d.Element(CommonNamespace + "Month"), (int)d.Element(CommonNamespace + "Day"),
                (int)t.Element(CommonNamespace + "Hour"), (int)t.Element(CommonNamespace + "Minute"), (int)t.Element(CommonNamespace + "Second"),
                0, DateTimeKind.Utc);
        }

        /// <summary>
        /// Sent to the media address, so it needs a completed Login; returns the child elements of
        /// the GetProfiles response.
        /// </summary>
        public async Task<System.Collections.Generic.IEnumerable<XElement>> GetProfilesAsync(CancellationToken cancellationToken)
        {
            XElement body = new XElement(MediaNamespace + "GetProfiles");
            XElement envelope = CreateSoapEnvelope(body,
                new XAttribute(XNamespace.Xmlns + "trt", MediaNamespace)
            );

            var response = await SendAsync(_mediaUri, envelope, cancellationToken);
            return response.Elements();
        }

        /// <summary>
        /// Returns the response element itself, where the other media calls extract a value from
        /// it.
        /// </summary>
        public async Task<XElement> GetServiceCapabilitiesAsync(CancellationToken cancellationToken)
        {
            XElement body = new XElement(MediaNamespace + "GetServiceCapabilities");
            XElement envelope = CreateSoapEnvelope(body,
                new XAttribute(XNamespace.Xmlns + "trt", MediaNamespace)
            );

            var response = await SendAsync(_mediaUri, envelope, cancellationToken);
            return response;
        }

        /// <summary>
        /// An empty or missing Uri throws; a missing MediaUri element fails earlier, on the null
        /// returned by Element.
        /// </summary>
        public async Task<string> GetSnapshotUriAsync(string profileToken, CancellationToken cancellationToken)
        {
            XElement body = new XElement(MediaNamespace + "GetSnapshotUri",
                new XElement(MediaNamespace + "ProfileToken", profileToken)
            );
            XElement envelope = CreateSoapEnvelope(body,
                new XAttribute(XNamespace.Xmlns + "tt", CommonNamespace),
                new XAttribute(XNamespace.Xmlns + "trt", MediaNamespace)
            );

            var response = await SendAsync(_mediaUri, envelope, cancellationToken);
            var result = (string)response.Element(MediaNamespace + "MediaUri").Element(CommonNamespace + "Uri");
            if (string.IsNullOrEmpty(result))
                throw new Exception("SnapshotUri is NULL");

            return result;
        }

        /// <summary>
        /// Builds a StreamSetup from the caller's stream type and transport protocol strings plus
        /// the profile token. Unlike GetSnapshotUriAsync, a missing Uri element returns null
        /// instead of throwing.
        /// </summary>
        public async Task<string> GetStreamUriAsync(string streamType, string transportProtocol, string profileToken, CancellationToken cancellationToken)
        {
            XElement body = new XElement(MediaNamespace + "GetStreamUri",
                new XElement(MediaNamespace + "StreamSetup",
                    new XElement(CommonNamespace + "Stream", streamType),
                    new XElement(CommonNamespace + "Transport",
                        new XElement(CommonNamespace + "Protocol", transportProtocol))
                    ),
                new XElement(MediaNamespace + "ProfileToken", profileToken)
            );
            XElement envelope = CreateSoapEnvelope(body,
                new XAttribute(XNamespace.Xmlns + "tt", CommonNamespace),
                new XAttribute(XNamespace.Xmlns + "trt", MediaNamespace)
            );

            var response = await SendAsync(_mediaUri, envelope, cancellationToken);
            return (string)response.Element(MediaNamespace + "MediaUri").Element(CommonNamespace + "Uri");
        }

        /// <summary>
        /// The clock is read before capabilities, so the capabilities request can already carry a
        /// security header when a credential is given. The media address is looked up only on first
        /// login or when the service URI changes.
        /// </summary>
        public async Task Login(HttpClient http, Uri serviceUri, NetworkCredential credential, CancellationToken cancellationToken)
        {
            IsValid = false;
            _http = http;

            _credential = credential;
            var serviceUriChanged = false;
            // Uri inequality compares by value, so passing the same address again keeps the cached
            // media address.
            if (ServiceUri != serviceUri)
            {
                ServiceUri = serviceUri;
                serviceUriChanged = true;
            }

            if (_credential != null)
            {
                // When no offset is held yet, this request goes out without a security header,
                // since _timeShift is still null.
                var date = await GetSystemDateAndTimeAsync(cancellationToken);
                // Example: the device reports 12:00:30 while local UTC is 12:00:00, giving an
                // offset of +30 s.
                _timeShift = date.Subtract(DateTime.UtcNow);
                IsValid = true;
            }

            if (_mediaUri == null | serviceUriChanged)
            {
                var capabilities = await GetCapabilitiesAsync(cancellationToken);
                // Only the path and query of the advertised XAddr are kept; the host and port come
                // from ServiceUri, so the address the device reports for itself is not contacted
                // directly.
                var mediaUri = new Uri((string)capabilities.Element(CommonNamespace + "Media").Element(CommonNamespace + "XAddr"));
                _mediaUri = new Uri(ServiceUri, mediaUri.PathAndQuery);
                IsValid = true;
            }
        }

        /// <summary>
        /// Keeps the HttpClient, ServiceUri and media address, so a later Login to the same URI
        /// skips capability discovery.
        /// </summary>
        public void Logout()
        {
            _credential = null;
            _timeShift = null;
        }

        /// <summary>
        /// Posts the envelope as application/soap+xml with an XML declaration and no indentation.
        /// Expect: 100-continue is turned off so the body goes in the first round trip.
        /// </summary>
        private async Task<XElement> SendAsync(Uri endpoint, XElement envelope, CancellationToken cancellationToken)
        {
            const string prefix = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n";
            var message = prefix + envelope.ToString(System.Xml.Linq.SaveOptions.DisableFormatting);

            using (var request = new HttpRequestMessage(HttpMethod.Post, endpoint))
            {
                request.Content = new StringContent(message, Encoding.UTF8, "application/soap+xml");
                request.Headers.ExpectContinue = false;

                using (var response = await _http.SendAsync(request, cancellationToken))
                {
                    using (var content = await response.Content.ReadAsStreamAsync())
                    {
                        // DTDs are ignored and whitespace is dropped, so Elements() yields only
                        // element children.
                        var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, IgnoreWhitespace = true };
                        var body = XDocument.Load(XmlReader.Create(content, readerSettings))
                            .Descendants(EnvelopeNamespace + "Body")
                            .FirstOrDefault()
                            ?.Elements()
                            .FirstOrDefault();
                        // When there is no Body child, an HTTP error status is reported first;
                        // otherwise a generic exception is thrown.
                        if (body == null)
                        {
                            response.EnsureSuccessStatusCode();
                            throw new Exception("Body element not found");
                        }

                        // The fault is checked before the HTTP status, so an error response
                        // carrying a SOAP fault surfaces its Reason text as the exception message.
                        if (body.Name == EnvelopeNamespace + "Fault")
                        {
                            var text = (string)body.Element(EnvelopeNamespace + "Reason")?.Element(EnvelopeNamespace + "Text");
                            if (text != null)
                                throw new Exception(text);

                            throw new Exception("A 'Fault' was returned");
                        }

                        // A non-fault body that arrives with an error status still throws.
                        response.EnsureSuccessStatusCode();
                        return body;
                    }
                }
            }
        }
    }
}
