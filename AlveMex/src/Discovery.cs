/*
 * Finds mDNS services on the local network by multicasting one PTR query per interface and
 * collecting responses until a timeout. ResolveAllAsync binds a UDP socket on the mDNS port, joins
 * the multicast group on each local address, and runs a background loop that keeps the latest
 * response per sender and instance name. After the wait, BuildHost turns each kept response into a
 * host with its names, instance id and services read from SRV and TXT records.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

internal static class MdnsResolver
{
    public static readonly string MulticastAddress = "224.0.0.251";
    public static readonly int MulticastPort = 5353;
    public static Task<IReadOnlyList<DiscoveryResult>> ResolveAsync(string name, TimeSpan timeout, CancellationToken token)
    {
        return ResolveAllAsync(new[] { name }, timeout, token);
    }

    /// <summary>
    /// Waits out the full timeout rather than returning at the first answer; the timeout returns
    /// whatever arrived, while cancelling token throws OperationCanceledException.
    /// </summary>
    public static async Task<IReadOnlyList<DiscoveryResult>> ResolveAllAsync(IEnumerable<string> names, TimeSpan timeout, CancellationToken token)
    {
        var client = new UdpClient();
        try
        {
            using (var mqToken = CancellationTokenSource.CreateLinkedTokenSource(token))
            {
                // The linked source ends on caller cancellation or on the timeout, and either one
                // stops the read loop, skips remaining sends and ends the wait below.
                mqToken.CancelAfter(timeout);

                // A later response with the same key replaces the earlier one.
                var replies = new Dictionary<string, Message>();

                var ips = LocalAddressProvider.GetLocalAddresses();

                var multicastDns = IPAddress.Parse(MulticastAddress);

                async Task ReadLoop()
                {
                    try
                    {
                        while (!mqToken.IsCancellationRequested)
                        {
                            var result = await client.ReceiveAsync();
                            var remoteHost = result.RemoteEndPoint.Address;
                            try
                            {
                                var message = new Message(result.Buffer);
                                var instance = message.GetPointerRecords().FirstOrDefault()?.DomainName.Split('.')[0] ?? string.Empty;
                                var messageKey = remoteHost + (string.IsNullOrEmpty(instance) ? "" : ": " + instance);
                                // Queries seen on the port are dropped, as is anything after
                                // cancellation; a malformed packet is swallowed by the inner catch
                                // so it does not end the loop.
                                if (message.Header.IsResponse() && !mqToken.IsCancellationRequested)
                                {
                                    lock (replies)
                                        replies[messageKey] = message;
                                }
                            }
                            catch (Exception)
                            { }
                        }
                    }
                    catch (Exception)
                    { }
                }

                // Disposing the client unblocks the pending ReceiveAsync, which then throws and
                // ends the read loop through its outer catch.
                mqToken.Token.Register(() =>
                {
                    try
                    {
                        client.Dispose();
                    }
                    catch
                    { }
                });

                // If the token was already cancelled, the registration above has already disposed
                // the client, so stop before binding it.
                token.ThrowIfCancellationRequested();

                // Address reuse must be set before Bind so this socket can share port 5353 with
                // other mDNS listeners on the machine.
                client.ExclusiveAddressUse = false;
                client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                client.Client.Bind(new IPEndPoint(IPAddress.Any, MulticastPort));

                // An address that fails to join the group is skipped and the others still proceed.
                foreach (var ip in ips)
                {
                    try
                    {
                        client.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(multicastDns, ip));
                    }
                    catch (Exception)
                    { }
                }

                // Started before sending so replies to the first query are not missed; it is not
                // awaited and ends when the client is disposed.
                Task.Run(ReadLoop, mqToken.Token);

                var query = GenerateQuery(names);

                foreach (var ip in ips)
                {
                    if (mqToken.IsCancellationRequested)
                        continue;
                    try
                    {
                        // Choosing the outgoing interface before each send makes the same query go
                        // out once through every local address.
                        client.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, ip.GetAddressBytes());
                        await client.SendAsync(query, query.Length, new IPEndPoint(multicastDns, MulticastPort));
                    }
                    catch (Exception)
                    { }
                }

                try
                {
                    await Task.Delay(timeout, mqToken.Token);
                }
                catch
                { }

                token.ThrowIfCancellationRequested();

                // Keeps only hosts with at least one service whose key is among the queried names.
                return replies.Select(r => BuildHost(r.Value, r.Key, names)).Where(h => h.GetServices().Any(s => names.Contains(s.Key))).ToList();
            }
        }
        finally
        {
            client?.Dispose();
        }
    }

    /// <summary>
    /// All names go into one message as PTR questions in class IN.
    /// </summary>
    private static byte[] GenerateQuery(IEnumerable<string> names)
    {
        var query = new QueryMessage();
        var type = QueryType.PTR;
        foreach (var name in names)
        {
            var question = new DnsRecord(name, type, ClassType.IN);
            query.AppendQuestions(question);
        }

        return query.GetBytes();
    }

    /// <summary>
    /// key becomes the display name when the response carries no domain name records; a null names
    /// lets any PTR set the id.
    /// </summary>
    private static DiscoveredHost BuildHost(Message message, string key, IEnumerable<string> names)
    {
        var host = new DiscoveredHost();
        host.SetNames(message.Answers.Select(a => a.Record).OfType<DomainNameRecord>().Concat(message.Additionals.Select(a => a.Record).OfType<DomainNameRecord>()).Select(r => r.Name).Distinct().ToList());
        host.SetDisplayName(host.GetNames().FirstOrDefault() ?? key);

        var instanceSet = false;
        // Only the first PTR whose owner name was queried sets the id, but every PTR with a
        // matching SRV record becomes a service.
        foreach (var pointer in message.GetPointerRecords())
        {
            if (!instanceSet)
            {
                if (names == null || names.Contains(pointer.Header.Name))
                {
                    host.SetId(pointer.DomainName.Split('.')[0]);
                    instanceSet = true;
                }
            }

            // Records describing an instance are found by matching their owner name to the PTR's
            // target name.
            var records = message.GetRecords().Where(r => r.Name == pointer.DomainName).Select(r => r.Record).ToList();
            var srv = records.OfType<SrvRecord>().FirstOrDefault();
            if (srv != null)
            {
                var service = new DiscoveredService();
                service.SetName(pointer.Header.Name);
                service.SetPort(srv.Port);
                service.SetTtl((int)srv.Header.GetTtl());
                foreach (var txt in records.OfType<QuotedStringList>())
                {
                    var properties = new Dictionary<string, string>();
                    foreach (var value in txt.values)
                    {
                        // Splitting at the first '=' keeps later ones in the value, so "path=/a=b"
                        // gives key "path" and value "/a=b"; a bare "flag" maps to null, blank
                        // entries are skipped, and a repeated key keeps its last value.
                        var parts = value.Split(new[] { '=' }, 2);
                        if (parts.Length == 1)
                        {
                            if (!string.IsNullOrWhiteSpace(parts[0]))
                                properties[parts[0]] = null;
                        }
                        else
                        {
                            properties[parts[0]] = parts[1];
                        }
                    }
                    service.AddProperties(properties);
                }
                host.AddService(service);
            }
        }

        return host;
    }
}
/// <summary>
/// Reads SRV record data in wire order, three 16-bit values then the target name, so the reader
/// must start at the record data.
/// </summary>
internal sealed class SrvRecord : PacketBase
{
    public ushort Priority;
    public ushort Weight;
    public ushort Port;
    public string Target;
    public SrvRecord(PacketReader rr)
    {
        Priority = rr.ReadUInt16();
        Weight = rr.ReadUInt16();
        Port = rr.ReadUInt16();
        Target = rr.ReadDomainName();
    }

    public override string ToString()
    {
        return $"{Priority} {Weight} {Port} {Target}";
    }
}
