/*
 * Receives event notifications pushed as NOTIFY requests and hands each XML body to the handlers
 * registered for its callback URL. Start opens a TcpListener on a free port for each host address
 * and for loopback, and runs an accept loop for each one. Each connection is read up to the
 * closing property-set tag, and the request path becomes a subscription id. The URL built from the
 * receiving endpoint and that id selects the handlers. Handlers are stored per URL as combined
 * delegates, guarded by a lock on the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Log;
using AlveMex.Net.Connectivity;
using AlveMex.Net.Sockets;

namespace AlveMex.Net.Http
{
    /// <summary>
    /// Called with the body of a request (an event notification) sent to the URI it was added for.
    /// </summary>
    internal delegate void HttpServerRequestHandler(object sender, string content);

    internal static class HttpServer
    {
        /// <summary>
        /// Fixed reply written after a notification has been parsed and dispatched; it declares an
        /// empty body, so the sender need not wait for more data.
        /// </summary>
        const string EventResponse =
            "HTTP/1.1 200 OK\r\n" +
            "Content-Length: 0\r\n" +
            "Server: Microsoft-HTTPAPI/2.0\r\n\r\n";

        /// <summary>
        /// The request handlers
        /// </summary>
        private static Dictionary<string, Delegate> _requestHandlers = new Dictionary<string, Delegate>();
        /// <summary>
        /// The TCP listeners
        /// </summary>
        private static Dictionary<IPAddress, TcpListener> _tcpListeners = new Dictionary<IPAddress, TcpListener>();
        /// <summary>
        /// The local addresses
        /// </summary>
        private static IPAddress[] _localAddresses;

        /// <summary>
        /// Adds handler to the multicast delegate kept under uri, so several subscribers can share
        /// one callback URL; a null uri is ignored. The key must equal the URL that
        /// OnClientConnected builds, trailing slash included.
        /// </summary>
        public static void AddRequestHandler(string uri, HttpServerRequestHandler handler)
        {
            lock (_requestHandlers)
            {
                if (uri != null)
                {
                    if (!_requestHandlers.ContainsKey(uri))
                        _requestHandlers.Add(uri, null);

                    // Adding a delegate to a null entry yields just that delegate, so the
                    // placeholder added above is replaced by the first subscriber.
                    _requestHandlers[uri] = (HttpServerRequestHandler)_requestHandlers[uri] + handler;
                }
            }
        }

        public static void ClearRequestHandlers()
        {
            _requestHandlers.Clear();
        }

        /// <summary>
        /// With several listeners, returns the endpoint of the one whose address shares a subnet
        /// with the base URI's host, so the address advertised is one that device can reach. When
        /// the host is not an IP literal, or no subnet matches, it returns the first listener's
        /// endpoint, or null when none is running.
        /// </summary>
        public static EndPoint FindListenerEndpoint(Uri baseUri)
        {
            if (_tcpListeners.Count > 1)
            {
                IPAddress address;
                // IdnHost is tried when Host does not parse as an address.
                if (IPAddress.TryParse(baseUri.Host, out address) ||
                    IPAddress.TryParse(baseUri.IdnHost, out address))
                {
                    foreach (var listener in _tcpListeners)
                    {
                        var listenerAddr = listener.Key;
                        if (address.IsInSameSubnet(listenerAddr, listenerAddr.GetSubnetMask()))
                            return listener.Value.LocalEndpoint;
                    }
                }
            }

            return _tcpListeners.Values.FirstOrDefault()?.LocalEndpoint;
        }

        /// <summary>
        /// async void, so the accept loop does not wait for it and connections are handled
        /// concurrently; every exception is swallowed here, and the client is disposed in all
        /// cases.
        /// </summary>
        private async static void OnClientConnected(TcpClient tcpClient, CancellationToken cancelToken)
        {
            try
            {
                var stream = tcpClient.GetStream();

                // Reads until the closing property-set tag appears, so the header and the XML body
                // come back together as one string.
                var requestTask = stream.ReadUntilContains("</e:propertyset>", cancelToken);

                var _header = await requestTask;
                string header = "NOTIFY ";
                var start = _header.IndexOf(header) + header.Length;
                var end = _header.IndexOf(" HTTP/");
                string subscriptionId = _header.Substring(start, end - start).Trim(new char[] { ' ', '/' });
                // Built from the local endpoint the connection arrived on, so it matches the URL
                // registered with the endpoint chosen for that listener.
                string endPointUrl = "http://" + tcpClient.Client.LocalEndPoint.ToString() + "/" + subscriptionId + "/";

                // The body is everything from the opening property-set tag onward; header lines
                // before it are dropped.
                var args = _header.Substring(_header.IndexOf("<e:propertyset")).Trim();
                RaiseRequestHandlers(endPointUrl, args);

                var responseBytes = Encoding.UTF8.GetBytes(EventResponse);
                await stream.WriteAsync(responseBytes, 0, responseBytes.Length, cancelToken);
                
            }
            catch
            {
            }
            finally
            {
                tcpClient.Dispose();
            }
        }

        /// <summary>
        /// The delegate is copied under the lock and invoked outside it, so handlers run without
        /// holding the dictionary lock; sender is always null.
        /// </summary>
        private static void RaiseRequestHandlers(string uri, string args)
        {
            HttpServerRequestHandler handler = null;
            lock (_requestHandlers)
            {
                if (_requestHandlers.ContainsKey(uri))
                    handler = (HttpServerRequestHandler)_requestHandlers[uri];
            }

            if (handler != null)
                handler(null, args);
        }

        /// <summary>
        /// Mirror of AddRequestHandler: removes the last matching handler from the delegate for
        /// uri. Removing the last handler leaves a null entry under the key instead of deleting the
        /// key.
        /// </summary>
        public static void RemoveRequestHandler(string uri, HttpServerRequestHandler handler)
        {
            lock (_requestHandlers)
            {
                if (uri != null)
                {
                    if (!_requestHandlers.ContainsKey(uri))
                        _requestHandlers.Add(uri, null);

                    _requestHandlers[uri] = (HttpServerRequestHandler)_requestHandlers[uri] - handler;
                }
            }
        }

        /// <summary>
        /// Rebuilds the listener table from scratch. If reading the host addresses fails, the error
        /// is logged and startup ends with only the listeners opened so far.
        /// </summary>
        public static void Start(CancellationToken cancellationToken)
        {
            _tcpListeners.Clear();

            try
            {
                _localAddresses = NetworkInformation.HostAddresses;
                foreach (var address in _localAddresses)
                {
                    Start(address, cancellationToken);
                }

                // HostAddresses leaves out loopback; a device on this machine notifies through it.
                Start(IPAddress.Loopback, cancellationToken);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex.Message);
                return;
            }
        }

        /// <summary>
        /// Binds a listener on a free port of address and starts its accept loop. Any failure skips
        /// just that address, so one unusable interface does not stop the others.
        /// </summary>
        private static void Start(IPAddress address, CancellationToken cancellationToken)
        {
            try
            {
                var listener = TcpListenerFactory.CreateListenerOnAvailablePort(address);

                WaitForConnections(listener, cancellationToken);

                _tcpListeners.Add(address, listener);
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// Accept loop on a pool thread. On cancellation the listener is stopped, which ends the
        /// pending accept with an exception that is swallowed, and the loop then exits on the token
        /// check.
        /// </summary>
        private static void WaitForConnections(TcpListener listener, CancellationToken cancelToken)
        {
            Task.Run(async () =>
            {
                cancelToken.Register(() =>
                {
                    try
                    {
                        listener.Stop();
                    }
                    catch
                    {
                    }
                });

                while (!cancelToken.IsCancellationRequested)
                {
                    try
                    {
                        var tcpClient = await listener.AcceptTcpClientAsync().ConfigureAwait(false);
                        // Not awaited, so the next accept starts immediately.
                        OnClientConnected(tcpClient, cancelToken);
                    }
                    catch
                    {
                    }
                }
            }, cancelToken);
        }
    }
}
