/*
 * Browses radio content by fetching container metadata through the base class and, for the root
 * container, putting fixed entries for saved stations and shows, plus an optional local-radio
 * entry, ahead of the fetched items. The local entry comes from the radio location string given at
 * construction. It reports that the Sonos queue is not supported. A private helper picks a
 * TuneInRadio source from the device service, creating, authorizing and registering one when none
 * exists, and throws HiddenException when authorization fails.
 */
using AlveMex.AutoGen;
using AlveMex.Data;
using AlveMex.Exceptions;
using AlveMex.Upnp;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
namespace AlveMex.Communication
{
    class TuneInMusicService : SonosMusicService
    {
        public string RadioLocation { get; set; }
        public override bool SupportsSonosQueue()
        {
            return false;
        }
        public TuneInMusicService(SonosDevice device, int id, string name, int type, string uri, string manifestUri, string radioLocation) : base(device, id, name, type, uri, manifestUri, null)
        {
            RadioLocation = radioLocation;
        }
        public async override Task<MediaBrowserItemCollection> CreateMediaItems(string containerId, CancellationToken cancellationToken)
        {
            var result = await GetMetadata(containerId, cancellationToken);
            // Inserting at indices 0, 1 and 2 keeps these entries ahead of every fetched root
            // item.
            if (containerId == "root")
            {
                result.Items.Insert(0, new MediaObject() { IconUri = "http://tunein.ws.sonos.com/MyStations_legacy.png", MediaType = MediaType.Container, FontIcon = FontSymbol.RadioReceiver, Id = "R:0/0", Server = Device.Name, ParentId = "root", Title = "My Radio Stations" });
                result.Items.Insert(1, new MediaObject() { IconUri = "http://tunein.ws.sonos.com/MyShows_legacy.png", MediaType = MediaType.Container, FontIcon = FontSymbol.RadioReceiver, Id = "R:0/1", Server = Device.Name, Title = "My Radio Shows" });
                if (RadioLocation != null)
                {
                    // Only a location with exactly two comma-separated parts yields a local entry:
                    // "abz12,Town" gives Id "z12" (from the first 'z' on, inclusive) and title
                    // "Local Radio (Town)".
                    var parts = RadioLocation.Split(',');
                    if (parts.Length == 2)
                    {
                        var ind = parts[0].IndexOf('z');
                        if (ind >= 0)
                        { 
                            var localFav = parts[0].Substring(ind);
                            result.Items.Insert(2, new MediaObject() { IconUri = "http://tunein.ws.sonos.com/Local_legacy.png", MediaType = MediaType.Container, FontIcon = FontSymbol.RadioReceiver, Id = localFav, ParentId = "root", Title = string.Format("Local Radio ({0})", parts[1]) });
                        }
                    }
                }
            }
            return result;
        }

        private async Task<TuneInRadio> GetTuneInDevice1()
        {
            var devices2 = DeviceService.Current.GetSources<TuneInRadio>();
            // A source with a zip code is preferred, then one without, and a new one is created
            // only when neither exists.
            var device = devices2.Where(x => !string.IsNullOrEmpty(x.ZipCode)).FirstOrDefault();
            if (device == null)
            {
                device = devices2.Where(x => string.IsNullOrEmpty(x.ZipCode)).FirstOrDefault();
                if (device == null)
                {
                    var data = new AlveMex.Data.TuneInRadio();
                    data.Name = NameGenerator.GenerateDeviceSourceName(data.DisplayName, null);
                    device = new TuneInRadio(data);
                    // The new source is registered only after it authorizes, and it is disposed
                    // otherwise.
                    if (await device.Authorize())
                    {
                        DeviceService.Current.AddNewDevice(device);
                        DeviceService.Current.OnDeviceSettingsChanged(EventArgs.Empty);
                    }
                    else
                    {
                        device.Dispose();
                        throw new HiddenException();
                    }
                }
            }
            // Any chosen source still lacking a zip code is authorized before being returned.
            if (string.IsNullOrEmpty(device.ZipCode))
            {
                if (!await device.Authorize())
                {
                    throw new HiddenException();
                }
            }
            return device;
        }
    }
}
