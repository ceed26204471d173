// Stand-in for Pandora's cloud (tuner.pandora.com): its JSON API (/services/json/?method=…: auth.partnerLogin,
// auth.userLogin, station.addFeedback) for the account of the cloud mode's user and password, and the Sonos music
// service (SMAPI getMetadata at /services/sonos/smapi, the SecureUri the sonos mode lists) that browses its two stations.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace AlveMex.Devices
{
    sealed class Pandora : CloudVendor
    {
        static readonly XNamespace Smapi = "http://www.sonos.com/Services/1.1";
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        readonly (string Token, string Name)[] stations = { ("3914377363925265", "Jazz Radio"), ("3914377363925266", "Today's Hits Radio") };

        public override string[] Hosts => new[] { "tuner.pandora.com" };

        public override Task<CloudReply> Handle(CloudRequest request)
        {
            if (request.Method == "POST" && request.Path == "/services/sonos/smapi")
                return Task.FromResult(Metadata(request));
            if (request.Method != "POST" || request.Path != "/services/json/")
                return Task.FromResult<CloudReply>(null);
            var body = request.Json;
            switch (request.Arg("method"))
            {
                case "auth.partnerLogin":
                    return Task.FromResult(Ok(new JsonObject { ["partnerId"] = "42", ["partnerAuthToken"] = Issue("pat-"), ["syncTime"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() }));
                case "auth.userLogin":
                    if (!Valid(request.Arg("auth_token")))
                        return Task.FromResult(Fail(1001, "Invalid auth token."));
                    if (!SignsIn((string)body["username"], (string)body["password"]))
                        return Task.FromResult(Fail(1002, "Wrong user credentials."));
                    return Task.FromResult(Ok(new JsonObject { ["userId"] = "1001", ["userAuthToken"] = Issue("uat-"), ["username"] = User }));
                case "station.addFeedback":
                    if (!Valid(request.Arg("auth_token")) || (string)body["userAuthToken"] != request.Arg("auth_token"))
                        return Task.FromResult(Fail(1001, "Invalid auth token."));
                    string station = (string)body["stationToken"], trackToken = (string)body["trackToken"];
                    bool positive = (bool)body["isPositive"];
                    if (!stations.Any(s => s.Token == station))
                        return Task.FromResult(Fail(1006, "Station does not exist."));
                    var reply = Ok(new JsonObject { ["feedbackId"] = "fb-" + trackToken, ["isPositive"] = positive, ["stationToken"] = station });
                    reply.Note = (positive ? "love " : "ban ") + station + " " + trackToken;
                    return Task.FromResult(reply);
            }
            return Task.FromResult(Fail(2, "Method missing or unknown."));
        }

        static CloudReply Ok(JsonObject result) => CloudReply.Json(new JsonObject { ["stat"] = "ok", ["result"] = result });

        static CloudReply Fail(int code, string message) => CloudReply.Json(new JsonObject { ["stat"] = "fail", ["message"] = message, ["code"] = code });

        /// <summary>
        /// SMAPI getMetadata: the root ("root", or "0", which the app's media browser asks for the top level) lists the
        /// stations, each played as a radio program.
        /// </summary>
        CloudReply Metadata(CloudRequest request)
        {
            var getMetadata = XDocument.Parse(request.Text).Descendants(Smapi + "getMetadata").FirstOrDefault();
            if (getMetadata == null || !new[] { "root", "0" }.Contains((string)getMetadata.Element(Smapi + "id")))
                return CloudReply.Text(new XDocument(new XElement(Soap + "Envelope", new XElement(Soap + "Body", new XElement(Soap + "Fault",
                    new XElement("faultcode", "Client.ItemNotFound"), new XElement("faultstring", "Item not found"))))).ToString(), 500, "text/xml");
            var items = stations.Select(s => new XElement(Smapi + "mediaMetadata", new XElement(Smapi + "id", s.Token),
                new XElement(Smapi + "itemType", "program"), new XElement(Smapi + "title", s.Name)));
            return CloudReply.Text(new XDocument(new XElement(Soap + "Envelope", new XElement(Soap + "Body", new XElement(Smapi + "getMetadataResponse",
                new XElement(Smapi + "getMetadataResult", new XElement(Smapi + "index", 0), new XElement(Smapi + "count", stations.Length),
                    new XElement(Smapi + "total", stations.Length), items))))).ToString(), 200, "text/xml");
        }
    }
}
