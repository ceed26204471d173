/*
 * Runs time-boxed SSDP discovery. Search opens one UDP socket per host address, each with a
 * receive loop and a single M-SEARCH send, then waits out the timeout. Responses are parsed, kept
 * only if their Location is reachable, and passed to OnDeviceAdded, which deduplicates by UDN
 * under a lock before updating UpnpLocations and raising the event. All sockets share one linked
 * token, and cancelling it disposes them, which ends every receive loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Net.Connectivity;

namespace AlveMex.Net.Upnp
{
  /// <summary>
  /// Sends an SSDP M-SEARCH to AppSettings.SsdpAddress from every local address and raises DeviceAdded once per UDN during
  /// each Search call.
  /// </summary>
  class UpnpDiscovery
  {
    public const int MX_Timeout = 5;
    internal const string MulticastAddress = "239.255.255.250";
    internal const string MulticastPort = "1900";

    /// <summary>
    /// {0} becomes the search target and {1} the MX wait. The HOST line is fixed text, while the
    /// datagram goes to whatever target endpoint is passed in.
    /// </summary>
    protected const string MSearchRequestFormattedString =
    "M-SEARCH * HTTP/1.1\r\n" +
    "HOST: 239.255.255.250:1900\r\n" +
    "MAN: \"ssdp:discover\"\r\n" +
    "ST: {0}\r\n" +
    "MX: {1}\r\n" +
    "Content-Length: 0\r\n\r\n";

    public event EventHandler<SearchResponseMessage> DeviceAdded;

    private string _targetDeviceType;
    private List<string> _currentUdns = new List<string>();
    private readonly object _lock = new object();

    public UpnpDiscovery(string targetDeviceType = "upnp:rootdevice")
    {
      _targetDeviceType = targetDeviceType;
    }

    public async Task Search(CancellationToken cancellationToken, int timeoutSeconds = 60)
    {
      _currentUdns.Clear();

      // The listeners of this search end with it, whether by its timeout or by cancellation.
      using var search = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
      try
      {
        var target = new IPEndPoint(IPAddress.Parse(AlveMex.Settings.AppSettings.SsdpAddress), AlveMex.Settings.AppSettings.SsdpPort);
        // A loopback target (the setting pointed at this machine) is searched from loopback too.
        var addresses = IPAddress.IsLoopback(target.Address) ? NetworkInformation.HostAddresses.Append(IPAddress.Loopback) : NetworkInformation.HostAddresses;

        foreach (var address in addresses)
        {
          SearchForDevices(address, target, search.Token);
        }

        // Waits on the caller's token, so caller cancellation throws TaskCanceledException, which
        // returns quietly, and finally runs either way.
        await Task.Delay(TimeSpan.FromSeconds(timeoutSeconds), cancellationToken);
      }
      catch (TaskCanceledException)
      {
        return;
      }
      finally
      {
        // Cancelling the linked source disposes every socket opened for this search. Clearing the
        // UDNs means duplicates are suppressed only within one Search call.
        search.Cancel();
        _currentUdns.Clear();
      }
    }

    private void SearchForDevices(IPAddress address, IPEndPoint target, CancellationToken cancellationToken)
    {
      // Port 0 lets the system pick a free port, and devices send their unicast replies to it.
      var endpoint = new IPEndPoint(address, 0);
      var udpClient = new UdpClient(endpoint) { EnableBroadcast = true };
      var listenerReadyTcs = new TaskCompletionSource<bool>();

      cancellationToken.Register(() =>
      {
        try { udpClient.Dispose(); }
        catch { }
      });

      // Receive responses
      _ = Task.Run(async () =>
      {
        try
        {
          // Lets the sender start only after this receive task runs, and the sender then adds a 50
          // ms pause before sending.
          listenerReadyTcs.TrySetResult(true);
          do
          {
            try
            {
              var result = await udpClient.ReceiveAsync();
              var buffer = result.Buffer;
              var response = Encoding.UTF8.GetString(buffer, 0, buffer.Length);

              if (SearchResponseMessage.TryCreate(response, address, out var message)
                && NetworkInformation.IsAccessible(message.Location, false) == true)
              {
                OnDeviceAdded(message);
              }
            }
            catch
            {
              // Any receive error, including the one raised once the socket is disposed, ends the
              // loop.
              break;
            }
          }
          while (!cancellationToken.IsCancellationRequested);
        }
        catch
        {
        }
      }, cancellationToken);

      _ = Task.Run(async () =>
      {
        try
        {
          await listenerReadyTcs.Task;

          await Task.Delay(50, cancellationToken);

          var messageBytes = Encoding.UTF8.GetBytes(
            string.Format(MSearchRequestFormattedString, _targetDeviceType, MX_Timeout));

          await udpClient.SendAsync(messageBytes, messageBytes.Length, target);
        }
        catch
        {
        }
      }, cancellationToken);
    }

    private void OnDeviceAdded(SearchResponseMessage e)
    {
      lock (_lock)
      {
        // Handlers run inside the lock, so responses from other interfaces wait until they return,
        // and the first response for a UDN wins.
        if (_currentUdns.Contains(e.UDN) == false)
        {
          _currentUdns.Add(e.UDN);

          UpnpLocations.Update(e);
          DeviceAdded?.Invoke(this, e);
        }
      }
    }
  }
}
