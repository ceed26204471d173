/*
 * Turns Caseta device data into controllable variables and finds and pairs Lutron bridges on the
 * local network. CasetaVariableGenerator builds a CasetaVariable record for each device kind,
 * giving it a category, identifier, command and parameter, and wraps switch, fan and shade records
 * in remapped variables. CasetaSourceDiscoveryService resolves bridges over mDNS into a map from
 * IP address to MAC. ResolveAndUpdate uses that map to refresh one stored client.
 * GetAvailableSources matches found bridges against stored sources, offers manual IP entry when
 * none turn up, and pairs every bridge lacking a certificate. Pairing runs in order: BeginPairing,
 * a prompt to press the bridge button, then EndPairing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Zeroconf;

namespace AlveMex.Communication
{
    class CasetaVariable : BaseDeviceVariable
    {
        public string Category => Data.Category;
        public int Identifier => Data.Identifier;

        public string Command => Data.Command;

        public string Parameter => Data.Parameter;

        /// <summary>
        /// Hides the base Data with a typed view; the as-cast yields null for any other record
        /// type, and every property above would then throw.
        /// </summary>
        public AlveMex.Data.CasetaVariable Data => base.Data as AlveMex.Data.CasetaVariable;

        public CasetaVariable(AlveMex.Data.CasetaVariable data)
            :base(data)
        {
        }

        /// <summary>
        /// Only level-based variables report status, so fan-speed variables and scene variables
        /// (whose Parameter is null) return false.
        /// </summary>
        public override bool providesStatus()
        {
            return Parameter == "Level";
        }
    }

    class CasetaVariableGenerator : BaseVariableGenerator
    {
        /// <summary>
        /// Dimmer level: a zone GoToLevel command whose value is carried in the Level parameter.
        /// </summary>
        protected override Data.BaseDeviceVariable CreateLevelVariable(Data.Device device)
        {
            return new Data.CasetaVariable()
            {
                Identifier = ConvertToInt(device.Id),
                Category = "zone",
                Command = "GoToLevel",
                Parameter = "Level",
            };
        }

        /// <summary>
        /// Scenes press and release a virtual button; no parameter is set, so providesStatus is
        /// false for them.
        /// </summary>
        protected override Data.BaseDeviceVariable CreateSceneVariable(Data.Device device)
        {
            return new Data.CasetaVariable()
            {
                Identifier = ConvertToInt(device.Id),
                Category = "virtualbutton",
                Command = "PressAndRelease"
            };
        }

        protected override Data.RemappedVariable CreateSwitchVariable(Data.Device device)
        {
            // A fan driven as a plain switch collapses every nonzero speed to On, while Off stays
            // Off.
            if (device.Capabilities.Contains("FanSpeed"))
            {
                Data.RemappedVariable casetaVariable = new Data.RemappedVariable(new Data.CasetaVariable()
                {
                    Identifier = ConvertToInt(device.Id),
                    Category = "zone",
                    Command = "GoToFanSpeed",
                    Parameter = "FanSpeed"
                });

                casetaVariable.AddMapping("Off", "Off");
                casetaVariable.AddMapping("Low", "On", true);
                casetaVariable.AddMapping("Medium", "On");
                casetaVariable.AddMapping("MediumHigh", "On", true);
                casetaVariable.AddMapping("High", "On", true);

                return casetaVariable;
            }

            // Lights used as switches map only the end levels 0 and 100 explicitly; DefaultValue
            // is On.
            Data.RemappedVariable casetaLightVariable = new Data.RemappedVariable(new Data.CasetaVariable()
            {
                Identifier = ConvertToInt(device.Id),
                Category = "zone",
                Command = "GoToLevel",
                Parameter = "Level",
            });

            casetaLightVariable.DefaultValue = "On";
            casetaLightVariable.AddMapping("0", "Off");
            casetaLightVariable.AddMapping("100", "On");

            return casetaLightVariable;
        }

        /// <summary>
        /// Five Caseta speeds map onto four states; MediumHigh shares the Medium state.
        /// </summary>
        protected override Data.RemappedVariable CreateFanSpeedVariable(Data.Device device)
        {
            Data.RemappedVariable casetaVariable = new Data.RemappedVariable(new Data.CasetaVariable()
            {
                Identifier = ConvertToInt(device.Id),
                Category = "zone",
                Command = "GoToFanSpeed",
                Parameter = "FanSpeed"
            });

            casetaVariable.AddMapping("Off", "Off");
            casetaVariable.AddMapping("Low", "Low");
            casetaVariable.AddMapping("Medium", "Medium");
            casetaVariable.AddMapping("MediumHigh", "Medium", true);
            casetaVariable.AddMapping("High", "High");

            return casetaVariable;
        }

        /// <summary>
        /// Shades use the Level parameter with raise, lower and stop values, plus levels 0 and 100
        /// mapped to Closed and Open, and a default state of PartiallyOpen.
        /// </summary>
        protected override Data.RemappedVariable CreateWindowShadeVariable(Data.Device device)
        {
            var casetaVariable = new Data.RemappedVariable(new Data.CasetaVariable()
            {
                Identifier = ConvertToInt(device.Id),
                Category = "zone",
                Command = "",
                Parameter = "Level"
            });

            casetaVariable.DefaultValue = "PartiallyOpen";
            casetaVariable.AddMapping("Lower", "Closed");
            casetaVariable.AddMapping("Raise", "Open");
            casetaVariable.AddMapping("Stop", "Stop");
            casetaVariable.AddMapping("Stop", "Pause");

            casetaVariable.AddMapping("0", "Closed", true);
            casetaVariable.AddMapping("100", "Open", true);

            return casetaVariable;
        }
    }

    class CasetaSourceDiscoveryService : IDiscoveryService
    {
        const string LutronMdnsHostName = "_lutron._tcp.local.";

        /// <summary>
        /// Returns IP address to MAC; the MAC stays null when the host's Lutron service carries no
        /// MACADDR property.
        /// </summary>
        public static async Task<Dictionary<string, string>> Resolve(CancellationToken cancellationToken)
        {
            var hosts = await ZeroconfResolver.Resolve(LutronMdnsHostName, TimeSpan.FromSeconds(2), cancellationToken: cancellationToken);
            // A short 2-second scan is tried first; only an empty result triggers a longer
            // 4-second scan.
            if (!hosts.Any())
            {
                hosts = await ZeroconfResolver.Resolve(LutronMdnsHostName, TimeSpan.FromSeconds(4), cancellationToken: cancellationToken);
            }
            Dictionary<string, string> results = new Dictionary<string, string>();
            foreach (IZeroconfHost item in hosts)
            {
                string macAddress = null;
                IService casetaService;
                if (item.Services.TryGetValue(LutronMdnsHostName, out casetaService))
                {
                    foreach (var properties in casetaService.Properties)
                    {
                        string mac;
                        if (properties.TryGetValue("MACADDR", out mac))
                        {
                            // Upper-casing keeps MAC comparisons consistent, since stored client
                            // MACs are taken from these values; when several property sets carry
                            // MACADDR, the last one wins.
                            macAddress = mac.ToUpper();
                        }
                    }
                }
                // Keyed by IP, so a later host reporting the same address overwrites the earlier
                // one.
                results[item.IPAddress] = macAddress;
            }
            return results;
        }

        /// <summary>
        /// Returns true only when the client's Host changed; a MAC update alone returns false.
        /// </summary>
        public static async Task<bool> ResolveAndUpdate(Data.CasetaClient _client, CancellationToken cancellationToken)
        {
            var resolvedData = await CasetaSourceDiscoveryService.Resolve(cancellationToken);
            // MAC is the preferred match because the bridge's IP can change between scans; the
            // stored Host is used only when no MAC matches.
            var results = from x in resolvedData
                          where !String.IsNullOrEmpty(_client.Mac) && _client.Mac == x.Value
                          select x;
            if (!results.Any())
            {
                results = from x in resolvedData
                          where !String.IsNullOrEmpty(_client.Host) && _client.Host == x.Key
                          select x;
            }
            if (results.Any())
            {
                var first = results.First();
                if (!String.IsNullOrEmpty(first.Value))
                {
                    _client.Mac = first.Value;
                }

                IPAddress _;
                // A Host holding a hostname rather than an IP literal is left alone; only empty or
                // numeric hosts get the address found by discovery.
                if (String.IsNullOrEmpty(_client.Host) || IPAddress.TryParse(_client.Host, out _))
                {
                    if (_client.Host != first.Key)
                    {
                        _client.Host = first.Key;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the list of bridges to offer, reusing stored clients when possible so their host,
        /// MAC and certificate carry over.
        /// </summary>
        public async Task<IEnumerable<Data.BaseDeviceSource>> GetAvailableSources(CancellationToken cancellationToken)
        {
            var results = new List<Data.CasetaClient>();
            var clients = Data.Devices.Current.Sources.OfType<Data.CasetaClient>();

            var casetaResult = await CasetaSourceDiscoveryService.Resolve(cancellationToken);
            
            foreach (var item in casetaResult)
            {
                Data.CasetaClient existing = null;
                string ip = item.Key;
                string mac = item.Value;
                // A null MAC skips the MAC lookup and falls through to matching by IP.
                if (mac != null)
                {
                    existing = clients.Where(x => x.Mac == mac).FirstOrDefault();
                }
                if(existing == null)
                {
                    existing = clients.Where(x => x.Host == ip).FirstOrDefault();
                }

                if (existing != null)
                {
                    IPAddress _;
                    // Updates the stored client in place, with the same hostname rule as
                    // ResolveAndUpdate.
                    if (String.IsNullOrEmpty(existing.Host) || IPAddress.TryParse(existing.Host, out _))
                    {
                        existing.Host = ip;                        
                    }
                    if (!String.IsNullOrEmpty(mac))
                    {
                        existing.Mac = mac;
                    }
                    results.Add(existing);
                }
                else
                {
                    results.Add(new Data.CasetaClient() { DisplayName = "Lutron Caseta", Host = ip, Mac = mac });
                }
            }
            // With no bridges discovered, the user may type an IP; a client entered that way has
            // no MAC.
            if (results.Count == 0)
            {
                bool? retry = await DeviceService.Current.DisplayAlert(null, "We couldn't find any new devices on your network. If you know its IP Address we can attempt to connect directly. Would you like to try?", "Yes", "No");
                if (retry == true)
                {
                    var newData = new Data.IPObject();
                    var editor = new Data.IPObjectEditor(newData, false);
                    var result = await DeviceService.Current.AppManager.ShowEditorOnMain(editor, new Data.EditorOptions() { IsNameEntryVisible = false });
                    if (result == Data.EditorResult.Save)
                    {
                        results.Add(new Data.CasetaClient() { DisplayName = "Lutron Caseta", Host = newData.IPAddress });
                    }
                }

            }

            var clientsToPair = new List<CasetaClient>();
            // Iterates a snapshot because failures below remove entries from results, and changing
            // a List during its own foreach would throw.
            var array = results.ToArray();
            foreach (var item in array)
            {
                // Clients that already hold a certificate pass straight through without pairing.
                if (String.IsNullOrEmpty(item.Certificate))
                {
                    var client = new CasetaClient(item);
                    try
                    {
                        await client.BeginPairing(cancellationToken);
                        clientsToPair.Add(client);

                    }
                    catch (Exception)
                    {
                        results.Remove(item);
                        await client.TryDisconnect();
                        // The error is rethrown only when this failure leaves no bridges at all;
                        // otherwise the remaining ones are still offered.
                        if (results.Count == 0)
                        {
                            throw;
                        }
                    }
                }
            }
            if (clientsToPair.Count > 0)
            {
                Exception ex = null;
                // A single prompt covers every bridge waiting to pair; all of them are then
                // finished in turn after OK.
                string message = "Press & release the small black button on the back of the bridge. Then click OK.";
                bool success = false;
                bool? retry = await DeviceService.Current.DisplayAlert(null, message, "OK", "Cancel");
                if (retry == true)
                {
                    foreach (var item in clientsToPair)
                    {
                        try
                        {
                            // Each bridge is finished independently; one failure removes only that
                            // bridge, and the connection is closed in every case.
                            await item.EndPairing(10000, cancellationToken);
                            success = true;
                        }
                        catch (Exception iex)
                        {
                            ex = iex;
                            results.Remove(item.Data);
                        }
                        finally
                        {
                            await item.TryDisconnect();
                        }
                    }
                    // Pairing fails as a whole only if no bridge succeeded; the last exception
                    // seen is the one raised.
                    if (!success && ex != null)
                    {
                        throw(ex);
                    }
                }
                else
                {
                    // Cancelling drops every bridge that was awaiting the button press, leaving
                    // only those that already had certificates.
                    foreach (var item in clientsToPair)
                    {
                        results.Remove(item.Data);
                    }
                }
            }
            return results;
        }
    }
}
