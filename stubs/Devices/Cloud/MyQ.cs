// Stand-in for the myQ cloud (Chamberlain/LiftMaster; also reached by AssureLink): the sign-in page and token endpoint
// of partner-identity.myq-cloud.com (PKCE: the token request's code_verifier must hash to the page's code_challenge),
// the account of accounts.myq-cloud.com and its two devices on devices.myq-cloud.com (a garage door and a lamp), moved
// by the door_openers and lamps commands of account-devices-gdo / account-devices-lamp. A door takes a few seconds to
// open or close, as a real one does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Web;

namespace AlveMex.Devices
{
    sealed class MyQ : CloudVendor
    {
        const string AccountId = "6e0a5d9c-2b71-4f3e-9a0c-8d1b7e4f2a63";
        static readonly TimeSpan Travel = TimeSpan.FromSeconds(5);

        readonly JsonArray devices = new JsonArray
        {
            new JsonObject { ["serial_number"] = "CG08123456AB", ["name"] = "Garage Door", ["device_family"] = "garagedoor", ["device_platform"] = "myq",
                ["state"] = new JsonObject { ["door_state"] = "closed", ["online"] = true } },
            new JsonObject { ["serial_number"] = "LM08987654CD", ["name"] = "Porch Light", ["device_family"] = "lamp", ["device_platform"] = "myq",
                ["state"] = new JsonObject { ["lamp_state"] = "off", ["online"] = true } },
        };

        /// <summary>The code_challenge of each code the sign-in page gave; when a moving door stops.</summary>
        readonly Dictionary<string, string> challenges = new Dictionary<string, string>();
        DateTime doorStops;

        public override string[] Hosts => new[] { "*.myq-cloud.com" };

        public override Task<CloudReply> Handle(CloudRequest request)
        {
            if (request.Host == "partner-identity.myq-cloud.com")
                return Task.FromResult(SignIn(request));
            if (!Valid(request.Bearer))
                return Task.FromResult(CloudReply.Json(new JsonObject { ["code"] = "401.101", ["message"] = "Unauthorized", ["description"] = "The access token is not valid." }, 401));
            lock (Gate)
            {
                if (request.Host == "accounts.myq-cloud.com" && request.Method == "GET" && request.Path == "/api/v6.0/accounts")
                    return Task.FromResult(CloudReply.Json(new JsonObject { ["accounts"] = new JsonArray(new JsonObject { ["id"] = AccountId, ["name"] = "Home" }) }));
                string[] parts = request.Path.Split('/');
                if (parts.Length < 5 || parts[1] != "api" || parts[3] != "Accounts" || parts[4] != AccountId)
                    return Task.FromResult<CloudReply>(null);
                var door = devices[0]["state"];
                if (DateTime.UtcNow >= doorStops && ((string)door["door_state"]).EndsWith("ing"))
                    door["door_state"] = (string)door["door_state"] == "opening" ? "open" : "closed";
                if (request.Host == "devices.myq-cloud.com" && request.Method == "GET" && parts.Length == 6 && parts[5] == "Devices")
                    return Task.FromResult(CloudReply.Json(new JsonObject { ["count"] = devices.Count, ["items"] = devices.DeepClone() }));
                if (request.Method != "PUT" || parts.Length != 8)
                    return Task.FromResult<CloudReply>(null);
                var device = devices.FirstOrDefault(d => (string)d["serial_number"] == parts[6]);
                string command = parts[7];
                if (device == null)
                    return Task.FromResult(CloudReply.Json(new JsonObject { ["code"] = "404.101", ["message"] = "Device not found" }, 404));
                if (request.Host == "account-devices-gdo.myq-cloud.com" && parts[5] == "door_openers" && (command == "open" || command == "close"))
                {
                    device["state"]["door_state"] = command == "open" ? "opening" : "closing";
                    doorStops = DateTime.UtcNow + Travel;
                }
                else if (request.Host == "account-devices-lamp.myq-cloud.com" && parts[5] == "lamps" && (command == "on" || command == "off"))
                    device["state"]["lamp_state"] = command;
                else
                    return Task.FromResult(CloudReply.Json(new JsonObject { ["code"] = "400.101", ["message"] = "Invalid command" }, 400));
                var reply = CloudReply.Text("", 202);
                reply.Note = (string)device["name"] + " " + command;
                return Task.FromResult(reply);
            }
        }

        /// <summary>The sign-in page and the token endpoint; a code is good only with the verifier of its page's challenge.</summary>
        CloudReply SignIn(CloudRequest request)
        {
            if (request.Path == "/connect/authorize")
            {
                var page = Authorize(request);
                string code = HttpUtility.ParseQueryString(new Uri(page.Headers["Location"]).Query)["code"];
                lock (Gate)
                    challenges[code] = request.Arg("code_challenge");
                return page;
            }
            if (request.Path != "/connect/token")
                return null;
            if (request.Form("grant_type") == "authorization_code")
            {
                string verifier = request.Form("code_verifier") ?? "";
                string hash = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(verifier))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
                lock (Gate)
                    if (!challenges.Remove(request.Form("code") ?? "", out var challenge) || challenge != hash)
                        return CloudReply.Json(new JsonObject { ["error"] = "invalid_grant" }, 400);
            }
            return Token(request);
        }
    }
}
