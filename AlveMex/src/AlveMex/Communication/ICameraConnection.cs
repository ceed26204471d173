/*
 * Sets out what a camera connection offers: a connection flag and Connected event, cancellable
 * async fetching of a poster or URL stream as CameraStream, and synchronous stream properties per
 * URL.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
    internal interface ICameraConnection
    {
        bool IsConnected { get; }

        Task<CameraStream> GetPoster(CancellationToken cancellationToken);

        Task<CameraStream> GetStream(string url, CancellationToken cancellationToken);

        StreamProperties GetStreamProperties(string url);

        Task TakeSnapshot(CancellationToken cancellationToken);

        event EventHandler Connected;
    }
}
