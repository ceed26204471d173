// Stand-in for YouTube Music's service for Sonos players (music.googleapis.com/v1:sendRequest, the SecureUri the sonos
// mode lists): SMAPI SOAP with an API key (any `YOUR_...` placeholder); refreshAuthToken takes the refresh key of the
// player's YouTube Music account, which must be the cloud mode's password, and gives a token that getMetadata then takes
// as Bearer.
using System.Threading.Tasks;
using System.Xml.Linq;

namespace AlveMex.Devices
{
    sealed class YouTubeMusic : CloudVendor
    {
        static readonly Smapi.Item[] library =
        {
            new Smapi.Item("FEmusic_liked", "Your Likes", "playlist", new[]
            {
                new Smapi.Item("yt:track:a1", "Blue Hour", "track"),
                new Smapi.Item("yt:track:a2", "Long Way Home", "track"),
            }),
            new Smapi.Item("FEmusic_mixes", "Your Mixes", "container", new[] { new Smapi.Item("yt:track:b1", "Supermix", "track") }),
        };

        public override string[] Hosts => new[] { "music.googleapis.com" };

        public override Task<CloudReply> Handle(CloudRequest request)
        {
            if (request.Method != "POST" || request.Path != "/v1:sendRequest")
                return Task.FromResult<CloudReply>(null);
            if (request.Header("X-Goog-Api-Key") == null)
                return Task.FromResult(Smapi.Fault("Client.NoApiKey", "The API key is missing"));
            var (action, credentials) = Smapi.Read(request);
            if (action?.Name == Smapi.Ns + "refreshAuthToken")
            {
                string key = (string)credentials?.Element(Smapi.Ns + "loginToken")?.Element(Smapi.Ns + "key");
                if (key != Password)
                    return Task.FromResult(Smapi.Fault("Client.LoginUnauthorized", "YouTube Music: the account's key was not accepted"));
                var refreshed = Smapi.Result(new XElement(Smapi.Ns + "refreshAuthTokenResponse", new XElement(Smapi.Ns + "refreshAuthTokenResult",
                    new XElement(Smapi.Ns + "authToken", Issue("ya29.")), new XElement(Smapi.Ns + "privateKey", key))));
                refreshed.Note = "token given";
                return Task.FromResult(refreshed);
            }
            if (!Valid(request.Bearer))
                return Task.FromResult(Smapi.Fault("Client.AuthTokenExpired", "YouTube Music: the token is not valid"));
            if (action?.Name == Smapi.Ns + "getMetadata")
            {
                var reply = Smapi.Metadata(action, library);
                reply.Note = "getMetadata " + (string)action.Element(Smapi.Ns + "id");
                return Task.FromResult(reply);
            }
            return Task.FromResult(Smapi.Fault("Client.UnsupportedAction", "Unsupported: " + action?.Name.LocalName));
        }
    }
}
