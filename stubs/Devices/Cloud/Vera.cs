// Stand-in for Vera's remote access on the mios hosts: the UI5 locator (sta1/sta2.mios.com: this account has no UI5
// unit), the UI7 sign-in (vera-us-oem-autha: the user's SHA-1 password hash with the app's salt, YOUR_UI7_SALT, gives an
// identity), the locator (authd: the account's controller), its device server (the relay server's name) and the relay,
// which answers the controller's data requests (port 3480): alive, sdata (a dimmer and a lock, a scene; a request with
// the current data version waits for a change, at most its timeout), actions and scenes, which change the state.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace AlveMex.Devices
{
    sealed class Vera : CloudVendor
    {
        const string Serial = "45001234", Account = "1234";
        const string DeviceServer = "vera-us-oem-device11.mios.com", RelayServer = "vera-us-oem-relay11.mios.com", EventServer = "vera-us-oem-event11.mios.com";

        readonly JsonArray devices = new JsonArray
        {
            new JsonObject { ["id"] = 3, ["name"] = "Desk Lamp", ["category"] = 2, ["subcategory"] = 2, ["parent"] = 1, ["room"] = 1, ["status"] = "0", ["level"] = "50" },
            new JsonObject { ["id"] = 4, ["name"] = "Front Door", ["category"] = 7, ["subcategory"] = 0, ["parent"] = 1, ["room"] = 1, ["locked"] = "1" },
        };
        int dataVersion = 100;
        readonly long loadTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        TaskCompletionSource changed = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        string identity;

        public override string[] Hosts => new[] { "sta1.mios.com", "sta2.mios.com", "vera-us-oem-autha.mios.com", "vera-us-oem-authd.mios.com", DeviceServer, RelayServer, EventServer };

        public override async Task<CloudReply> Handle(CloudRequest request)
        {
            if (request.Host.StartsWith("sta"))
                return request.Path == "/locator_json.php" ? CloudReply.Json(new JsonObject { ["units"] = new JsonArray() }) : null;
            if (request.Host == "vera-us-oem-autha.mios.com")
            {
                // A wrong user or password: 404, which the app reads as bad credentials.
                string user = Uri.UnescapeDataString(request.Path.Split('/').Last());
                if (!request.Path.StartsWith("/autha/auth/username/") || !string.Equals(user, User, StringComparison.OrdinalIgnoreCase)
                    || request.Arg("SHA1Password") != Sha1(User.ToLowerInvariant() + Password + "YOUR_UI7_SALT"))
                    return CloudReply.Json(new JsonObject { ["error"] = "Invalid credentials" }, 404);
                lock (Gate)
                    identity = Convert.ToBase64String(Encoding.UTF8.GetBytes(new JsonObject { ["PK_Account"] = Account, ["Username"] = User, ["Expires"] = DateTimeOffset.UtcNow.AddDays(1).ToUnixTimeSeconds() }.ToJsonString()));
                return CloudReply.Json(new JsonObject { ["Identity"] = identity, ["IdentitySignature"] = Issue("sig-") });
            }
            if (request.Host == "vera-us-oem-authd.mios.com")
            {
                if (request.Path != "/locator/locator/locator" || request.Arg("PK_Account") != Account)
                    return null;
                return CloudReply.Json(new JsonObject { ["Devices"] = new JsonArray(new JsonObject { ["PK_Device"] = Serial, ["InternalIP"] = "", ["Server_Device"] = DeviceServer, ["Server_Event"] = EventServer }) });
            }
            // The device and relay servers take the identity in the MMSAuth headers.
            lock (Gate)
                if (identity == null || request.Header("MMSAuth") != identity || !Valid(request.Header("MMSAuthSig")))
                    return CloudReply.Text("ERROR: Invalid identity", 401);
            if (request.Host == DeviceServer)
                return request.Path == "/device/device/device/" + Serial ? CloudReply.Json(new JsonObject { ["InternalIP"] = "", ["Server_Relay"] = RelayServer }) : null;
            if (request.Host != RelayServer || request.Path != $"/relay/relay/relay/device/{Serial}/port_3480/data_request")
                return null;
            switch (request.Arg("id"))
            {
                case "alive":
                    return CloudReply.Text("OK");
                case "variableget":
                    return CloudReply.Text("1");
                case "sdata":
                    return await Data(request);
                case "action":
                case "lu_action":
                    return Action(request);
            }
            return CloudReply.Text("ERROR: Unknown request", 200);
        }

        async Task<CloudReply> Data(CloudRequest request)
        {
            Task change;
            lock (Gate)
                change = changed.Task;
            if (request.Arg("dataversion") == dataVersion.ToString() && int.TryParse(request.Arg("timeout"), out int timeout))
                await Task.WhenAny(change, Task.Delay(TimeSpan.FromSeconds(timeout)));
            lock (Gate)
                return CloudReply.Json(new JsonObject
                {
                    ["full"] = request.Arg("dataversion") == null ? 1 : 0, ["temperature"] = "F", ["dataversion"] = dataVersion, ["loadtime"] = loadTime, ["state"] = -1,
                    ["devices"] = devices.DeepClone(), ["scenes"] = new JsonArray(new JsonObject { ["id"] = 1, ["name"] = "Evening", ["room"] = 0 }),
                    ["rooms"] = new JsonArray(new JsonObject { ["id"] = 1, ["name"] = "Office", ["section"] = 1 }),
                });
        }

        /// <summary>SwitchPower1 SetTarget, Dimming1 SetLoadLevelTarget, DoorLock1 SetTarget; RunScene.</summary>
        CloudReply Action(CloudRequest request)
        {
            string service = request.Arg("serviceId"), action = request.Arg("action");
            if (action == "RunScene" || action == "SetHouseMode")
                return Noted(CloudReply.Json(new JsonObject { ["u:" + action + "Response"] = new JsonObject { ["OK"] = "OK" } }), action + " " + (request.Arg("SceneNum") ?? request.Arg("Mode")));
            lock (Gate)
            {
                var device = devices.FirstOrDefault(d => d["id"].ToString() == request.Arg("DeviceNum"));
                (string Field, string Value) change = (service, action) switch
                {
                    ("urn:upnp-org:serviceId:SwitchPower1", "SetTarget") => ("status", request.Arg("newTargetValue")),
                    ("urn:upnp-org:serviceId:Dimming1", "SetLoadLevelTarget") => ("level", request.Arg("newLoadlevelTarget")),
                    ("urn:micasaverde-com:serviceId:DoorLock1", "SetTarget") => ("locked", request.Arg("newTargetValue")),
                    _ => (null, null),
                };
                if (device == null || change.Field == null || device[change.Field] == null || change.Value == null)
                    return CloudReply.Text("ERROR: Invalid Service", 200);
                device[change.Field] = change.Value;
                dataVersion++;
                changed.TrySetResult();
                changed = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
                return Noted(CloudReply.Json(new JsonObject { ["u:" + action + "Response"] = new JsonObject { ["JobID"] = dataVersion.ToString() } }),
                    $"device {device["id"]} {change.Field}={change.Value}");
            }
        }

        static string Sha1(string text) => Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();

        static CloudReply Noted(CloudReply reply, string note)
        {
            reply.Note = note;
            return reply;
        }
    }
}
