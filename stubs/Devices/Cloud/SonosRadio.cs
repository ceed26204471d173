// Stand-in for Sonos Radio (sali.sonos.radio): the service manifest (the Manifest Uri the sonos mode lists) naming its
// browse endpoint, the browse views (station folders), and the SMAPI SOAP (/smapi) that lists a folder's stations; free
// service, no sign-in of its own (requests carry the player's device id).
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace AlveMex.Devices
{
    sealed class SonosRadio : CloudVendor
    {
        static readonly Smapi.Item[] views =
        {
            new Smapi.Item("view:stations", "Sonos Stations", "container", new[]
            {
                new Smapi.Item("station:hits", "Hit Radio", "stream"),
                new Smapi.Item("station:jazz", "Jazz Lounge", "stream"),
            }),
            new Smapi.Item("view:local", "Local Radio", "container", new[] { new Smapi.Item("station:city", "City FM", "stream") }),
        };

        public override string[] Hosts => new[] { "sali.sonos.radio" };

        public override Task<CloudReply> Handle(CloudRequest request)
        {
            if (request.Method == "GET" && request.Path == "/manifest")
                return Task.FromResult(CloudReply.Json(new JsonObject
                {
                    ["schemaVersion"] = "1.0",
                    ["endpoints"] = new JsonArray(
                        new JsonObject { ["type"] = "smapi", ["uri"] = "https://sali.sonos.radio/smapi" },
                        new JsonObject { ["type"] = "browse", ["uri"] = "https://sali.sonos.radio/browse/v1" }),
                }));
            if (request.Method == "GET" && request.Path == "/browse/v1")
            {
                if (string.IsNullOrEmpty(request.Header("X-Sonos-Device-Id")))
                    return Task.FromResult(CloudReply.Json(new JsonObject { ["error"] = "no device id" }, 401));
                return Task.FromResult(CloudReply.Json(new JsonObject
                {
                    ["views"] = new JsonArray(views.Select(v => (JsonNode)new JsonObject
                    {
                        ["id"] = new JsonObject { ["objectId"] = v.Id },
                        ["content"] = new JsonObject { ["container"] = new JsonObject { ["name"] = v.Title } },
                    }).ToArray()),
                }));
            }
            if (request.Method == "POST" && request.Path == "/smapi")
            {
                var (action, _) = Smapi.Read(request);
                if (action?.Name != Smapi.Ns + "getMetadata")
                    return Task.FromResult(Smapi.Fault("Client.UnsupportedAction", "Unsupported: " + action?.Name.LocalName));
                var reply = Smapi.Metadata(action, views);
                reply.Note = "getMetadata " + (string)action.Element(Smapi.Ns + "id");
                return Task.FromResult(reply);
            }
            return Task.FromResult<CloudReply>(null);
        }
    }
}
