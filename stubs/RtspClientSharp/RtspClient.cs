// Stand-in for RtspClientSharp: an RTSP client (DESCRIBE, SETUP and PLAY with RTP interleaved over TCP) that hands on H.264 frames from the RTP packets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using RtspClientSharp.Codecs;
using RtspClientSharp.Codecs.Video;
using RtspClientSharp.RawFrames;
using RtspClientSharp.RawFrames.Video;

namespace RtspClientSharp
{
    public enum RequiredTracks
    {
        Video = 1,
        Audio = 2,
        All = Video | Audio
    }

    public class ConnectionParameters
    {
        public Uri ConnectionUri { get; }
        public NetworkCredential Credentials { get; }
        public RequiredTracks RequiredTracks { get; set; } = RequiredTracks.All;
        public TimeSpan ReceiveTimeout { get; set; } = TimeSpan.FromSeconds(10);

        public ConnectionParameters(Uri connectionUri)
        {
            ConnectionUri = connectionUri;
        }

        public ConnectionParameters(Uri connectionUri, NetworkCredential credentials)
        {
            ConnectionUri = connectionUri;
            Credentials = credentials;
        }
    }

    public class RtspMediaTrackInfo
    {
        public CodecInfo Codec { get; }

        public RtspMediaTrackInfo(CodecInfo codec)
        {
            Codec = codec;
        }
    }

    /// <summary>
    /// An RTSP client over one TCP connection: ConnectAsync sends DESCRIBE (with Basic
    /// credentials when given), reads the tracks of the SDP, then SETUP of the first video track
    /// with RTP interleaved on the connection and PLAY. ReceiveAsync reads the interleaved RTP
    /// packets, joins H.264 NAL units (single, STAP-A and FU-A) into access units at the marker
    /// bit and raises FrameReceived with each: an I-frame (SPS, PPS and the IDR slice, each after
    /// a 00 00 00 01 start code) or a P-frame. Status codes other than 200 throw.
    /// </summary>
    public class RtspClient : IDisposable
    {
        private static readonly byte[] StartCode = { 0, 0, 0, 1 };
        private readonly ConnectionParameters _parameters;
        private TcpClient _tcpClient;
        private Stream _stream;
        private int _sequence;
        private string _session;
        private string _control;
        private byte[] _sps, _pps;
        private readonly List<byte[]> _units = new List<byte[]>();
        private MemoryStream _fragment;
        private int _expectedRtpSequence = -1;
        private uint? _firstTimestamp;
        private bool _iFrameSent;

        public IReadOnlyList<RtspMediaTrackInfo> Tracks { get; private set; } = new RtspMediaTrackInfo[0];

        public event EventHandler<RawFrame> FrameReceived;

        public RtspClient(ConnectionParameters connectionParameters)
        {
            _parameters = connectionParameters;
        }

        public async Task ConnectAsync(CancellationToken token)
        {
            Uri uri = _parameters.ConnectionUri;
            // The camera must answer within the receive timeout.
            using var timeout = CancellationTokenSource.CreateLinkedTokenSource(token);
            timeout.CancelAfter(_parameters.ReceiveTimeout);
            token = timeout.Token;
            _tcpClient = new TcpClient();
            await _tcpClient.ConnectAsync(uri.Host, uri.IsDefaultPort || uri.Port < 0 ? 554 : uri.Port, token);
            _stream = new BufferedStream(_tcpClient.GetStream());
            string url = uri.GetLeftPart(UriPartial.Query);
            var (headers, sdp) = await RequestAsync("DESCRIBE", url, token, "Accept: application/sdp");
            Tracks = ParseTracks(sdp);
            if (_control == null)
                return;
            // A relative track control is taken from the content base (or the URL).
            string contentBase = headers.TryGetValue("Content-Base", out var value) ? value : url;
            string track = _control.Contains("://") ? _control : contentBase.TrimEnd('/') + "/" + _control;
            (headers, _) = await RequestAsync("SETUP", track, token, "Transport: RTP/AVP/TCP;unicast;interleaved=0-1");
            _session = headers.TryGetValue("Session", out value) ? value.Split(';')[0].Trim() : null;
            await RequestAsync("PLAY", url, token, "Range: npt=0.000-");
        }

