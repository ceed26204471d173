using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using AlveMex.Net.Http;

namespace AlveMex.Net.Upnp
{
  /// <summary>
  /// The last description URL seen for each UDN in SSDP replies. Sources keep only the UDN and
  /// look their device up here; a handler hears when the device answers from another address.
  /// </summary>
  static class UpnpLocations
  {
    const string DeviceNamespace = "urn:schemas-upnp-org:device-1-0";
    const string BelkinNamespace = "urn:Belkin:device-1-0";

    static readonly object _lock = new object();
    static readonly Dictionary<string, Uri> _locations = new Dictionary<string, Uri>(StringComparer.OrdinalIgnoreCase);
    static readonly Dictionary<string, EventHandler<Uri>> _handlers = new Dictionary<string, EventHandler<Uri>>(StringComparer.OrdinalIgnoreCase);
    static readonly XmlSerializer _serializer = new XmlSerializer(typeof(Data.Root), null, null, null, DeviceNamespace);
    // A WeMo device writes its description (setup.xml) in its maker's namespace.
    static readonly XmlSerializer _belkinSerializer = new XmlSerializer(typeof(Data.Root), null, null, null, BelkinNamespace);

    public static void Update(SearchResponseMessage message)
    {
      if (message == null || string.IsNullOrEmpty(message.UDN))
        return;
      SetLocation(message.UDN, message.Location);
    }

    /// <summary>
    /// Moves the known location of a device to another host (the one that answered), keeping
    /// port and path.
    /// </summary>
    public static void UpdateHost(string udn, string host)
    {
      Uri location = GetLocationUri(udn);
      if (location != null && !string.IsNullOrEmpty(host) && !string.Equals(location.Host, host, StringComparison.OrdinalIgnoreCase))
        SetLocation(udn, location.ReplaceHost(host));
    }

    public static Uri GetLocationUri(string udn)
    {
      if (string.IsNullOrEmpty(udn))
        return null;
      lock (_lock)
      {
        return _locations.TryGetValue(udn, out var location) ? location : null;
      }
    }

    public static void AddLocationChangedHandler(string udn, EventHandler<Uri> handler)
    {
      if (string.IsNullOrEmpty(udn))
        return;
      lock (_lock)
      {
        _handlers.TryGetValue(udn, out var existing);
        _handlers[udn] = existing + handler;
      }
    }

    public static void RemoveLocationChangedHandler(string udn, EventHandler<Uri> handler)
    {
      if (string.IsNullOrEmpty(udn))
        return;
      lock (_lock)
      {
        if (_handlers.TryGetValue(udn, out var existing))
        {
          existing -= handler;
          if (existing == null)
            _handlers.Remove(udn);
          else
            _handlers[udn] = existing;
        }
      }
    }

    public static Task<Data.Root> GetRootData(SearchResponseMessage message, CancellationToken cancellationToken)
    {
      return GetRootData(message.Location, cancellationToken);
    }

    /// <summary>
    /// Reads the device description at the given location.
    /// </summary>
    public static async Task<Data.Root> GetRootData(Uri location, CancellationToken cancellationToken)
    {
      if (location == null)
        throw new ArgumentNullException(nameof(location), "The device has not been found on the network.");

      using (var response = await HttpClientManager.Get().GetAsync(location, cancellationToken))
      {
        response.EnsureSuccessStatusCode();
        using (var stream = await response.Content.ReadAsStreamAsync())
        using (var reader = XmlReader.Create(stream))
        {
          reader.MoveToContent();
          return (Data.Root)(reader.NamespaceURI == BelkinNamespace ? _belkinSerializer : _serializer).Deserialize(reader);
        }
      }
    }

    public static void Clear()
    {
      lock (_lock)
      {
        _locations.Clear();
      }
    }

    static void SetLocation(string udn, Uri location)
    {
      EventHandler<Uri> handler = null;
      lock (_lock)
      {
        if (_locations.TryGetValue(udn, out var old) && old == location)
          return;
        _locations[udn] = location;
        _handlers.TryGetValue(udn, out handler);
      }
      handler?.Invoke(null, location);
    }
  }
}
