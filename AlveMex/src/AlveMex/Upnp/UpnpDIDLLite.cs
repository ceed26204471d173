using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace AlveMex.Upnp
{
    /// <summary>
    /// Reads a DIDL-Lite document (the metadata UPnP media servers and renderers exchange) into
    /// media objects. Relative album art addresses are made absolute against the device's base
    /// address.
    /// </summary>
    internal class UpnpDIDLLite
    {
        static readonly XNamespace Didl = "urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/";
        static readonly XNamespace Dc = "http://purl.org/dc/elements/1.1/";
        static readonly XNamespace Upnp = "urn:schemas-upnp-org:metadata-1-0/upnp/";
        static readonly XNamespace Rincon = "urn:schemas-rinconnetworks-com:metadata-1-0/";

        public List<IMediaObject> Items { get; } = new List<IMediaObject>();

        public static UpnpDIDLLite Load(string xml, Uri baseUri)
        {
            var result = new UpnpDIDLLite();
            XElement root = XElement.Parse(xml);

            foreach (XElement element in root.Elements().Where(x => x.Name == Didl + "item" || x.Name == Didl + "container"))
            {
                string upnpClass = (string)element.Element(Upnp + "class") ?? string.Empty;
                string albumArt = (string)element.Element(Upnp + "albumArtURI");
                if (!string.IsNullOrEmpty(albumArt) && baseUri != null && Uri.TryCreate(baseUri, albumArt, out Uri absolute))
                    albumArt = absolute.AbsoluteUri;

                result.Items.Add(new UpnpMediaObject
                {
                    Id = (string)element.Attribute("id"),
                    ParentId = (string)element.Attribute("parentID"),
                    Title = (string)element.Element(Dc + "title"),
                    Creator = (string)element.Element(Dc + "creator") ?? (string)element.Element(Upnp + "artist"),
                    Album = (string)element.Element(Upnp + "album"),
                    AlbumArtUri = albumArt,
                    IconUri = albumArt,
                    UpnpClass = upnpClass,
                    ResourceUri = (string)element.Element(Didl + "res"),
                    RadioShowMd = (string)element.Element(Rincon + "radioShowMd"),
                    StreamContent = (string)element.Element(Rincon + "streamContent"),
                    Tiid = (string)element.Element(Rincon + "tiid"),
                    MediaType = GetMediaType(element.Name == Didl + "container", upnpClass)
                });
            }

            return result;
        }

        static MediaType GetMediaType(bool container, string upnpClass)
        {
            if (container || upnpClass.StartsWith("object.container"))
                return MediaType.Container;
            if (upnpClass.StartsWith("object.item.audioItem.audioBroadcast"))
                return MediaType.AudioBroadcast;
            if (upnpClass.StartsWith("object.item.audioItem"))
                return MediaType.AudioTrack;
            if (upnpClass.StartsWith("object.item.imageItem"))
                return MediaType.Image;
            if (upnpClass.StartsWith("object.item.videoItem"))
                return MediaType.Video;
            return MediaType.Unknown;
        }
    }
}
