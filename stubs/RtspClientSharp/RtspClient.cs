// Stand-in for RtspClientSharp: connects with an RTSP DESCRIBE and reads the tracks from the SDP; frames are not received.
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

    public class RtspClient : IDisposable
    {
        private readonly ConnectionParameters _parameters;
        private TcpClient _tcpClient;

        public IReadOnlyList<RtspMediaTrackInfo> Tracks { get; private set; } = new RtspMediaTrackInfo[0];

        public event EventHandler<RawFrame> FrameReceived;

        public RtspClient(ConnectionParameters connectionParameters)
        {
            _parameters = connectionParameters;
        }

        /// <summary>
        /// Sends DESCRIBE (with Basic credentials when given) and reads the media tracks of the SDP
        /// answer; a status other than 200 throws.
        /// </summary>
        public async Task ConnectAsync(CancellationToken token)
        {
            Uri uri = _parameters.ConnectionUri;
            // The camera must answer within the receive timeout.
            using var timeout = CancellationTokenSource.CreateLinkedTokenSource(token);
            timeout.CancelAfter(_parameters.ReceiveTimeout);
            token = timeout.Token;
            _tcpClient = new TcpClient();
            await _tcpClient.ConnectAsync(uri.Host, uri.IsDefaultPort || uri.Port < 0 ? 554 : uri.Port, token);
            var stream = _tcpClient.GetStream();
            var request = new StringBuilder();
            request.Append("DESCRIBE ").Append(uri.GetLeftPart(UriPartial.Query)).Append(" RTSP/1.0\r\n");
            request.Append("CSeq: 1\r\nAccept: application/sdp\r\n");
            if (_parameters.Credentials != null)
            {
                string auth = Convert.ToBase64String(Encoding.UTF8.GetBytes(_parameters.Credentials.UserName + ":" + _parameters.Credentials.Password));
                request.Append("Authorization: Basic ").Append(auth).Append("\r\n");
            }
            request.Append("\r\n");
            byte[] bytes = Encoding.ASCII.GetBytes(request.ToString());
            await stream.WriteAsync(bytes, 0, bytes.Length, token);

            var reader = new StreamReader(stream, Encoding.UTF8);
            string status = await reader.ReadLineAsync(token);
            string[] statusParts = status?.Split(' ') ?? new string[0];
            if (statusParts.Length < 2 || statusParts[1] != "200")
                throw new IOException("RTSP DESCRIBE failed: " + status);
            int contentLength = 0;
            string line;
            while (!string.IsNullOrEmpty(line = await reader.ReadLineAsync(token)))
            {
                if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                    int.TryParse(line.Substring(15).Trim(), out contentLength);
            }
            char[] body = new char[contentLength];
            int read = 0;
            while (read < contentLength)
            {
                int n = await reader.ReadAsync(body.AsMemory(read, contentLength - read), token);
                if (n == 0)
                    break;
                read += n;
            }
            Tracks = ParseTracks(new string(body, 0, read));
        }

        static IReadOnlyList<RtspMediaTrackInfo> ParseTracks(string sdp)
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
            }
            return tracks;
        }

        /// <summary>
        /// RTP reception is not part of this stand-in.
        /// </summary>
        public Task ReceiveAsync(CancellationToken token)
        {
            throw new NotSupportedException("RTSP frame reception is not available");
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