        async Task<(Dictionary<string, string> Headers, string Body)> RequestAsync(string method, string url, CancellationToken token, params string[] headers)
        {
            await SendAsync(method, url, token, headers);
            while (true)
            {
                var (status, answer, body) = await ReadMessageAsync(token);
                if (answer.TryGetValue("CSeq", out var sequence) && sequence != _sequence.ToString())
                    continue;
                string[] statusParts = status.Split(' ');
                if (statusParts.Length < 2 || statusParts[1] != "200")
                    throw new IOException("RTSP " + method + " failed: " + status);
                return (answer, body);
            }
        }

        async Task SendAsync(string method, string url, CancellationToken token, params string[] headers)
        {
            var request = new StringBuilder();
            request.Append(method).Append(' ').Append(url).Append(" RTSP/1.0\r\n");
            request.Append("CSeq: ").Append(++_sequence).Append("\r\n");
            foreach (string header in headers)
                request.Append(header).Append("\r\n");
            if (_session != null)
                request.Append("Session: ").Append(_session).Append("\r\n");
            if (_parameters.Credentials != null)
            {
                string auth = Convert.ToBase64String(Encoding.UTF8.GetBytes(_parameters.Credentials.UserName + ":" + _parameters.Credentials.Password));
                request.Append("Authorization: Basic ").Append(auth).Append("\r\n");
            }
            request.Append("\r\n");
            byte[] bytes = Encoding.ASCII.GetBytes(request.ToString());
            await _stream.WriteAsync(bytes, 0, bytes.Length, token);
            await _stream.FlushAsync(token);
        }

