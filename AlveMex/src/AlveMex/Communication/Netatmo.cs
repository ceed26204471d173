/*
 * Wraps parsed JSON for a security home and its cameras in read-only objects. The home constructor
 * builds one camera object for each entry of its "cameras" array and passes itself, so every
 * camera keeps a reference back to its home. Cameras is null when the array is absent or is not an
 * array.
 */
using System.Linq;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
    internal class NetatmoSecurityHome
    {
        internal string Id { get; }
        internal string Name { get; }
        internal NetatmoCameraData[] Cameras { get; }
        internal JObject Json { get; }

        internal NetatmoSecurityHome(JObject json)
        {
            Id = (string) json["id"];
            Name = (string) json["name"];
            Cameras = (json["cameras"] as JArray)?.Select(x => new NetatmoCameraData((JObject) x, this)).ToArray();
            Json = json;
        }
    }

    internal class NetatmoCameraData
    {
        internal string Id { get; }
        internal string CameraType { get; }
        internal string Status { get; }
        internal bool IsLocal { get; }
        internal string VpnUrl { get; }
        internal string Name { get; }
        internal NetatmoSecurityHome Home { get; }

        internal NetatmoCameraData(JObject json, NetatmoSecurityHome home)
        {
            Id = (string) json["id"];
            Name = (string) json["name"];
            VpnUrl = (string) json["vpn_url"];
            // A missing or null is_local value reads as false rather than throwing.
            IsLocal = (bool?) json["is_local"] == true;
            Status = (string) json["status"];
            Home = home;
        }
    }
}
