/*
 * Receives HTTP NOTIFY requests over TCP and passes each request's property-set XML body to the
 * handlers subscribed under a matching callback URL. StartListening must run first: it refills the
 * listener map with one listener per local address and starts a background accept loop for each,
 * which runs until the token is cancelled. Each accepted client is read up to the closing
 * property-set tag, its callback URL is rebuilt from the socket's local endpoint and the request
 * path, the matching handlers are invoked, and an empty 200 reply is sent. ResolveEndPoint chooses
 * which listener endpoint to offer for a remote URI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

internal static class EventRegistry
{
    /// <summary>
    /// Maps a callback URL string to a multicast delegate; Subscribe, Unsubscribe and
    /// RaiseNotification lock on this dictionary itself.
    /// </summary>
    private static Dictionary<string, System.Delegate> handlers = new Dictionary<string, System.Delegate>();
    public static void Subscribe(string callbackUrl, EventCallbackHandler handler)
    {
        lock (handlers)
        {
            if (callbackUrl != null)
            {
                if (!handlers.ContainsKey(callbackUrl))
                {
                    // A null seed lets Delegate.Combine start the chain, since Combine with null
                    // yields the handler alone.
                    handlers.Add(callbackUrl, (System.Delegate)null);
                }                
                // Adding a handler that is already present appends a second copy, so it is invoked
                // twice.
                handlers[callbackUrl] = (EventCallbackHandler)System.Delegate.Combine((EventCallbackHandler)handlers[callbackUrl], handler);
            }
        }
    }
    public static void ClearHandlers()
    {
        handlers.Clear();
    }
    private static Dictionary<System.Net.IPAddress, System.Net.Sockets.TcpListener> listeners = new Dictionary<System.Net.IPAddress, System.Net.Sockets.TcpListener>();
    public static System.Net.EndPoint ResolveEndPoint(System.Uri uri)
    {
        // With zero or one listener the address check is skipped and the first listener, or null,
        // is used.
        if (listeners.Count > 1)
        {
            System.Net.IPAddress address;            
            // Only hosts that parse as IP addresses are compared; a host name falls through to the
            // first listener.
            if (System.Net.IPAddress.TryParse(uri.Host, out address) || System.Net.IPAddress.TryParse(uri.IdnHost, out address))
            {                
                foreach (var entry in listeners)
                {
                    System.Net.IPAddress localAddress = entry.Key;
                    // The first entry in dictionary order that passes this check wins.
                    if (NetworkHelper.a(address, localAddress, NetworkHelper.a(localAddress)))
                    {
                        return entry.Value.LocalEndpoint;
                    }
                }
            }
        }
        System.Net.Sockets.TcpListener listener = listeners.Values.FirstOrDefault();
        if (listener == null)
        {
            return null;
        }
        else
        {
            return listener.LocalEndpoint;
        }
    }
    static async void HandleClientAsync(System.Net.Sockets.TcpClient client, System.Threading.CancellationToken token)
    {
        using (client)
        {
            try
            {
                System.Net.Sockets.NetworkStream stream = client.GetStream();
                // Reading up to the closing tag puts the request line, headers and body in one
                // string.
                string request = await StreamExtensions.ReadUntilContainsAsync(stream, "</e:propertyset>", token);
                string method = "NOTIFY ";
                // For "NOTIFY /abc/ HTTP/1.1", start is 7 and end is 13, giving "/abc/", which
                // trims to "abc"; if a marker is missing, Substring can throw and the catch drops
                // the request without a reply.
                int start = request.IndexOf(method) + method.Length, end = request.IndexOf(" HTTP/"), length = end - start;
                string path = request.Substring(start, length).Trim(new[] { ' ', '/' });
                string callbackUrl = "http://" + client.Client.LocalEndPoint.ToString() + "/" + path + "/";
                string body = request.Substring(request.IndexOf("<e:propertyset")).Trim();
                EventRegistry.RaiseNotification(callbackUrl, body);
                byte[] response = System.Text.Encoding.UTF8.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nServer: Microsoft-HTTPAPI/2.0\r\n\r\n");
                // The reply is written only after the handlers return.
                await stream.WriteAsync(response, 0, response.Length, token);
            }
            catch
            {
            }
        }
    }
    private static System.Net.IPAddress[] localAddresses;
    private static void RaiseNotification(string callbackUrl, string body)
    {
        EventCallbackHandler handler = null;
        lock (handlers)
        {
            if (handlers.ContainsKey(callbackUrl))
            {
                handler = (EventCallbackHandler)handlers[callbackUrl];
            }
        }
        // Invoked outside the lock so handlers can subscribe or unsubscribe without blocking; the
        // sender is always null.
        handler?.Invoke(null, body);
    }
    public static void Unsubscribe(string callbackUrl, EventCallbackHandler handler)
    {
        lock (handlers)
        {
            if (callbackUrl != null)
            {
                if (!handlers.ContainsKey(callbackUrl))
                {
                    handlers.Add(callbackUrl, (System.Delegate)null);
                }                
                // Delegate.Remove drops the last occurrence of the handler; an emptied chain
                // leaves the key mapped to null.
                handlers[callbackUrl] = (EventCallbackHandler)System.Delegate.Remove((EventCallbackHandler)handlers[callbackUrl], (EventCallbackHandler)handler);
            }
        }
    }
    
    public static void StartListening(System.Threading.CancellationToken token)
    {
        // Existing listeners are only forgotten here; they stop when their own token is cancelled.
        listeners.Clear();
        try
        {
            localAddresses = LocalAddressProvider.a();
            foreach (var address in localAddresses)
            {
                // A failure on one address is swallowed inside StartListener, so the remaining
                // addresses still get listeners.
                EventRegistry.StartListener(address, token);
            }
        }
        catch (System.Exception e)
        {
            Logger.a(e.Message);
        }
    }
    private static void StartListener(System.Net.IPAddress address, System.Threading.CancellationToken token)
    {
        try
        {
            System.Net.Sockets.TcpListener listener = ListenerFactory.a(address);
            EventRegistry.StartAcceptLoop(listener, token);
            listeners.Add(address, listener);
        }
        catch
        {
        }
    }
    private static void StartAcceptLoop(System.Net.Sockets.TcpListener listener, System.Threading.CancellationToken cancelToken)
    {
        Task.Run(async () =>
        {
            // Stopping the listener makes the pending accept throw, so the loop rechecks the token
            // and exits.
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
                    System.Net.Sockets.TcpClient client = await listener.AcceptTcpClientAsync();
                    // Not awaited, so clients are handled concurrently while the loop accepts the
                    // next one.
                    EventRegistry.HandleClientAsync(client, cancelToken);
                }
                catch
                {
                }
            }
        }, cancelToken);
    }
}
