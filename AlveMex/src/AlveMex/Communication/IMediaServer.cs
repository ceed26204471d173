/*
 * Sets out what a media server offers to a browser: building media item collections for a
 * container, refreshing them, fetching single objects by id, and events for connection, server
 * changes and selection reset.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Upnp;

namespace AlveMex.Communication
{
    internal interface IMediaServer
    {
        string Name { get; }

        bool CanGoBack(string containerId);

        bool CanReuseMediaItems();

        Task<MediaBrowserItemCollection> CreateMediaItems(string containerId, CancellationToken cancellationToken);

        /// <summary>
        /// Refreshes an existing collection in place of returning a new one, limited to a window
        /// given by start index and item count.
        /// </summary>
        Task UpdateMediaItemsOnScroll(MediaBrowserItemCollection lite, int startIndex, int itemCount, CancellationToken cancellationToken);

        void UpdateMediaItems(MediaBrowserItemCollection items);

        event EventHandler Connected;

        event EventHandler<ServerChangedEventArgs> ServerChanged;

        event EventHandler SelectionReset;

        Task<IMediaObject> GetMediaObject(string objectId, CancellationToken cancellationToken);

        bool IsConnected { get; }

        bool IsEventBrowser { get; }

        bool ResetContainerOnConnected { get; }
    }
}
