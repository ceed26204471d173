/*
 * Finds Sonos zone players with a UPnP search and reports them as one Sonos source. For each
 * response, the search fetches the root description and builds a media device only when the root
 * device type is ZonePlayer. Responders of other types are remembered and skipped afterwards. Each
 * player found cuts the search off five seconds later. GetAvailableSources always searches and
 * stores the result, and GetDeviceObjects reuses that result for 60 seconds.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.AutoGen.Objects;
using AlveMex.Data;
using AlveMex.Net.Upnp;
using AlveMex.Net.Upnp.Data;
using System;

namespace AlveMex.Communication
{
  class SonosDiscoveryService : IDiscoveryService
  {
    /// <summary>
    /// UDNs of responders whose root device is not a ZonePlayer; handler calls can overlap, so
    /// every access is locked.
    /// </summary>
    private readonly List<string> _ignoredUdns = new List<string>();

    private AlveMex.Data.Device[] _deviceCache;

    private DateTime _deviceCacheTimestamp;

    /// <summary>
    /// Returns the cached array while it is under 60 s old and searches otherwise. Only
    /// GetAvailableSources writes the cache.
    /// </summary>
    internal async Task<AlveMex.Data.Device[]> GetDeviceObjects(CancellationToken cancellationToken1)
    {
      if (_deviceCache != null)
        if (DateTime.Now.Subtract(_deviceCacheTimestamp).TotalSeconds < 60.0)
          return _deviceCache;

      return await GetDeviceObjectsPrivate(cancellationToken1);
    }

    private async Task<AlveMex.Data.Device[]> GetDeviceObjectsPrivate(CancellationToken cancellationToken1)
    {
      // The linked source lets the search end early through CancelAfter without cancelling the
      // caller's token.
      using (var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken1))
      {
        var linkedToken = cts.Token;
        var devices = new List<AlveMex.Data.Device>();

        var browser = new UpnpDiscovery("urn:schemas-upnp-org:device:ZonePlayer:1");

        // Responses are handled concurrently, hence the locks. Any failure, including cancellation
        // during the root fetch, is swallowed so it cannot escape the async void handler.
        async void handler(object s, SearchResponseMessage announcement)
        {
          try
          {
            bool ignored;
            lock (_ignoredUdns) ignored = _ignoredUdns.Contains(announcement.UDN);
            if (!ignored)
            {
              var upnpRoot = await UpnpLocations.GetRootData(announcement, linkedToken);
              var upnp = upnpRoot.RootDevice;

              if (upnp.DeviceType == "urn:schemas-upnp-org:device:ZonePlayer:1")
              {
                var deviceBuilder = new DeviceBuilder(announcement.UDN);
                deviceBuilder.Name = !string.IsNullOrEmpty(upnp.RoomName) ? upnp.RoomName : upnp.FriendlyName;
                deviceBuilder.IsMediaPlaybackQueue = true;
                deviceBuilder.IsMediaBrowser = true;
                deviceBuilder.IsAudioTrackData = true;
                deviceBuilder.IsMediaPlaybackTime = true;
                deviceBuilder.IsAudioVolume = true;
                deviceBuilder.IsAudioMute = true;
                deviceBuilder.IsMediaControl = true;
                deviceBuilder.IsMediaPlayback = true;
                deviceBuilder.IsMediaPlaybackRepeat = true;
                deviceBuilder.IsMediaPlaybackShuffle = true;
                deviceBuilder.IsMediaGroup = true;
                deviceBuilder.TODO_LikeButton = true;

                lock (devices) devices.Add(deviceBuilder.Build());

                // CancelAfter resets the timer on each call, so each new player pushes the end of
                // the search five seconds further out.
                cts.CancelAfter(5000);
              }
              else
                lock (_ignoredUdns) _ignoredUdns.Add(announcement.UDN);
            }
          }
          catch { }
        }

        browser.DeviceAdded += handler;
        await browser.Search(linkedToken, 60);
        browser.DeviceAdded -= handler;

        lock (devices) return devices.ToArray();
      }
    }
    
    public async Task<IEnumerable<AlveMex.Data.BaseDeviceSource>> GetAvailableSources(CancellationToken cancellationToken)
    {
      // Always searches fresh, and caches the result even when it is empty.
      var devices = await GetDeviceObjectsPrivate(cancellationToken);
      _deviceCache = devices;
      _deviceCacheTimestamp = DateTime.Now;
            
      // Any found player yields a single Sonos source; finding none returns null rather than an
      // empty list.
      if (devices != null && devices.Length > 0)
      {
        var device = new AlveMex.Data.Sonos();

        return new List<AlveMex.Data.BaseDeviceSource>
        {
          device,
        };
      }
      return null;      
    }
  }
}
