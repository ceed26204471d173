// Stand-in for Zeroconf's ZeroconfResolver: browses one mDNS service type with Makaretu.Dns.Multicast.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Makaretu.Dns;

namespace Zeroconf
{
    /// <summary>
    /// A host that answered for the service type: its address and the services it announced.
    /// </summary>
    public interface IZeroconfHost
    {
        string DisplayName { get; }
        string IPAddress { get; }
        IReadOnlyDictionary<string, IService> Services { get; }
    }

    /// <summary>
    /// One announced service instance: its port and TXT record sets (key=value pairs).
    /// </summary>
    public interface IService
    {
        string Name { get; }
        int Port { get; }
        IReadOnlyList<IReadOnlyDictionary<string, string>> Properties { get; }
    }

    public static class ZeroconfResolver
    {
        /// <summary>
        /// Sends a PTR query for the service type (e.g. "_lutron._tcp.local.") and collects the
        /// answers received during scanTime. Hosts are keyed by their IPv4 address.
        /// </summary>
        public static async Task<IReadOnlyList<IZeroconfHost>> Resolve(string protocol, TimeSpan scanTime, CancellationToken cancellationToken = default(CancellationToken))
        {
            var records = new List<ResourceRecord>();
            using (var mdns = new MulticastService())
            {
                mdns.AnswerReceived += (sender, e) =>
                {
                    lock (records)
                    {
                        records.AddRange(e.Message.Answers);
                        records.AddRange(e.Message.AdditionalRecords);
                    }
                };
                mdns.Start();
                try
                {
                    mdns.SendQuery(protocol.TrimEnd('.'), type: DnsType.PTR);
                    await Task.Delay(scanTime, cancellationToken);
                }
                finally
                {
                    mdns.Stop();
                }
            }
            return Collect(protocol, records);
        }

        public static Task<IReadOnlyList<IZeroconfHost>> ResolveAsync(string protocol, TimeSpan scanTime, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Resolve(protocol, scanTime, cancellationToken);
        }

        static IReadOnlyList<IZeroconfHost> Collect(string protocol, List<ResourceRecord> records)
        {
            string type = protocol.TrimEnd('.');
            var hosts = new Dictionary<string, ZeroconfHost>();
            foreach (var ptr in records.OfType<PTRRecord>().Where(r => Same(r.Name.ToString(), type)))
            {
                string instance = ptr.DomainName.ToString();
                var srv = records.OfType<SRVRecord>().FirstOrDefault(r => Same(r.Name.ToString(), instance));
                if (srv == null)
                    continue;
                var address = records.OfType<ARecord>().FirstOrDefault(r => Same(r.Name.ToString(), srv.Target.ToString()));
                if (address == null)
                    continue;
                var properties = records.OfType<TXTRecord>()
                    .Where(r => Same(r.Name.ToString(), instance))
                    .Select(r => (IReadOnlyDictionary<string, string>)r.Strings
                        .Select(s => s.Split(new[] { '=' }, 2))
                        .GroupBy(p => p[0])
                        .ToDictionary(g => g.Key, g => g.Last().Length > 1 ? g.Last()[1] : string.Empty))
                    .ToList();
                string ip = address.Address.ToString();
                if (!hosts.TryGetValue(ip, out var host))
                {
                    host = new ZeroconfHost { IPAddress = ip, DisplayName = instance.Split('.')[0] };
                    hosts[ip] = host;
                }
                host.ServiceList[protocol] = new ZeroconfService { Name = instance, Port = srv.Port, Properties = properties };
            }
            return hosts.Values.ToList();
        }

        static bool Same(string a, string b) => string.Equals(a.TrimEnd('.'), b.TrimEnd('.'), StringComparison.OrdinalIgnoreCase);

        class ZeroconfHost : IZeroconfHost
        {
            public string DisplayName { get; set; }
            public string IPAddress { get; set; }
            public Dictionary<string, IService> ServiceList { get; } = new Dictionary<string, IService>();
            public IReadOnlyDictionary<string, IService> Services => ServiceList;
        }

        class ZeroconfService : IService
        {
            public string Name { get; set; }
            public int Port { get; set; }
            public IReadOnlyList<IReadOnlyDictionary<string, string>> Properties { get; set; }
        }
    }
}
