// Stand-in for Philips Hue's bridge discovery (discovery.meethue.com): the bridges the account's network has, each with
// its id and LAN address. The bridge itself is reached on the LAN (http://<internalipaddress>/api), which no mode of
// stubs/Devices answers; the address given is 127.0.0.1, so nothing outside this machine is asked.
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace AlveMex.Devices
{
    sealed class Hue : CloudVendor
    {
        public override string[] Hosts => new[] { "discovery.meethue.com" };

        public override Task<CloudReply> Handle(CloudRequest request)
        {
            if (request.Method != "GET" || request.Path != "/")
                return Task.FromResult<CloudReply>(null);
            return Task.FromResult(CloudReply.Json(new JsonArray(new JsonObject { ["id"] = "001788fffe4a5b6c", ["internalipaddress"] = "127.0.0.1", ["port"] = 443 })));
        }
    }
}
