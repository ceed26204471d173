// Stand-in for August's cloud (api-production.august.com): the sign-in of one account (its phone number is the cloud
// mode's user), the verification code "texted" to that phone (printed on the console) and the account's two locks, read
// and locked or unlocked through remoteoperate. Tokens go in the x-august-access-token header, both ways.
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace AlveMex.Devices
{
    sealed class August : CloudVendor
    {
        readonly JsonObject locks = new JsonObject
        {
            ["7EDFA9658A5C4D2A96C80AF4AE2D0EE1"] = new JsonObject { ["LockName"] = "Front Door", ["battery"] = 0.87, ["LockStatus"] = new JsonObject { ["status"] = "locked", ["doorState"] = "closed" } },
            ["3F1C2B7A90D84E6B8C5A1D2E3F405162"] = new JsonObject { ["LockName"] = "Back Door", ["battery"] = 0.42, ["LockStatus"] = new JsonObject { ["status"] = "unlocked", ["doorState"] = "init" } },
        };

        /// <summary>Tokens of sessions whose phone is not verified yet, with the code sent for each.</summary>
        readonly Dictionary<string, string> pending = new Dictionary<string, string>();

        public override string[] Hosts => new[] { "api-production.august.com" };

        public override Task<CloudReply> Handle(CloudRequest request)
        {
            string token = request.Header("x-august-access-token");
            lock (Gate)
            {
                if (request.Method == "POST" && request.Path == "/session")
                {
                    // The identifier is "phone:<number>" (or "email:<address>").
                    string identifier = (string)request.Json?["identifier"] ?? "";
                    if (!SignsIn(identifier.Substring(identifier.IndexOf(':') + 1), (string)request.Json["password"]))
                        return Task.FromResult(CloudReply.Json(new JsonObject { ["code"] = "ERRMSG_INVALID_CREDENTIALS", ["message"] = "Invalid phone number or password" }, 401));
                    string session = Issue("aug-");
                    pending[session] = null;
                    var reply = CloudReply.Json(new JsonObject { ["userId"] = "4d7a0b16-a9c3-4b9b-9f5e-5a1c0e7b2d11", ["vPhone"] = false, ["vEmail"] = false, ["vInstallId"] = false });
                    reply.Headers["x-august-access-token"] = session;
                    return Task.FromResult(reply);
                }
                if (request.Method == "POST" && request.Path == "/validation/phone" && token != null && pending.ContainsKey(token))
                {
                    string code = RandomNumberGenerator.GetInt32(100000, 1000000).ToString();
                    pending[token] = code;
                    var reply = CloudReply.Json(new JsonObject { ["code"] = 200 });
                    reply.Note = $"verification code {code} sent to {(string)request.Json?["value"]}";
                    return Task.FromResult(reply);
                }
                if (request.Method == "POST" && request.Path == "/validate/phone" && token != null && pending.TryGetValue(token, out var sent))
                {
                    if (sent == null || (string)request.Json?["code"] != sent)
                        return Task.FromResult(CloudReply.Json(new JsonObject { ["code"] = 96, ["message"] = "Invalid verification code" }, 409));
                    pending.Remove(token);
                    var reply = CloudReply.Json(new JsonObject { ["code"] = 200 });
                    reply.Headers["x-august-access-token"] = Issue("aug-");
                    return Task.FromResult(reply);
                }
                if (!Valid(token) || pending.ContainsKey(token))
                    return Task.FromResult(CloudReply.Json(new JsonObject { ["code"] = 77, ["message"] = "You are not authorized" }, 401));
                if (request.Method == "GET" && request.Path == "/users/locks/mine")
                {
                    var mine = new JsonObject();
                    foreach (var item in locks)
                        mine[item.Key] = new JsonObject { ["LockName"] = item.Value["LockName"].DeepClone(), ["UserType"] = "superuser", ["HouseName"] = "Home" };
                    return Task.FromResult(CloudReply.Json(mine));
                }
                string[] parts = request.Path.Split('/');
                if (request.Method == "GET" && parts.Length == 3 && parts[1] == "locks" && locks[parts[2]] is JsonNode state)
                {
                    var reply = state.DeepClone();
                    reply["LockID"] = parts[2];
                    return Task.FromResult(CloudReply.Json(reply));
                }
                if (request.Method == "PUT" && parts.Length == 4 && parts[1] == "remoteoperate" && locks[parts[2]] is JsonNode target && (parts[3] == "lock" || parts[3] == "unlock"))
                {
                    target["LockStatus"]["status"] = parts[3] + "ed";
                    var reply = CloudReply.Json(new JsonObject { ["status"] = parts[3] == "lock" ? "kAugLockState_Locked" : "kAugLockState_Unlocked", ["doorState"] = target["LockStatus"]["doorState"].DeepClone() });
                    reply.Note = (string)target["LockName"] + " " + parts[3] + "ed";
                    return Task.FromResult(reply);
                }
            }
            return Task.FromResult<CloudReply>(null);
        }
    }
}
