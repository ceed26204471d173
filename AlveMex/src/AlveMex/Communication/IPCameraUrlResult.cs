/*
 * Two small holders: IPCameraUrl pairs a candidate stream URL with its codec, and
 * IPCameraUrlResult records the found stream's path and whether basic authentication worked.
 */
using System;

namespace AlveMex.Communication
{
    internal class IPCameraUrl
    {
        public string Url { get; set; }
        public IPCameraCodec Codec { get; set; }

        public IPCameraUrl(string url, IPCameraCodec codec)
        {
            this.Url = url;
            this.Codec = codec;
        }
    }

    internal class IPCameraUrlResult
    {
        public string Url { get; set; }
        public bool UseBasicAuth { get; set; }

        public IPCameraUrlResult(Uri uri, bool useBasicAuth)
        {
            Url = uri.PathAndQuery?.TrimStart('/');
            UseBasicAuth = useBasicAuth;
        }
    }
}
