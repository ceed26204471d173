using AlveMex.Net.Upnp.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using AlveMex.Communication;
using AlveMex.Net.Connectivity;
using AlveMex.Net.Http;

namespace AlveMex.Net.Upnp
{

/// <summary>
/// Represents a UPnP service actions invoker.
/// </summary>
internal abstract class UpnpServiceBase
{
    /// <summary>
    /// Shared by the initial SUBSCRIBE, the renewal loop, action calls and UNSUBSCRIBE.
    /// </summary>
    private readonly HttpClient _httpClient;

    private bool _subscribed;

    /// <summary>
    /// Subscription id from the device; renewals and UNSUBSCRIBE must send it back in the SID
    /// header.
    /// </summary>
    private string _sid;

    /// <summary>
    /// Raw TIMEOUT header value, such as "Second-180"; the renewal loop parses the seconds after
    /// the 7-character "Second-" prefix.
    /// </summary>
    private string _timeoutValue;

    /// <summary>
    /// Callback URL registered with HttpServer; Disconnect unregisters this same string, so it
    /// must not change while subscribed.
    /// </summary>
    private string _callbackEndPoint;

    private CancellationToken _cancellationToken;

    private bool _eventLoopRunning;

    private string _serviceName;

    private Service _service;

    private string _deviceUdn;

    private Uri _baseUri;

    /// <summary>
    /// The class itself never fills this dictionary.
    /// </summary>
    private readonly Dictionary<string, object> _stateValues;

    /// <summary>
    /// Handlers notified when the state of the service has changed.
    /// </summary>
    private EventHandler _onStateChanged;

    /// <summary>
    /// Prefix of an error response.
    /// </summary>
    private static XNamespace s_errorPrefix = XNamespace.Get("urn:schemas-upnp-org:control-1-0");

    /// <summary>
    /// Prefix of an action invokation.
    /// </summary>
    private static XNamespace s_methodPrefix = XNamespace.Get("http://schemas.xmlsoap.org/soap/envelope/");

    /// <summary>
    /// Called once per event property, with the reader on the property's first child.
    /// </summary>
    protected abstract void ProcessEventProperty(string serviceName, XmlReader reader);

    public UpnpServiceBase(Device device, string serviceId)
    {
        _stateValues = new Dictionary<string, object>();
        SetDeviceUdn(device.Udn);
        SetServiceName(serviceId);

        _httpClient = HttpClientManager.Get();

        // FirstOrDefault yields null when no service has this id, which the check below turns into
        // an exception.
        SetService(device.Services.Where(x => x.ServiceId == serviceId).FirstOrDefault());

        if (GetService() == null)
        {
            throw new KeyNotFoundException($"UPnP service '{serviceId}' not found");
        }
    }

    /// <summary>
    /// Gets the cancellation token used by the subscription.
    /// </summary>
    internal CancellationToken DefaultCancellationToken
    {
        get { return _cancellationToken; }
    }

    private void SetCancellationToken(CancellationToken token)
    {
        _cancellationToken = token;
    }

    /// <summary>
    /// Gets a value indicating whether the subscription renewal loop is running.
    /// </summary>
    internal bool IsConnected
    {
        get { return _eventLoopRunning; }
    }

    private void SetEventLoopRunning(bool value)
    {
        _eventLoopRunning = value;
    }

    /// <summary>
    /// Gets the identifier of the service.
    /// </summary>
    internal string GetServiceName()
    {
        return _serviceName;
    }

    private void SetServiceName(string value)
    {
        _serviceName = value;
    }

    /// <summary>
    /// Gets the device service.
    /// </summary>
    internal Service GetService()
    {
        return _service;
    }

    private void SetService(Service value)
    {
        _service = value;
    }

    /// <summary>
    /// Gets the device UDN.
    /// </summary>
    internal string Udn
    {
        get { return _deviceUdn; }
    }

    private void SetDeviceUdn(string value)
    {
        _deviceUdn = value;
    }

    /// <summary>
    /// Gets the base URL of the server hosting the device description.
    /// </summary>
    internal Uri UrlBase
    {
        get { return _baseUri; }
    }

    private void SetBaseUri(Uri value)
    {
        _baseUri = value;
    }

    /// <summary>
    /// Gets the state values of the service.
    /// </summary>
    internal Dictionary<string, object> GetStateValues()
    {
        return _stateValues;
    }

