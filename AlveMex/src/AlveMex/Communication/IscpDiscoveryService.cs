/*
 * Discovers ISCP receivers of one manufacturer and returns those not already configured as new
 * client sources. The browser raises DeviceFound for each announcement. The handler skips
 * receivers that match an existing source by identifier or by host:port, or that repeat an earlier
 * announcement, and collects the rest keyed by host:port. A second browse runs only if nothing at
 * all answered the first one and the caller has not cancelled.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http;
using System.Linq;
using Xamarin.Essentials;
using AlveMex.Net.Upnp;
using AlveMex.Net.Upnp.Data;

namespace AlveMex.Communication
{
    class IscpDiscoveryService : IDiscoveryService
    {
        public string Manufacturer { get; }
        public IscpDiscoveryService(string manufacturer)
        {
            Manufacturer = manufacturer;
        }
        private object _lock = new object();

        public async Task<IEnumerable<Data.BaseDeviceSource>> GetAvailableSources(CancellationToken cancellationToken)
        {
            // These LINQ queries are deferred, so each announcement is checked against the
            // configured sources as they are at that moment.
            var currentIdentifiers = Data.Devices.Current.Sources.OfType<Data.IscpClient>().Select(x => x.Identifier);
            var currentAddresses = Data.Devices.Current.Sources.OfType<Data.IscpClient>().Select(x => $"{x.HostName}:{x.Port}");
            var receiversDictionary = new Dictionary<string, IscpDeviceFoundArgs>();
            bool nothingFound = true;
            var discovery = new IscpBrowser(Manufacturer);
            discovery.DeviceFound += (a, announcement) =>
            {
                // Serializes the handler so that the flag and the dictionary are updated one
                // announcement at a time.
                lock (_lock)
                {
                    // Any announcement counts as found, even a duplicate that is skipped, and this
                    // prevents the second browse.
                    nothingFound = false;
                    var key = $"{announcement.Host}:{announcement.Port}";
                    bool identifierDuplicate = !String.IsNullOrEmpty(announcement.Identifier) && currentIdentifiers.Contains(announcement.Identifier);
                    bool addressDuplicate = currentAddresses.Contains(key);
                    if (!receiversDictionary.ContainsKey(key) && !identifierDuplicate && !addressDuplicate)
                    {
                        receiversDictionary.Add(key, announcement);
                    }
                }
            };

            await discovery.Browse(5, cancellationToken);

            if (nothingFound && !cancellationToken.IsCancellationRequested)
            {
                await discovery.Browse(5, cancellationToken);
            }

            var receivers = receiversDictionary.Values.Select(x => new Data.IscpClient()
            {
                DisplayName = x.Model,
                HostName = x.Host.ToString(),
                Port = x.Port,
                Identifier = x.Identifier,
                Manufacturer = Manufacturer,
            }).ToList();

            // The Pioneer alert also appears when every receiver found was already configured,
            // because only new receivers are counted.
            if (Manufacturer == "Pioneer" && receivers.Count() == 0)
            {
                await DeviceService.Current.DisplayAlert(null, "At this time only Pioneer AV receivers 2016 or newer are supported.", null, "OK");
            }

            return receivers;
        }
    }
}
