// The SOAP of the Sonos music API (SMAPI) as the music services' clouds (Spotify, YouTube Music, Sonos Radio) answer a
// Sonos player's requests: the action and credentials of a request, a result, a fault, and getMetadata of a folder tree.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace AlveMex.Devices
{
    static class Smapi
    {
        static readonly XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
        public static readonly XNamespace Ns = "http://www.sonos.com/Services/1.1";

        /// <summary>One entry of a folder: a folder (container) or a track.</summary>
        public sealed record Item(string Id, string Title, string ItemType, Item[] Children = null);

        /// <summary>The action element of the body and the credentials header of a request.</summary>
        public static (XElement Action, XElement Credentials) Read(CloudRequest request)
        {
            var envelope = XDocument.Parse(request.Text).Root;
            return (envelope.Element(soap + "Body")?.Elements().FirstOrDefault(), envelope.Descendants(Ns + "credentials").FirstOrDefault());
        }

        public static CloudReply Result(XElement result) => Envelope(result, 200);

        public static CloudReply Fault(string code, string text, XElement detail = null) =>
            Envelope(new XElement(soap + "Fault", new XElement("faultcode", code), new XElement("faultstring", text), detail), 500);

        /// <summary>getMetadata of the folder the id names, from index, at most count entries.</summary>
        public static CloudReply Metadata(XElement action, IEnumerable<Item> root)
        {
            string id = (string)action.Element(Ns + "id");
            var folder = id == "root" ? root : Find(root, id)?.Children;
            if (folder == null)
                return Fault("Client.ItemNotFound", "No such item: " + id);
            int index = (int?)action.Element(Ns + "index") ?? 0, count = (int?)action.Element(Ns + "count") ?? 100;
            var page = folder.Skip(index).Take(count).ToList();
            var result = new XElement(Ns + "getMetadataResult", new XElement(Ns + "index", index), new XElement(Ns + "count", page.Count), new XElement(Ns + "total", folder.Count()));
            foreach (var item in page)
                result.Add(new XElement(Ns + (item.Children != null ? "mediaCollection" : "mediaMetadata"),
                    new XElement(Ns + "id", item.Id), new XElement(Ns + "itemType", item.ItemType), new XElement(Ns + "title", item.Title),
                    item.Children != null ? new XElement(Ns + "canPlay", "false") : new XElement(Ns + "trackMetadata", new XElement(Ns + "artist", "The Stand-ins"))));
            return Result(new XElement(Ns + "getMetadataResponse", result));
        }

        static Item Find(IEnumerable<Item> items, string id) =>
            items.Select(i => i.Id == id ? i : i.Children != null ? Find(i.Children, id) : null).FirstOrDefault(i => i != null);

        static CloudReply Envelope(XElement content, int status) =>
            CloudReply.Text("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", soap.NamespaceName), new XElement(soap + "Body", content)).ToString(SaveOptions.DisableFormatting), status, "text/xml; charset=utf-8");
    }
}
