// Stand-in for Spotify's cloud: the OAuth sign-in (accounts.spotify.com: the authorize page sends the browser straight back
// with a code; the token endpoint), the account (api.spotify.com/v1/me: id and display name from the cloud mode's user) and
// Spotify's music service for Sonos players (spotify-v5.ws.sonos.com/smapi, the SecureUri the sonos mode lists), which
// answers only requests whose login token carries that account's name and number (key).
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace AlveMex.Devices
{
    sealed class Spotify : CloudVendor
    {
        static readonly Smapi.Item[] library =
        {
            new Smapi.Item("spotify:playlist:0001", "Morning Mix", "playlist", new[]
            {
                new Smapi.Item("spotify:track:0001", "First Light", "track"),
                new Smapi.Item("spotify:track:0002", "Open Road", "track"),
            }),
            new Smapi.Item("spotify:track:0003", "Evening Song", "track"),
        };

        public override string[] Hosts => new[] { "accounts.spotify.com", "api.spotify.com", "spotify-v5.ws.sonos.com" };

        string AccountNumber => User.Split('@')[0];

        string AccountName => "AlveMex Listener";

        public override Task<CloudReply> Handle(CloudRequest request)
        {
            if (request.Host == "accounts.spotify.com" && request.Path == "/authorize")
                return Task.FromResult(Authorize(request));
            if (request.Host == "accounts.spotify.com" && request.Method == "POST" && request.Path == "/api/token")
                return Task.FromResult(Token(request));
            if (request.Host == "api.spotify.com" && request.Path == "/v1/me")
                return Task.FromResult(Valid(request.Bearer)
                    ? CloudReply.Json(new JsonObject { ["id"] = AccountNumber, ["display_name"] = AccountName, ["product"] = "premium" })
                    : CloudReply.Json(new JsonObject { ["error"] = new JsonObject { ["status"] = 401, ["message"] = "Invalid access token" } }, 401));
            if (request.Host == "spotify-v5.ws.sonos.com" && request.Path == "/smapi")
            {
                var (action, credentials) = Smapi.Read(request);
                var login = credentials?.Element(Smapi.Ns + "loginToken");
                if ((string)login?.Element(Smapi.Ns + "token") != AccountName || (string)login?.Element(Smapi.Ns + "key") != AccountNumber)
                {
                    var refused = Smapi.Fault("Client.LoginUnauthorized", "The Spotify account is not signed in");
                    refused.Note = "token " + (string)login?.Element(Smapi.Ns + "token") + " refused";
                    return Task.FromResult(refused);
                }
                if (action?.Name == Smapi.Ns + "getMetadata")
                {
                    var reply = Smapi.Metadata(action, library);
                    reply.Note = "getMetadata " + (string)action.Element(Smapi.Ns + "id") + " for " + AccountNumber;
                    return Task.FromResult(reply);
                }
                return Task.FromResult(Smapi.Fault("Client.UnsupportedAction", "Unsupported: " + action?.Name.LocalName));
            }
            return Task.FromResult<CloudReply>(null);
        }
    }
}
