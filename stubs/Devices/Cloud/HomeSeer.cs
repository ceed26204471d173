// Stand-in for HomeSeer's remote access (MyHS, connected2.homeseer.com): the JSON interface of the account's HomeSeer
// system reached through it, answered by the devices of the homeseer mode (HomeSeerServer), signed in with the cloud
// mode's user and password.
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Web;

namespace AlveMex.Devices
{
    sealed class HomeSeer : CloudVendor
    {
        public override string[] Hosts => new[] { "connected2.homeseer.com" };

        public override Task<CloudReply> Handle(CloudRequest request)
        {
            if (request.Path != "/JSON")
                return Task.FromResult<CloudReply>(null);
            var query = HttpUtility.ParseQueryString(request.Query ?? "");
            CloudReply reply;
            if (!SignsIn(query["user"], query["pass"]))
            {
                reply = CloudReply.Json(new JsonObject { ["Response"] = "error, invalid user or password" });
                reply.Note = "refused: " + query["user"];
                return Task.FromResult(reply);
            }
            JsonObject answer;
            lock (HomeSeerServer.gate)
                answer = HomeSeerServer.Answer(query);
            reply = CloudReply.Json(answer);
            reply.Note = query["request"] + (query["ref"] != null ? " ref " + query["ref"] : "") + (query["value"] != null ? " value " + query["value"] : "") + (query["label"] != null ? " label " + query["label"] : "");
            return Task.FromResult(reply);
        }
    }
}
