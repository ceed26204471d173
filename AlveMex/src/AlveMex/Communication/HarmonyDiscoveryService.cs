using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Sockets;
using AlveMex.Net.Connectivity;
using AlveMex.Net.Sockets;

namespace AlveMex.Communication
{
/// <summary>
/// Finds hubs by broadcasting an announcement that names a local TCP port, then accepting the
/// connections hubs open back to that port; each hub is reported once per discovery run, keyed by
/// UUID.
/// </summary>
internal sealed class HarmonyDiscoveryService
{
    List<string> _discoveredList = new List<string>();
    EventHandler<HubFoundEventArgs> _hartmonyHubFound;
    EventHandler<Exception> _exceptionOccured;

    public HarmonyDiscoveryService()
    {
    }

    private readonly object _itemEnqueueElement = new object();
    public async Task Browse(CancellationToken token)
    {
        // The sessions of this run end with it, whether by its wait or by cancellation.
        using var run = CancellationTokenSource.CreateLinkedTokenSource(token);
        try
        {
            // Starting empty lets hubs seen in an earlier run be reported again.
            _discoveredList.Clear();

            IPAddress[] _localAddresses = NetworkInformation.HostAddresses;
            foreach (IPAddress _localAddress in _localAddresses)
            {
                // One session per local address; sessions run in the background until this run
                // ends.
                _startSession(_localAddress, run.Token);
                // The one-second gap staggers the sessions so each address starts sending at a
                // different time.
                await Task.Delay(1000, token);
            }

            // After the last session starts, discovery stays open 25 seconds; the sessions end when
            // this returns.
            await Task.Delay(TimeSpan.FromSeconds(25), token);
        }
        catch (TaskCanceledException)
        {
        }
        finally
        {
            run.Cancel();
            // Cleared on exit too, whether the wait ended normally or was cancelled.
            _discoveredList.Clear();
        }
    }

