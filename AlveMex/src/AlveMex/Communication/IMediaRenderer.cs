/*
 * Sets out what a media renderer offers: a name, a connection flag and Connected event, running
 * media browser commands on a server's items, listing its sources, and filling in now-playing
 * info.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Upnp;

namespace AlveMex.Communication
{
    internal interface IMediaRenderer
    {
        bool IsConnected { get; }

        event EventHandler Connected;

        string Name { get; }

        string GetDefaultItemClickCommand(IMediaServer server, string containerId);

        Task InvokeMediaBrowserCommand(string command, IMediaServer server, IMediaObject container, IMediaObject item, int track);

        Task<MediaBrowserItemCollection> GetSources(CancellationToken cancellationToken);

        /// <summary>
        /// Takes a NowPlayingInfo and returns one, so callers hand in the info they hold.
        /// </summary>
        NowPlayingInfo GetNowPlaying(NowPlayingInfo info);
    }
}