        /// <summary>
        /// Reads one RTSP message (status line, headers, body of Content-Length bytes).
        /// </summary>
        async Task<(string Status, Dictionary<string, string> Headers, string Body)> ReadMessageAsync(CancellationToken token)
        {
            string status = await ReadLineAsync(token);
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string line;
            while ((line = await ReadLineAsync(token)).Length > 0)
            {
                int colon = line.IndexOf(':');
                if (colon > 0)
                    headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            byte[] body = new byte[headers.TryGetValue("Content-Length", out var length) ? int.Parse(length) : 0];
            await _stream.ReadExactlyAsync(body, token);
            return (status, headers, Encoding.UTF8.GetString(body));
        }

        async Task<string> ReadLineAsync(CancellationToken token)
        {
            var line = new StringBuilder();
            byte[] one = new byte[1];
            while (true)
            {
                await _stream.ReadExactlyAsync(one, token);
                if (one[0] == '\n')
                    return line.ToString().TrimEnd('\r');
                line.Append((char)one[0]);
            }
        }

        IReadOnlyList<RtspMediaTrackInfo> ParseTracks(string sdp)
        {
            var tracks = new List<RtspMediaTrackInfo>();
            bool video = false;
            foreach (string line in sdp.Split('\n').Select(l => l.Trim()))
            {
                if (line.StartsWith("m="))
                {
                    video = line.StartsWith("m=video");
                    // Static payload type 26 is JPEG.
                    if (video && line.Split(' ').Skip(3).Contains("26"))
                        tracks.Add(new RtspMediaTrackInfo(new MJPEGCodecInfo()));
                }
                else if (video && line.StartsWith("a=rtpmap:"))
                {
                    string encoding = line.Split(' ').Skip(1).FirstOrDefault()?.Split('/')[0].ToUpperInvariant();
                    if (encoding == "H264")
                        tracks.Add(new RtspMediaTrackInfo(new H264CodecInfo()));
                    else if (encoding == "JPEG")
                        tracks.Add(new RtspMediaTrackInfo(new MJPEGCodecInfo()));
                }
                else if (video && line.StartsWith("a=control:") && _control == null)
                {
                    _control = line.Substring(10);
                }
                else if (video && line.StartsWith("a=fmtp:") && line.Contains("sprop-parameter-sets="))
                {
                    // The SPS and PPS may come with the description instead of the stream.
                    string sets = line.Substring(line.IndexOf("sprop-parameter-sets=") + 21).Split(';')[0];
                    foreach (string set in sets.Split(','))
                        AddUnit(Convert.FromBase64String(set));
                }
            }
            return tracks;
        }

        /// <summary>
        /// Reads the interleaved packets until cancelled, the camera closes, or nothing arrives
        /// within the receive timeout; keeps the session alive with OPTIONS every 30 s.
        /// </summary>
        public async Task ReceiveAsync(CancellationToken token)
        {
            using var timeout = CancellationTokenSource.CreateLinkedTokenSource(token);
            byte[] header = new byte[4];
            DateTime keptAlive = DateTime.UtcNow;
            while (true)
            {
                timeout.CancelAfter(_parameters.ReceiveTimeout);
                await _stream.ReadExactlyAsync(header, 0, 1, timeout.Token);
                if (header[0] != '$')
                {
                    // An RTSP answer (to OPTIONS): its status line starts here.
                    await ReadMessageAsync(timeout.Token);
                    continue;
                }
                await _stream.ReadExactlyAsync(header, 1, 3, timeout.Token);
                byte[] packet = new byte[header[2] << 8 | header[3]];
                await _stream.ReadExactlyAsync(packet, timeout.Token);
                if (header[1] == 0)
                    ReceivedRtp(packet);
                if (DateTime.UtcNow - keptAlive > TimeSpan.FromSeconds(30))
                {
                    keptAlive = DateTime.UtcNow;
                    await SendAsync("OPTIONS", _parameters.ConnectionUri.GetLeftPart(UriPartial.Query), timeout.Token);
                }
            }
        }

        void ReceivedRtp(byte[] p)
        {
            if (p.Length < 12 || p[0] >> 6 != 2)
                return;
            int sequence = p[2] << 8 | p[3];
            if (_expectedRtpSequence >= 0 && sequence != _expectedRtpSequence)
            {
                // A packet was lost: the access unit it belonged to is dropped.
                _fragment = null;
                _units.Clear();
            }
            _expectedRtpSequence = (sequence + 1) & 0xFFFF;
            uint timestamp = (uint)(p[4] << 24 | p[5] << 16 | p[6] << 8 | p[7]);
            int offset = 12 + 4 * (p[0] & 0x0F);
            if ((p[0] & 0x10) != 0)
                offset += 4 + 4 * (p[offset + 2] << 8 | p[offset + 3]);
            int end = p.Length - ((p[0] & 0x20) != 0 ? p[p.Length - 1] : 0);
            if (offset >= end)
                return;
            int type = p[offset] & 0x1F;
            if (type >= 1 && type <= 23)
            {
                AddUnit(p[offset..end]);
            }
            else if (type == 24)
            {
                // STAP-A: units, each after its 16-bit size.
                for (int i = offset + 1; i + 2 <= end;)
                {
                    int size = p[i] << 8 | p[i + 1];
                    AddUnit(p[(i + 2)..Math.Min(end, i + 2 + size)]);
                    i += 2 + size;
                }
            }
            else if (type == 28 && end - offset > 2)
            {
                // FU-A: the unit's header is rebuilt from the indicator (F, NRI) and the FU header (type).
                byte indicator = p[offset], fu = p[offset + 1];
                if ((fu & 0x80) != 0)
                {
                    _fragment = new MemoryStream();
                    _fragment.WriteByte((byte)(indicator & 0xE0 | fu & 0x1F));
                }
                _fragment?.Write(p, offset + 2, end - offset - 2);
                if ((fu & 0x40) != 0 && _fragment != null)
                {
                    AddUnit(_fragment.ToArray());
                    _fragment = null;
                }
            }
            if ((p[1] & 0x80) != 0)
                EndOfFrame(timestamp);
        }

        void AddUnit(byte[] unit)
        {
            switch (unit.Length > 0 ? unit[0] & 0x1F : 0)
            {
                case 7:
                    _sps = unit;
                    break;
                case 8:
                    _pps = unit;
                    break;
                case 0:
                    break;
                default:
                    _units.Add(unit);
                    break;
            }
        }

        void EndOfFrame(uint timestamp)
        {
            if (_units.Count == 0)
                return;
            _firstTimestamp ??= timestamp;
            var offset = TimeSpan.FromSeconds((timestamp - _firstTimestamp.Value) / 90000.0);
            bool idr = _units.Any(u => (u[0] & 0x1F) == 5);
            var frame = new MemoryStream();
            RawFrame raw = null;
            if (idr && _sps != null && _pps != null)
            {
                frame.Write(StartCode);
                frame.Write(_sps);
                frame.Write(StartCode);
                frame.Write(_pps);
                Append(frame);
                byte[] bytes = frame.ToArray();
                raw = new RawH264IFrame(offset, new ArraySegment<byte>(bytes), new ArraySegment<byte>(bytes, 0, 4 + _sps.Length), new ArraySegment<byte>(bytes, 4 + _sps.Length, 4 + _pps.Length));
                _iFrameSent = true;
            }
            else if (!idr && _iFrameSent)
            {
                // P-frames only after an I-frame a decoder can start from.
                Append(frame);
                raw = new RawH264PFrame(offset, new ArraySegment<byte>(frame.ToArray()));
            }
            _units.Clear();
            if (raw != null)
                FrameReceived?.Invoke(this, raw);
        }

        void Append(MemoryStream frame)
        {
            foreach (byte[] unit in _units)
            {
                frame.Write(StartCode);
                frame.Write(unit);
            }
        }

        public void Dispose()
        {
            _tcpClient?.Dispose();
            _tcpClient = null;
        }
    }
}

namespace RtspClientSharp.Codecs
{
    public abstract class CodecInfo
    {
    }
}

namespace RtspClientSharp.Codecs.Video
{
    public abstract class VideoCodecInfo : CodecInfo
    {
    }