    void _startSession(IPAddress localAddress, CancellationToken token)
    {
        UdpClient _responder = new UdpClient() { EnableBroadcast = true };
        TaskCompletionSource<bool> _listening = new TaskCompletionSource<bool>();

        // TCP listener for the hubs' replies
        TcpListener _listener = TcpListenerFactory.CreateListenerOnAvailablePort(localAddress);
        IPEndPoint _localEndPoint = (IPEndPoint)_listener.LocalEndpoint;

        // Disposing the UDP client and stopping the listener is what ends the pending send and
        // accept calls; failures here are ignored because the sockets may already be closed.
        token.Register(new Action(() =>
        {
            try
            {
                _responder.Dispose();
            }
            catch
            {
            }

            try
            {
                _listener.Stop();
            }
            catch
            {
            }
        }));

        Task.Run(async () =>
        {
            try
            {
                // Signals the sender that the accept loop has started, so announcements go out
                // only once a listener is waiting.
                _listening.TrySetResult(true);

                while (!token.IsCancellationRequested)
                {
                    using (TcpClient _remote = await _listener.AcceptTcpClientAsync())
                    {
                        // A short pause gives the hub time to send its reply, so Available
                        // reflects the whole message; if nothing has arrived yet, 1024 bytes are
                        // read instead.
                        await Task.Delay(50);

                        byte[] _buffer = new byte[_remote.Available > 0 ? _remote.Available : 1024];
                        int readed = await StreamExtensions.ReadAsyncFix(_remote.GetStream(), _buffer, 0, _buffer.Length, token);

                        string _data = Encoding.UTF8.GetString(_buffer, 0, readed);
                        // Only replies containing a semicolon are parsed as hub info; anything
                        // else is dropped.
                        if (_data.Contains(";"))
                        {
                            Harmony.HubInfo info = Harmony.HubInfo.Parse(_data);
                            AddItemToDiscoveredList(new HubFoundEventArgs(info));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors caused by cancellation are expected shutdown and are not reported.
                if (!token.IsCancellationRequested)
                    RaiseError(ex);
            }
        }, token);

        Task.Run(async () =>
        {
            try
            {
                await _listening.Task;
                await Task.Delay(50, token);

                // The payload carries the listener's port and address so hubs know where to
                // connect back.
                string _requeststring = "_logitech-reverse-bonjour._tcp.local.\n" + _localEndPoint.Port.ToString() + "\n" + _localEndPoint.Address.ToString() + "\nstring";
                byte[] _request = Encoding.UTF8.GetBytes(_requeststring);
                IPEndPoint _targetEndpoint = new IPEndPoint(localAddress.GetBroadcastAddress(localAddress.GetSubnetMask()), 5224);
                IPEndPoint _multiTargetEndPoint = new IPEndPoint(IPAddress.Parse("224.0.0.1"), 5224);
                IPEndPoint _BroadTargetEndPoint = new IPEndPoint(IPAddress.Parse("255.255.255.255"), 5224);

                // Each loop sends to the subnet broadcast, the all-hosts multicast group and the
                // limited broadcast in turn, three seconds apart, so one round takes nine seconds.
                while (!token.IsCancellationRequested)
                {
                    await _responder.SendAsync(_request, _request.Length, _targetEndpoint);
                    await Task.Delay(3000, token);
                    await _responder.SendAsync(_request, _request.Length, _multiTargetEndPoint);
                    await Task.Delay(3000, token);
                    await _responder.SendAsync(_request, _request.Length, _BroadTargetEndPoint);
                    await Task.Delay(3000, token);
                }
            }
            catch (Exception ex)
            {
                if (!token.IsCancellationRequested)
                    RaiseError(ex);
            }
        }, token);
    }

    void AddItemToDiscoveredList(HubFoundEventArgs e)
    {
        // Accept loops from several sessions can call this at once; the lock keeps the duplicate
        // check and the add together.
        lock (_itemEnqueueElement)
        {
            if (!_discoveredList.Contains(e.HubInfo.UUID))
            {
                _discoveredList.Add(e.HubInfo.UUID);

                // The handler is copied to a local first so an unsubscribe on another thread
                // cannot null it between the check and the call.
                EventHandler<HubFoundEventArgs> _hartmonyhub = _hartmonyHubFound;
                if (_hartmonyhub != null)
                    _hartmonyhub(this, e);
            }
        }
    }

    protected void RaiseError(Exception ex)
    {
        EventHandler<Exception> _outputevent = _exceptionOccured;
        if (_outputevent != null)
            _outputevent(this, ex);
    }

    /// <summary>
    /// Hub-found subscription; the compare-exchange loop retries until no other thread changed
    /// the handler in between.
    /// </summary>
    public event EventHandler<HubFoundEventArgs> HubFound
    {
        add
        {
            var initialValue = _hartmonyHubFound;
            var comparand = default(EventHandler<HubFoundEventArgs>);
            do
            {
                comparand = initialValue;
                var newValue = (EventHandler<HubFoundEventArgs>)Delegate.Combine(comparand, value);
                initialValue = Interlocked.CompareExchange(ref _hartmonyHubFound, newValue, comparand);
            } while (initialValue != comparand);
        }
        remove
        {
            var initialValue = _hartmonyHubFound;
            var comparand = default(EventHandler<HubFoundEventArgs>);
            do
            {
                comparand = initialValue;
                var newValue = (EventHandler<HubFoundEventArgs>)Delegate.Remove(comparand, value);
                initialValue = Interlocked.CompareExchange(ref _hartmonyHubFound, newValue, comparand);
            } while (initialValue != comparand);
        }
    }

    public void AddErrorHandler(EventHandler<Exception> value)
    {
        var initialValue = _exceptionOccured;
        var comparand = default(EventHandler<Exception>);
        do
        {
            comparand = initialValue;
            var newValue = (EventHandler<Exception>)Delegate.Combine(comparand, value);
            initialValue = Interlocked.CompareExchange(ref _exceptionOccured, newValue, comparand);
        } while (initialValue != comparand);
    }

    public void RemoveErrorHandler(EventHandler<Exception> value)
    {
        var initialValue = _exceptionOccured;
        var comparand = default(EventHandler<Exception>);
        do
        {
            comparand = initialValue;
            var newValue = (EventHandler<Exception>)Delegate.Remove(comparand, value);
            initialValue = Interlocked.CompareExchange(ref _exceptionOccured, newValue, comparand);
        } while (initialValue != comparand);
    }
}
}