    /// <summary>
    /// Adds a handler notified when the state of the service has changed.
    /// </summary>
    public void AddStateChangedHandler(EventHandler handler)
    {
        // Lock-free add: retries until no other thread has replaced the delegate between the read
        // and the swap.
        EventHandler prevHandler = _onStateChanged;
        EventHandler comparand;

        do
        {
            comparand = prevHandler;
            // Delegates are immutable, so Combine builds a new list instead of changing the shared
            // one.
            EventHandler newHandler = (EventHandler)Delegate.Combine(comparand, handler);
            prevHandler = Interlocked.CompareExchange(ref _onStateChanged, newHandler, comparand);
        } while ((object)prevHandler != comparand);
    }

    /// <summary>
    /// Removes a handler notified when the state of the service has changed.
    /// </summary>
    public void RemoveStateChangedHandler(EventHandler handler)
    {
        // Same compare-and-swap retry as AddStateChangedHandler, so concurrent add and remove
        // calls are never lost.
        EventHandler prevHandler = _onStateChanged;
        EventHandler comparand;

        do
        {
            comparand = prevHandler;
            EventHandler newHandler = (EventHandler)Delegate.Remove(comparand, handler);
            prevHandler = Interlocked.CompareExchange(ref _onStateChanged, newHandler, comparand);
        } while ((object)prevHandler != comparand);
    }

    /// <summary>
    /// Replaces the device service.
    /// </summary>
    internal void UpdateService(Service service)
    {
        SetService(service);
    }

    /// <summary>
    /// Replaces the base URL.
    /// </summary>
    internal void UpdateBaseUri(Uri url)
    {
        SetBaseUri(url);
    }

    /// <summary>
    /// Subscribes to the service's event feed at the device's base URL and starts the background
    /// renewal loop.
    /// </summary>
    internal async Task Connect(Uri baseUri, CancellationToken token)
    {
        Uri uri = null;

        try
        {
            SetBaseUri(baseUri);
            SetCancellationToken(token);
            // The token is stored before this check, so a cancelled call still leaves its token
            // readable through GetCancellationToken.
            token.ThrowIfCancellationRequested();

            uri = new Uri(UrlBase, GetService().EventUrlFragment);

            EndPoint callbackEndPoint = HttpServer.FindListenerEndpoint(UrlBase);

            // Device UDN and service name make the callback path unique, so each service's
            // notifications reach its own handler.
            _callbackEndPoint = "http://" + callbackEndPoint.ToString() + @"/" + Udn + @"/" + GetServiceName() + @"/";
            // Registered before SUBSCRIBE, because the device may push its initial event as soon
            // as it accepts the request.
            HttpServer.AddRequestHandler(_callbackEndPoint, new HttpServerRequestHandler(HandleEventNotification));

            using (var request = new HttpRequestMessage(new HttpMethod("SUBSCRIBE"), uri))
            {
                request.Headers.Add("USERAGENT", "Windows/7.0 UPnP/1.1 AlveMex/1.0");
                request.Headers.Add("CALLBACK", "<" + _callbackEndPoint + ">");
                request.Headers.Add("NT", "upnp:event");
                // Requests a 180-second lease; the device's reply in the TIMEOUT header is what
                // the renewal loop uses.
                request.Headers.Add("TIMEOUT", "Second-180");

                using (HttpResponseMessage result = await _httpClient.SendAsync(request, token))
                {
                    // Set before EnsureSuccessStatusCode, so a rejected request leaves this false
                    // and Disconnect skips UNSUBSCRIBE.
                    _subscribed = result.IsSuccessStatusCode;

                    // Raises System.Net.Http.HttpRequestException if the System.Net.Http.HttpResponseMessage.IsSuccessStatusCode property for the HTTP response is false.
                    result.EnsureSuccessStatusCode();

                    _sid = result.Headers.GetValues("SID").FirstOrDefault();
                    _timeoutValue = result.Headers.GetValues("TIMEOUT").FirstOrDefault();
                }
            }

            // Runs in the background and is not awaited; its failures only end the loop and clear
            // the running flag.
            TaskExtensions.Observe(Task.Run(() => RenewSubscription(token), token));

            SetEventLoopRunning(true);

            OnConnected();
        }
        catch (Exception ex)
        {
            // Cancellation passes through unchanged, so callers can tell it apart from a real
            // failure.
            if (token.IsCancellationRequested)
            {
                throw;
            }

            // uri is still null if the failure happened before the event URL was built.
            string uriString = uri != null ? uri.AbsoluteUri : "Unknown";

            throw new Exception(
                $"Failed to SUBSCRIBE to service '{GetServiceName()}' at {uriString}. Received message \"{ex.Message}\".", ex);
        }
    }

