// Stand-in for Zeroconf's ZeroconfResolver: browses one mDNS service type with a query to the address and port the preferences name (Makaretu.Dns messages).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Makaretu.Dns;
using Xamarin.Essentials;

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
        /// Where queries go: the preferences MdnsAddress and MdnsPort, by default the mDNS group
        /// 224.0.0.251:5353.
        /// </summary>
        public const string AddressKey = "MdnsAddress", PortKey = "MdnsPort";

        /// <summary>
        /// Sends a PTR query for the service type (e.g. "_lutron._tcp.local.") from a port of its
        /// own, so responders answer it there (a legacy unicast query), and collects the answers
        /// received during scanTime. Hosts are keyed by their IPv4 address.
        /// </summary>
        public static async Task<IReadOnlyList<IZeroconfHost>> Resolve(string protocol, TimeSpan scanTime, CancellationToken cancellationToken = default(CancellationToken))
        {
            var target = new IPEndPoint(IPAddress.Parse(Preferences.Get(AddressKey, "224.0.0.251")), Preferences.Get(PortKey, 5353));
            var records = new List<ResourceRecord>();
            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Any, 0)))
            using (var scan = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                var query = new Message { Id = (ushort)Random.Shared.Next(1, ushort.MaxValue) };
                query.Questions.Add(new Question { Name = protocol.TrimEnd('.'), Type = DnsType.PTR, Class = DnsClass.IN });
                byte[] bytes = query.ToByteArray();
                await udp.SendAsync(bytes, bytes.Length, target);
                scan.CancelAfter(scanTime);
                while (!scan.IsCancellationRequested)
                {
                    try
                    {
                        var received = await udp.ReceiveAsync(scan.Token);
                        var answer = new Message();
                        answer.Read(received.Buffer, 0, received.Buffer.Length);
                        if (answer.IsResponse)
                        {
                            records.AddRange(answer.Answers);
                            records.AddRange(answer.AdditionalRecords);
                        }
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (Exception ex) when (ex is SocketException || ex is System.IO.InvalidDataException || ex is System.IO.EndOfStreamException)
                    {
                        // An ICMP error or a message that is not DNS.
                    }
                }
            }
            cancellationToken.ThrowIfCancellationRequested();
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
