/*
 * Base node holding an owning session, an address string and a list of control items, with virtual
 * hooks for messages, load notification and execution. The Changed event keeps its handlers in one
 * delegate field updated by a lock-free compare-and-swap loop, and RaiseChanged reads that field
 * once before invoking it. The base ExecuteAsync throws NotSupportedException, so it must be
 * overridden for actions to work.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

internal class DeviceNode
{
    private readonly NexusSession _parent;
    private readonly string _address;
    private readonly List<ControlItem> _queues;
    private EventHandler _clientStateReceived;
    public DeviceNode(NexusSession itemsReceiver, string address)
    {
        _parent = itemsReceiver;
        _address = address;
        // GetChildren returns this same list instance, so callers adding to it change the node's
        // children.
        _queues = new List<ControlItem>();
    }
    public NexusSession Owner()
    {
        return _parent;
    }
    public string GetName()
    {
        return _address;
    }
    public List<ControlItem> GetChildren()
    {
        return _queues;
    }

    public virtual void OnMessage(string type, JObject json)
    {
    }

    public virtual void RaiseChanged(EventArgs e)
    {
        // Reading the field into a local once keeps the null check and the call on the same
        // delegate even if another thread removes the last handler meanwhile.
        EventHandler handler = _clientStateReceived;
        if (handler != null)
            handler(this, e);
    }

    public virtual Task ExecuteAsync(PropertyKey clientState, string action, CancellationToken cancellationToken)
    {
        throw new NotSupportedException();
    }

    public virtual void OnLoaded()
    {
    }

    public event EventHandler Changed
    {
        add
        {
            EventHandler priorHandler = _clientStateReceived;
            EventHandler expectedHandler;
            do
            {
                expectedHandler = priorHandler;
                EventHandler newHandler = (EventHandler)Delegate.Combine(expectedHandler, value);
                // CompareExchange stores the new delegate only if the field still holds the one it
                // was built from; otherwise the loop retries with the newer value.
                priorHandler = Interlocked.CompareExchange(ref _clientStateReceived, newHandler, expectedHandler);
            } while (priorHandler != expectedHandler);
        }
        remove
        {
            EventHandler priorHandler = _clientStateReceived;
            EventHandler expectedHandler;
            do
            {
                expectedHandler = priorHandler;
                EventHandler newHandler = (EventHandler)Delegate.Remove(expectedHandler, value);
                priorHandler = Interlocked.CompareExchange(ref _clientStateReceived, newHandler, expectedHandler);
            } while (priorHandler != expectedHandler);
        }
    }
}