    internal virtual async Task Disconnect(CancellationToken token)
    {
        SetEventLoopRunning(false);
        // Unregistered first, so no more notifications are handled while unsubscribing.
        HttpServer.RemoveRequestHandler(_callbackEndPoint, new HttpServerRequestHandler(HandleEventNotification));

        try
        {
            // UNSUBSCRIBE is sent only to a reachable device that accepted the last subscription.
            if (NetworkInformation.IsAccessible(UrlBase, false) && _subscribed)
            {
                await UnsubscribeAsync(token);
            }
        }
        catch
        {
            // Intentionally not throwing an exception if unsubscribe fails
        }
    }

    /// <summary>
    /// Sends a SOAP action and returns the output arguments by name, case-insensitively. An error
    /// reply throws ServiceException, and malformed XML throws FormatException.
    /// </summary>
    protected async Task<Dictionary<string, string>> InvokeActionProtected(string actionName, Dictionary<string, object> arguments, CancellationToken token)
    {
        try
        {
            XNamespace serviceNamespace = XNamespace.Get(GetService().ServiceType);
            XNamespace encodingNamespace = XNamespace.Get("http://schemas.xmlsoap.org/soap/encoding/");

            // The action element carries the service type as its namespace with the "u" prefix, as
            // UPnP control expects.
            var action = new XElement(serviceNamespace + actionName, new XAttribute(XNamespace.Xmlns + "u", serviceNamespace.NamespaceName));

            if (arguments != null && arguments.Any())
            {
                foreach (KeyValuePair<string, object> argument in arguments)
                {
                    // Each argument value is written as element text, in dictionary order.
                    action.Add(new XElement(argument.Key, argument.Value));
                }
            }

            var document = new XDocument(
                new XDeclaration("1.0", "utf-8", null),
                new XElement(s_methodPrefix + "Envelope",
                    new XAttribute(XNamespace.Xmlns + "s", s_methodPrefix.NamespaceName),
                    new XAttribute(s_methodPrefix + "encodingStyle", encodingNamespace.NamespaceName),
                    new XElement(s_methodPrefix + "Body", action)));

            var builder = new StringBuilder();

            // XDocument.ToString leaves out the declaration, so it is written separately.
            if (document.Declaration != null)
            {
                builder.AppendLine(document.Declaration.ToString());
            }

            builder.AppendLine(document.ToString());

            string body = builder.ToString();

            using (var request = new HttpRequestMessage(HttpMethod.Post, new Uri(UrlBase, GetService().ControlUrlFragment)))
            {
                request.Content = new StringContent(body, Encoding.UTF8, "text/xml");
                // The SOAPACTION value must be quoted and take the form serviceType#actionName.
                request.Headers.Add("SOAPACTION", "\"" + GetService().ServiceType + "#" + actionName + "\"");

                using (HttpResponseMessage response = await _httpClient.SendAsync(request, token))
                {
                    byte[] bytes = await response.Content.ReadAsByteArrayAsync();
                    string content = Encoding.UTF8.GetString(bytes, 0, bytes.Length);

                    if (response.IsSuccessStatusCode)
                    {
                        response.EnsureSuccessStatusCode();

                        return ParseActionResponse(actionName, content);
                    }

                    ServiceException error = ParseError(actionName, content);
                    error.Action = actionName;
                    error.Arguments = arguments;

                    throw error;
                }
            }
        }
        catch (XmlException ex)
        {
            throw new FormatException("An error occurred when parsing response for an action '" + actionName + "'", ex);
        }
    }

