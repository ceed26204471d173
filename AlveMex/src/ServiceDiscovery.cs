/*
 * Wraps a single GDiscovery instance, created once for two mDNS service types, behind static
 * methods. Its discoveries are forwarded to the handlers registered here, and start, restart and
 * query calls are passed straight through to it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

static class ServiceDiscovery
{
    static readonly GDiscovery discovery;

    static EventHandler<SensorEventArgs> discovered;

    static ServiceDiscovery()
    {
        discovery = new GDiscovery(new string[] { "_ewelink._tcp.local.", "_googlecast._tcp.local." });
        discovery.AddDiscovered(ServiceDiscovery.OnDiscovered);
    }

    /// <summary>
    /// Adds without a lock: the new list is built from a snapshot and installed only if the field
    /// still holds that snapshot; otherwise it retries with the value it just saw, so concurrent
    /// adds and removes never lose a handler.
    /// </summary>
    public static void AddDiscovered(EventHandler<SensorEventArgs> handler)
    {
        EventHandler<SensorEventArgs> origHandler = discovered;
        EventHandler<SensorEventArgs> replacementHandler;
        do
        {
            replacementHandler = origHandler;
            EventHandler<SensorEventArgs> desiredHandler = (EventHandler<SensorEventArgs>)Delegate.Combine(replacementHandler, handler);
            origHandler = System.Threading.Interlocked.CompareExchange(ref discovered, desiredHandler, replacementHandler);
        }
        while (origHandler != replacementHandler);
    }

    /// <summary>
    /// Same retry pattern as AddDiscovered; removing a handler that is not registered leaves the
    /// list as it was.
    /// </summary>
    public static void RemoveDiscovered(EventHandler<SensorEventArgs> handler)
    {
        EventHandler<SensorEventArgs> origHandler = discovered;
        EventHandler<SensorEventArgs> replacementHandler;
        do
        {
            replacementHandler = origHandler;
            EventHandler<SensorEventArgs> desiredHandler = (EventHandler<SensorEventArgs>)Delegate.Remove(replacementHandler, handler);
            origHandler = System.Threading.Interlocked.CompareExchange(ref discovered, desiredHandler, replacementHandler);
        }
        while (origHandler != replacementHandler);
    }

    public static bool IsRunning()
    {
        return discovery.IsRunning();
    }

    public static void Start(CancellationToken cancellationToken)
    {
        discovery.Start(cancellationToken);
    }

    public static void Restart()
    {
        discovery.Restart();
    }

    static void OnDiscovered(object sender, SensorEventArgs e)
    {
        // Forwards the event with a null sender; with no subscribers, nothing is invoked.
        discovered?.Invoke(null, e);
    }

    public static Task QueryAsync(string service, CancellationToken cancellationToken)
    {
        return discovery.QueryAsync(service, cancellationToken);
    }

    public static Task QueryAllAsync(IEnumerable<string> services,
                                     CancellationToken cancellationToken)
    {
        return discovery.QueryAllAsync(services, cancellationToken);
    }
}
