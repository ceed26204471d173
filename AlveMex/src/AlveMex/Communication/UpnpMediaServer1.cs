using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Net.Connectivity;
using AlveMex.Net.Upnp;
using AlveMex.Upnp;

namespace AlveMex.Communication
{
    /// <summary>
    /// A UPnP/DLNA media server, browsed through its ContentDirectory service ("0" is the root
    /// container). The device is found by its UDN among the locations SSDP replies gave.
    /// </summary>
    internal class UpnpMediaServer1 : BaseDeviceSource, IMediaServer
    {
        const int PageSize = 100;

        ContentDirectoryService _contentDirectory;
        Uri _baseUri;

        public new AlveMex.Data.UpnpMediaServer1 Data => base.Data as AlveMex.Data.UpnpMediaServer1;

        public string FriendlyName { get; private set; }
        public string IconUrl { get; private set; }

        public UpnpMediaServer1(AlveMex.Data.UpnpMediaServer1 data) : base(data, new DefaultVariableGenerator())
        {
            FriendlyName = data.DisplayName;
            UpnpLocations.AddLocationChangedHandler(LocationUDN, OnLocationChanged);
        }

        string LocationUDN => !string.IsNullOrEmpty(Data.RootUDN) ? Data.RootUDN : Data.UDN;

        Uri Location => UpnpLocations.GetLocationUri(LocationUDN);

        protected override bool CanConnect => NetworkInformation.IsAccessible(Location);

        public override bool CanSyncDeviceObjects => false;

        public override bool CanMerge(BaseDeviceSource source) => Data.UDN == ((UpnpMediaServer1)source).Data.UDN;

        internal override IEnumerable<IMediaServer> GetMediaServers() => new[] { this };

        public override void Dispose()
        {
            UpnpLocations.RemoveLocationChangedHandler(LocationUDN, OnLocationChanged);
        }

        /// <summary>
        /// The server answered from a (new) address: the connect is tried again at once.
        /// </summary>
        void OnLocationChanged(object sender, Uri location)
        {
            CancelCurrentTask();
        }

        protected override async Task Connect(CancellationToken cancellationToken)
        {
            Uri location = Location;
            var root = await UpnpLocations.GetRootData(location, cancellationToken);
            var device = root.RootDevice.Find(Data.UDN) ?? root.RootDevice;

            _baseUri = location.GetBaseUri();
            FriendlyName = device.FriendlyName;
            string icon = device.Icons?.FirstOrDefault()?.UrlFragment;
            IconUrl = icon != null ? new Uri(_baseUri, icon).AbsoluteUri : null;

            _contentDirectory = new ContentDirectoryService(device);
            await _contentDirectory.Connect(_baseUri, cancellationToken);
        }

        protected override async Task Disconnect(CancellationToken cancellationToken)
        {
            if (_contentDirectory != null)
                await _contentDirectory.Disconnect(cancellationToken);
        }

        protected override Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        #region Object browser
        public event EventHandler<ServerChangedEventArgs> ServerChanged;
        public event EventHandler SelectionReset;

        public bool IsEventBrowser => false;
        public bool ResetContainerOnConnected => false;

        public bool CanGoBack(string containerId) => containerId != "0";

        public bool CanReuseMediaItems() => false;

        public Task<MediaBrowserItemCollection> CreateMediaItems(string containerId, CancellationToken cancellationToken)
        {
            return CreateMediaItemsAlt(containerId, cancellationToken);
        }

        /// <summary>
        /// All children of a container, read page by page.
        /// </summary>
        public async Task<MediaBrowserItemCollection> CreateMediaItemsAlt(string containerId, CancellationToken cancellationToken)
        {
            if (_contentDirectory == null)
                throw new Exception("The media server is not connected.");

            var items = MediaBrowserItemCollection.Create();
            items.ContainerID = containerId;
            for (int start = 0; ; start += PageSize)
            {
                string result = await _contentDirectory.BrowseAsync(containerId, BrowseFlag.BrowseDirectChildren, "*", start, PageSize, string.Empty, cancellationToken);
                var page = UpnpDIDLLite.Load(result, _baseUri).Items;
                foreach (var item in page)
                {
                    item.Server = Name;
                    items.Items.Add(item);
                }
                if (page.Count < PageSize)
                    break;
            }
            return items;
        }

        public async Task<IMediaObject> GetMediaObject(string objectId, CancellationToken cancellationToken)
        {
            string result = await _contentDirectory.BrowseAsync(objectId, BrowseFlag.BrowseMetadata, "*", 0, 1, string.Empty, cancellationToken);
            var item = UpnpDIDLLite.Load(result, _baseUri).Items.FirstOrDefault();
            if (item != null)
                item.Server = Name;
            return item;
        }

        public void UpdateMediaItems(MediaBrowserItemCollection items)
        {
        }

        public Task UpdateMediaItemsOnScroll(MediaBrowserItemCollection lite, int startIndex, int itemCount, CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }
        #endregion
    }

    /// <summary>
    /// The media servers of the project that are connected.
    /// </summary>
    internal static class UpnpMediaServers
    {
        public static Task<IEnumerable<UpnpMediaServer1>> GetServers(CancellationToken cancellationToken)
        {
            return Task.FromResult<IEnumerable<UpnpMediaServer1>>(DeviceService.Current.GetSources<UpnpMediaServer1>().Where(x => x.IsConnected).ToArray());
        }
    }
}