    public class H264CodecInfo : VideoCodecInfo
    {
    }

    public class MJPEGCodecInfo : VideoCodecInfo
    {
    }
}

namespace RtspClientSharp.RawFrames
{
    public abstract class RawFrame
    {
        public TimeSpan TimeOffset { get; }
        public ArraySegment<byte> FrameSegment { get; }

        protected RawFrame(TimeSpan timeOffset, ArraySegment<byte> frameSegment)
        {
            TimeOffset = timeOffset;
            FrameSegment = frameSegment;
        }
    }
}

namespace RtspClientSharp.RawFrames.Video
{
    public class RawH264IFrame : RawFrame
    {
        public ArraySegment<byte> SpsSegment { get; }
        public ArraySegment<byte> PpsSegment { get; }

        public RawH264IFrame(TimeSpan timeOffset, ArraySegment<byte> frameSegment, ArraySegment<byte> spsSegment, ArraySegment<byte> ppsSegment)
            : base(timeOffset, frameSegment)
        {
            SpsSegment = spsSegment;
            PpsSegment = ppsSegment;
        }
    }

    public class RawH264PFrame : RawFrame
    {
        public RawH264PFrame(TimeSpan timeOffset, ArraySegment<byte> frameSegment) : base(timeOffset, frameSegment)
        {
        }
    }

    public class RawJpegFrame : RawFrame
    {
        public int Width { get; }
        public int Height { get; }

        public RawJpegFrame(TimeSpan timeOffset, ArraySegment<byte> frameSegment, int width, int height) : base(timeOffset, frameSegment)
        {
            Width = width;
            Height = height;
        }
    }
}
