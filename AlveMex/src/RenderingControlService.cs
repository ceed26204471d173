/*
 * Tracks the Master-channel mute and volume of a UPnP RenderingControl service. It also sends the
 * matching SetMute and SetVolume actions. LastChange_Changed parses the LastChange event, stores
 * the Master values through SetMute and SetVolume, and then raises stateChanged once. Handlers are
 * added and removed with compare-and-swap loops, so concurrent callers do not lose each other's
 * changes. The setter actions do not update the cached values; these change only when a later
 * LastChange event reports them.
 */
using AlveMex.Net.Upnp.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

internal sealed class RenderingControlService : UpnpServiceClient
{
    // Fields
    private string mute;
    private string volume;
    private EventHandler stateChanged;

    // Constructors
    public RenderingControlService(Device dev)
        : base(dev, "urn:upnp-org:serviceId:RenderingControl")
    {
    }

    // Methods
    public string GetCancellationToken()
    {
        // Returns the cached Mute val from the last LastChange event, or null before any event
        // arrives.
        return mute;
    }

    public void SetMute(string value)
    {
        mute = value;
    }

    public string GetDeviceUdn()
    {
        // Returns the cached Volume val from the last LastChange event, or null before any event
        // arrives.
        return volume;
    }

    public void SetVolume(string value)
    {
        volume = value;
    }

    public void AddStateChangedHandler(EventHandler obj)
    {
        EventHandler eventHandler = stateChanged;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            var tmp = (EventHandler)Delegate.Combine(eventHandler2, obj);
            // If another thread changed stateChanged after it was read, the exchange fails,
            // returns that newer value, and the loop retries the combine on top of it.
            eventHandler = Interlocked.CompareExchange(ref stateChanged, tmp, eventHandler2);
        }
        while (eventHandler != eventHandler2);
    }

    public void RemoveStateChangedHandler(EventHandler value)
    {
        EventHandler eventHandler = stateChanged;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            var tmp = (EventHandler)Delegate.Remove(eventHandler2, value);
            // The same retry loop as for adding, so a removal is not lost to a concurrent add or
            // remove.
            eventHandler = Interlocked.CompareExchange(ref stateChanged, tmp, eventHandler2);
        }
        while (eventHandler != eventHandler2);
    }

    protected override void LastChange_Changed(string str, XmlReader xmlReader)
    {
        // Only the LastChange variable is handled, and any other evented variable is ignored.
        if (!(xmlReader.Name != "LastChange"))
        {
            // The element content is itself an XML document carried as text. It is parsed with a
            // second reader that uses the outer reader's settings.
            string text = xmlReader.ReadElementContentAsString();
            // Empty or whitespace-only content stores nothing and raises no event.
            if (!(text.Trim() == string.Empty))
            {
                using (StringReader input = new StringReader(text))
                {
                    using (XmlReader xmlReader2 = XmlReader.Create(input, xmlReader.Settings))
                    {
                        if (xmlReader2.ReadToDescendant("Event"))
                        {
                            string namespaceURI = xmlReader2.NamespaceURI;
                            while (xmlReader2.ReadToDescendant("InstanceID"))
                            {
                                xmlReader2.GetAttribute("val");
                                // Walks the child elements of the current InstanceID and stops at
                                // the first node that is not an element.
                                while (xmlReader2.Read() && xmlReader2.NodeType == XmlNodeType.Element)
                                {
                                    string name = xmlReader2.Name;
                                    string attribute = xmlReader2.GetAttribute("val");
                                    string attribute2 = xmlReader2.GetAttribute("channel");
                                    string text2 = name;
                                    string text3 = text2;
                                    string text4 = text3;
                                    if (!(text4 == "Mute"))
                                    {
                                        if (text4 == "Volume")
                                        {
                                            // Only channel "Master" is stored. A Volume or Mute
                                            // for another channel, or with no channel attribute,
                                            // is skipped.
                                            if (attribute2 == "Master")
                                            {
                                                SetVolume(attribute);
                                            }
                                        }
                                    }
                                    else if (attribute2 == "Master")
                                    {
                                        SetMute(attribute);
                                    }
                                }
                            }
                            // The handler is copied to a local first, so a concurrent removal
                            // cannot make it null between the check and the call. The event fires
                            // for every parsed Event element, even when no Master value was
                            // present.
                            EventHandler eventHandler = stateChanged;
                            if (eventHandler == null)
                            {
                                return;
                            }
                            eventHandler(this, EventArgs.Empty);
                        }
                        return;
                    }
                }
            }
        }
    }

    internal async Task SetMuteAsync(string desired, CancellationToken cancellationToken)
    {
        // Targets instance 0 on the Master channel. The desired value is passed through as the
        // caller's string.
        var dictionary = new Dictionary<string, object>
        {
            { "InstanceID", 0 },
            { "Channel", "Master" },
            { "DesiredMute", desired }
        };
        await InvokeActionAsync("SetMute", dictionary, cancellationToken);
    }

    internal async Task SetVolumeAsync(string desired, CancellationToken cancellationToken)
    {
        // Same argument layout as SetMuteAsync, with DesiredVolume in place of DesiredMute.
        var dictionary = new Dictionary<string, object>
        {
            { "InstanceID", 0 },
            { "Channel", "Master" },
            { "DesiredVolume", desired }
        };
        await InvokeActionAsync("SetVolume", dictionary, cancellationToken);
    }
}
