using System;
using System.Collections.Generic;

namespace Harmony
{
    /// <summary>
    /// What a hub sends back to the discovery listener: "key:value" pairs separated by
    /// semicolons (ip, uuid, friendlyName, remoteId ...). A value may itself hold colons, so each
    /// pair is split at its first colon only.
    /// </summary>
    class HubInfo
    {
        public IReadOnlyDictionary<string, string> Values { get; private set; }

        public string IP => Get("ip");

        public string UUID => Get("uuid");

        public string FriendlyName => Get("friendlyName");

        public string RemoteId => Get("remoteId");

        /// <summary>
        /// The UPnP device name of the hub, as its SSDP replies give it.
        /// </summary>
        public string UDN() => "uuid:" + UUID;

        string Get(string key) => Values.TryGetValue(key, out var value) ? value : null;

        public static HubInfo Parse(string data)
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var pair in data.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int colon = pair.IndexOf(':');
                if (colon > 0)
                    values[pair.Substring(0, colon).Trim()] = pair.Substring(colon + 1).Trim();
            }
            return new HubInfo { Values = values };
        }
    }
}
