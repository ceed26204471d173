// Stand-in for an RTSP camera on 127.0.0.1: one H.264 video track, its RTP packets interleaved on the RTSP connection, NAL units made from the frame count it keeps.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Devices
{
    /// <summary>
    /// `rtsp &lt;port&gt;`: any path answers OPTIONS, DESCRIBE (SDP with H.264 on payload type 96,
    /// control "track1"), SETUP (RTP/AVP/TCP interleaved only), PLAY, GET_PARAMETER and TEARDOWN.
    /// After PLAY it sends 10 frames a second: every tenth an SPS, a PPS and an IDR slice
    /// (larger than a packet, so in FU-A fragments), the others a P slice in one packet; the
    /// marker bit ends each frame.
    /// </summary>
    public static class RtspCamera
    {
        const int PacketSize = 1400;
        static readonly byte[] Sps = { 0x67, 0x42, 0xC0, 0x1E, 0xD9, 0x00, 0xA0, 0x3D, 0xA1, 0x00, 0x00, 0x03, 0x00, 0x01, 0x00, 0x00, 0x03, 0x00, 0x32, 0x8F, 0x16, 0x2E, 0x48 };
        static readonly byte[] Pps = { 0x68, 0xCB, 0x83, 0xCB, 0x20 };

        public static async Task RunAsync(int port, CancellationToken cancellationToken)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine($"rtsp camera on rtsp://127.0.0.1:{port}/");
            using (cancellationToken.Register(listener.Stop))
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    TcpClient client;
                    try { client = await listener.AcceptTcpClientAsync(cancellationToken); }
                    catch (Exception) when (cancellationToken.IsCancellationRequested) { break; }
                    _ = Serve(client, port, cancellationToken);
                }
            }
        }

        static async Task Serve(TcpClient client, int port, CancellationToken cancellationToken)
        {
            using var stop = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            var stream = client.GetStream();
            var writing = new SemaphoreSlim(1, 1);
            var reader = new StreamReader(stream, Encoding.ASCII);
            string session = null;
            int channel = 0;
            try
            {
                while (true)
                {
                    string requestLine = await reader.ReadLineAsync(stop.Token);
                    if (requestLine == null)
                        break;
                    if (requestLine.Length == 0)
                        continue;
                    var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    for (string line; !string.IsNullOrEmpty(line = await reader.ReadLineAsync(stop.Token));)
                    {
                        int colon = line.IndexOf(':');
                        if (colon > 0)
                            headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                    }
                    string[] request = requestLine.Split(' ');
                    string method = request[0], url = request.Length > 1 ? request[1] : "";
                    Console.WriteLine($"{method} {url}");
                    string status = "200 OK", body = null;
                    var answer = new List<string>();
                    switch (method)
                    {
                        case "OPTIONS":
                            answer.Add("Public: OPTIONS, DESCRIBE, SETUP, PLAY, GET_PARAMETER, TEARDOWN");
                            break;
                        case "DESCRIBE":
                            answer.Add("Content-Type: application/sdp");
                            answer.Add("Content-Base: " + url.TrimEnd('/') + "/");
                            body = "v=0\r\no=- 1 1 IN IP4 127.0.0.1\r\ns=AlveMex camera\r\nc=IN IP4 127.0.0.1\r\nt=0 0\r\n" +
                                "m=video 0 RTP/AVP 96\r\na=rtpmap:96 H264/90000\r\na=fmtp:96 packetization-mode=1;profile-level-id=42C01E\r\na=control:track1\r\n";
                            break;
                        case "SETUP":
                            string transport = headers.GetValueOrDefault("Transport", "");
                            var interleaved = transport.Split(';').FirstOrDefault(p => p.StartsWith("interleaved="));
                            if (!transport.StartsWith("RTP/AVP/TCP") || interleaved == null)
                            {
                                status = "461 Unsupported Transport";
                                break;
                            }
                            channel = int.Parse(interleaved.Substring(12).Split('-')[0]);
                            session = Random.Shared.Next(100000, 999999).ToString();
                            answer.Add($"Transport: RTP/AVP/TCP;unicast;interleaved={channel}-{channel + 1}");
                            answer.Add($"Session: {session};timeout=60");
                            break;
                        case "PLAY":
                        case "GET_PARAMETER":
                        case "TEARDOWN":
                            if (session == null || headers.GetValueOrDefault("Session") != session)
                            {
                                status = "454 Session Not Found";
                                break;
                            }
                            answer.Add("Session: " + session);
                            break;
                        default:
                            status = "501 Not Implemented";
                            break;
                    }
                    var text = new StringBuilder($"RTSP/1.0 {status}\r\nCSeq: {headers.GetValueOrDefault("CSeq", "0")}\r\n");
                    foreach (string header in answer)
                        text.Append(header).Append("\r\n");
                    byte[] content = Encoding.UTF8.GetBytes(body ?? "");
                    text.Append($"Content-Length: {content.Length}\r\n\r\n");
                    await Write(stream, writing, Encoding.ASCII.GetBytes(text.ToString()).Concat(content).ToArray(), stop.Token);
                    if (status.StartsWith("200") && method == "PLAY")
                        _ = Stream(stream, writing, channel, stop.Token);
                    else if (status.StartsWith("200") && method == "TEARDOWN")
                        break;
                }
            }
            catch (Exception ex) when (ex is IOException || ex is OperationCanceledException)
            {
            }
            finally
            {
                stop.Cancel();
                client.Dispose();
            }
        }

        /// <summary>
        /// Sends frames until the connection ends; the slices carry the frame number.
        /// </summary>
        static async Task Stream(NetworkStream stream, SemaphoreSlim writing, int channel, CancellationToken cancellationToken)
        {
            ushort sequence = (ushort)Random.Shared.Next();
            uint ssrc = (uint)Random.Shared.Next(), timestamp = (uint)Random.Shared.Next();
            int frames = 0;
            try
            {
                for (; !cancellationToken.IsCancellationRequested; frames++, timestamp += 9000)
                {
                    var units = new List<byte[]>();
                    if (frames % 10 == 0)
                    {
                        units.Add(Sps);
                        units.Add(Pps);
                        units.Add(Slice(0x65, 4000, frames));
                    }
                    else
                    {
                        units.Add(Slice(0x41, 600, frames));
                    }
                    for (int u = 0; u < units.Count; u++)
                    {
                        bool last = u == units.Count - 1;
                        var payloads = Payloads(units[u]).ToList();
                        foreach (byte[] payload in payloads)
                        {
                            bool marker = last && payload == payloads[payloads.Count - 1];
                            var packet = new List<byte> { (byte)'$', (byte)channel, 0, 0, 0x80, (byte)(96 | (marker ? 0x80 : 0)), (byte)(sequence >> 8), (byte)sequence,
                                (byte)(timestamp >> 24), (byte)(timestamp >> 16), (byte)(timestamp >> 8), (byte)timestamp, (byte)(ssrc >> 24), (byte)(ssrc >> 16), (byte)(ssrc >> 8), (byte)ssrc };
                            packet.AddRange(payload);
                            packet[2] = (byte)((packet.Count - 4) >> 8);
                            packet[3] = (byte)(packet.Count - 4);
                            sequence++;
                            await Write(stream, writing, packet.ToArray(), cancellationToken);
                        }
                    }
                    await Task.Delay(100, cancellationToken);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is OperationCanceledException || ex is ObjectDisposedException)
            {
            }
            Console.WriteLine($"sent {frames} frames");
        }

        static byte[] Slice(byte header, int length, int frame)
        {
            var slice = new byte[length];
            slice[0] = header;
            for (int i = 1; i < length; i++)
                slice[i] = (byte)(frame + i);
            return slice;
        }

        /// <summary>
        /// A unit that fits is one packet; a larger one is cut into FU-A fragments.
        /// </summary>
        static IEnumerable<byte[]> Payloads(byte[] unit)
        {
            if (unit.Length <= PacketSize)
            {
                yield return unit;
                yield break;
            }
            for (int offset = 1; offset < unit.Length; offset += PacketSize)
            {
                int size = Math.Min(PacketSize, unit.Length - offset);
                byte fu = (byte)((offset == 1 ? 0x80 : 0) | (offset + size == unit.Length ? 0x40 : 0) | unit[0] & 0x1F);
                yield return new[] { (byte)(unit[0] & 0xE0 | 28), fu }.Concat(unit.Skip(offset).Take(size)).ToArray();
            }
        }

        static async Task Write(NetworkStream stream, SemaphoreSlim writing, byte[] bytes, CancellationToken cancellationToken)
        {
            await writing.WaitAsync(cancellationToken);
            try
            {
                await stream.WriteAsync(bytes, cancellationToken);
            }
            finally
            {
                writing.Release();
            }
        }
    }
}