    /// <summary>
    /// Parses a pushed propertyset, passes each property to ProcessEventProperty, then raises a
    /// single state change for the whole batch.
    /// </summary>
    protected void HandleEventNotification(object sender, string content)
    {
        var settings = new XmlReaderSettings();
        settings.IgnoreWhitespace = true;

        try
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(content), settings))
            {
                if (reader.MoveToContent() != XmlNodeType.Element)
                {
                    DeviceService.Current?.LogMessage("The event update has no root XML element.");
                }
                else if (reader.LocalName != "propertyset" && reader.NamespaceURI != "urn:schemas-upnp-org:event-1-0")
                {
                    DeviceService.Current?.LogMessage("The event update has no propertyset.");
                }
                else if (reader.ReadToDescendant("property", "urn:schemas-upnp-org:event-1-0"))
                {
                    do
                    {
                        // Moves from the property element onto its child, the state variable
                        // itself.
                        reader.Read();
                        ProcessEventProperty(GetServiceName(), reader);
                    } while (reader.ReadToNextSibling("property", "urn:schemas-upnp-org:event-1-0"));

                    // Raised only when at least one property was found.
                    OnStateChanged();
                }
            }
        }
        catch
        {
            DeviceService.Current?.LogMessage(string.Format("Failed to load UPnP event '{0}'", content));
        }
    }

    protected virtual void OnStateChanged()
    {
        _onStateChanged?.Invoke(this, EventArgs.Empty);
    }

    protected virtual void OnConnected()
    {
    }

    private Dictionary<string, string> ParseActionResponse(string actionName, string content)
    {
        var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        XDocument document = XDocument.Parse(content);
        XNamespace serviceNamespace = GetService().ServiceType;

        // The reply element is named actionName plus "Response", in the service type's namespace.
        XElement response = document.Descendants(serviceNamespace + (actionName + "Response")).FirstOrDefault();

        if (response != null)
        {
            foreach (XElement element in response.Elements())
            {
                result[element.Name.LocalName] = element.Value;
            }
        }
        else
        {
            throw new XmlException("The '" + actionName + "Response' element is missing");
        }

        return result;
    }

    private ServiceException ParseError(string actionName, string content)
    {
        XElement error = XDocument.Parse(content).Descendants(s_errorPrefix + "UPnPError").FirstOrDefault();

        if (error != null)
        {
            string errorCode = error.Element(s_errorPrefix + "errorCode")?.Value;
            string errorDescription = error.Element(s_errorPrefix + "errorDescription")?.Value;

            // With no description, the text falls back to the code, for example "UPnPError 714".
            if (string.IsNullOrEmpty(errorDescription))
            {
                errorDescription = "UPnPError " + errorCode;
            }

            return new ServiceException(errorCode, errorDescription);
        }

        throw new XmlException("Can't parse '" + actionName + "' response with error. The 'UPnPError' element is missing");
    }

    /// <summary>
    /// async void: exceptions cannot reach a caller, so the catch below swallows them all and ends
    /// the loop.
    /// </summary>
    private async void RenewSubscription(CancellationToken token)
    {
        try
        {
            while (!token.IsCancellationRequested)
            {
                // The loop compares against this exact string value and stops renewing when it
                // matches.
                if (_timeoutValue == "infinate")
                {
                    return;
                }

                // "Second-180" gives 180 seconds, and after the margin below the renewal is sent
                // at 160 seconds.
                TimeSpan delay = TimeSpan.FromSeconds(double.Parse(_timeoutValue.Substring(7)));

                // Renews 20 seconds early so the lease does not lapse; leases of 20 seconds or
                // less are renewed at the full timeout.
                if (delay > TimeSpan.FromSeconds(20d))
                {
                    delay -= TimeSpan.FromSeconds(20d);
                }

                await Task.Delay(delay, token);

                using (var request = new HttpRequestMessage(new HttpMethod("SUBSCRIBE"), new Uri(UrlBase, GetService().EventUrlFragment)))
                {
                    // A renewal sends only SID and TIMEOUT; CALLBACK and NT must be left out.
                    request.Headers.Add("SID", _sid);
                    request.Headers.Add("TIMEOUT", "Second-180");

                    using (HttpResponseMessage result = await _httpClient.SendAsync(request, token))
                    {
                        _subscribed = result.IsSuccessStatusCode;

                        result.EnsureSuccessStatusCode();

                        _sid = result.Headers.GetValues("SID").FirstOrDefault();
                        _timeoutValue = result.Headers.GetValues("TIMEOUT").FirstOrDefault();
                    }
                }
            }
        }
        catch
        {
        }
        finally
        {
            // Any exit, whether cancellation, HTTP failure or a bad header, marks the loop as
            // stopped.
            SetEventLoopRunning(false);
        }
    }

    private async Task UnsubscribeAsync(CancellationToken token)
    {
        // Cleared first, so a failed request is not retried on a later stop.
        _subscribed = false;

        using (var request = new HttpRequestMessage(new HttpMethod("UNSUBSCRIBE"), new Uri(UrlBase, GetService().EventUrlFragment)))
        {
            // Short timeout so shutdown does not stall on an unresponsive device.
            request.SetTimeout(TimeSpan.FromMilliseconds(500d));
            request.Headers.Add("SID", _sid);

            using (HttpResponseMessage result = await _httpClient.SendAsync(request, token))
            {
            }
        }
    }
}
}
