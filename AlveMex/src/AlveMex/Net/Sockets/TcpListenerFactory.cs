using System.Net;
using System.Net.Sockets;

namespace AlveMex.Net.Sockets
{
    internal static class TcpListenerFactory
    {
        /// <summary>
        /// Starts a listener on the address with a port the system picks (port 0), so each local
        /// address gets a free port; the chosen port is in LocalEndpoint.
        /// </summary>
        public static TcpListener CreateListenerOnAvailablePort(IPAddress address)
        {
            var listener = new TcpListener(address, 0);
            listener.Start();
            return listener;
        }
    }
}
