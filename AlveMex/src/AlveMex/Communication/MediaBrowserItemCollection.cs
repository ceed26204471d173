using System.Collections.Generic;
using AlveMex.Upnp;

namespace AlveMex.Communication
{
    /// <summary>
    /// The items a media server lists for one container. Items may start as placeholders that
    /// UpdateMediaItemsOnScroll fills in later; UpdatePending marks a refresh already asked for.
    /// InitialPosition is the index the view scrolls to first.
    /// </summary>
    internal class MediaBrowserItemCollection
    {
        public List<IMediaObject> Items { get; } = new List<IMediaObject>();

        public string CustomTitle { get; set; }

        public bool UpdatePending { get; set; }

        public int InitialPosition { get; set; }

        public string ContainerID { get; set; }

        public static MediaBrowserItemCollection Create()
        {
            return new MediaBrowserItemCollection();
        }
    }
}
