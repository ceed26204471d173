// Stand-in for Nest's web service (home.nest.com) and the hosts its answers name (the transport server
// frontdoor.transport.home.nest.com, the camera service webapi.camera.home.nest.com and nexusapi.camera.home.nest.com):
// the session sign-in with the account's e-mail and password and two-step verification (the code is printed on this
// console), the session's user id and transport URL, app_launch with a structure, a thermostat (device. and shared.),
// a temperature sensor (kryptonite.) and a camera (quartz.), /v5/put merging a change into an object, and the camera
// sign-in (a cookie) with its cue points (its images, get_image, are not served here).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace AlveMex.Devices
{
    sealed class Nest : CloudVendor
    {
        const string UserId = "5100123";
        const string Transport = "https://frontdoor.transport.home.nest.com";
        const string Nexus = "https://nexusapi.camera.home.nest.com";

        readonly Dictionary<string, JsonObject> objects = new Dictionary<string, JsonObject>
        {
            ["structure.7a1c"] = new JsonObject { ["name"] = "Home", ["away"] = false, ["devices"] = new JsonArray("device.09AA01AC1713045T") },
            ["device.09AA01AC1713045T"] = new JsonObject { ["temperature_scale"] = "C", ["current_humidity"] = 44 },
            ["shared.09AA01AC1713045T"] = new JsonObject
            {
                ["name"] = "Hallway", ["target_temperature_type"] = "heat", ["current_temperature"] = 20.4, ["target_temperature"] = 21.0,
                ["target_temperature_low"] = 19.0, ["target_temperature_high"] = 24.0, ["hvac_heater_state"] = true, ["hvac_ac_state"] = false,
            },
            ["kryptonite.18B4300000A1"] = new JsonObject { ["description"] = "Bedroom", ["battery_level"] = 92, ["current_temperature"] = 18.6, ["structure_id"] = "7a1c" },
            ["quartz.d2f86e90c3b14c1a"] = new JsonObject
            {
                ["name"] = "Front Door", ["nexus_api_http_server_url"] = Nexus, ["cvr_enrolled"] = "10-day", ["streaming_state"] = "streaming-enabled",
            },
        };

        /// <summary>Two-step tokens waiting for their code, with that code.</summary>
        readonly Dictionary<string, string> pins = new Dictionary<string, string>();
        readonly HashSet<string> cookies = new HashSet<string>();

        public override string[] Hosts => new[] { "home.nest.com", "*.home.nest.com" };

        public override Task<CloudReply> Handle(CloudRequest request)
        {
            lock (Gate)
                return Task.FromResult(Answer(request));
        }

        CloudReply Answer(CloudRequest request)
        {
            string where = request.Host + request.Path;
            if (request.Method == "POST" && where == "home.nest.com/session")
            {
                var body = request.Json;
                if (!SignsIn((string)body?["email"], (string)body?["password"]))
                    return CloudReply.Json(new JsonObject { ["status"] = 401, ["error"] = "access_denied", ["message"] = "Incorrect email or password." }, 401);
                // The account has two-step verification: the code goes to the phone, here to the console.
                string token = Issue("2fa-");
                string pin = RandomNumberGenerator.GetInt32(100000, 1000000).ToString();
                pins[token] = pin;
                Console.WriteLine($"nest verification code for {User}: {pin}");
                return CloudReply.Json(new JsonObject { ["2fa_enabled"] = true, ["2fa_token"] = token, ["truncated_phone_number"] = "(•••) •••-••42" });
            }
            if (request.Method == "POST" && where == "home.nest.com/api/0.1/2fa/verify_pin")
            {
                var body = request.Json;
                string token = (string)body?["2fa_token"] ?? "";
                if (!pins.TryGetValue(token, out var pin) || (string)body["pin"] != pin)
                    return CloudReply.Json(new JsonObject { ["status"] = 400, ["error"] = "invalid_pin", ["message"] = "Verification code is invalid." }, 400);
                pins.Remove(token);
                return CloudReply.Json(new JsonObject { ["access_token"] = Issue("b."), ["email"] = User, ["userid"] = UserId, ["expires_in"] = DateTime.UtcNow.AddDays(30).ToString("R") });
            }
            if (where == "webapi.camera.home.nest.com/api/v1/login.login_nest" && request.Method == "POST")
            {
                if (!Valid(request.Form("access_token")))
                    return CloudReply.Json(new JsonObject { ["status"] = 403, ["message"] = "access token is invalid" }, 403);
                string cookie = Issue("");
                cookies.Add(cookie);
                var reply = CloudReply.Json(new JsonObject { ["status"] = 0, ["items"] = new JsonArray(new JsonObject { ["session_token"] = cookie }) });
                reply.Headers["Set-Cookie"] = "website_2=" + cookie + "; Path=/; Secure; HttpOnly";
                return reply;
            }
            if (request.Host == new Uri(Nexus).Host)
                return Camera(request);

            string authorization = request.Header("Authorization") ?? "";
            if (!authorization.StartsWith("Basic ") || !Valid(authorization.Substring(6)))
                return CloudReply.Json(new JsonObject { ["error"] = "unauthorized", ["message"] = "Authorization failed" }, 401);
            if (request.Method == "GET" && where == "home.nest.com/session")
                return CloudReply.Json(new JsonObject { ["userid"] = UserId, ["email"] = User, ["urls"] = new JsonObject { ["transport_url"] = Transport + "/" } });
            if (request.Method == "POST" && where == $"home.nest.com/api/0.1/user/{UserId}/app_launch")
            {
                var types = request.Json?["known_bucket_types"]?.AsArray().Select(t => (string)t).ToList() ?? new List<string>();
                return CloudReply.Json(new JsonObject
                {
                    ["updated_buckets"] = new JsonArray(objects.Where(o => types.Contains(o.Key.Split('.')[0]))
                        .Select(o => (JsonNode)new JsonObject { ["object_key"] = o.Key, ["object_revision"] = 1, ["value"] = o.Value.DeepClone() }).ToArray()),
                    ["service_urls"] = new JsonObject { ["urls"] = new JsonObject { ["transport_url"] = Transport } },
                });
            }
            if (request.Method == "POST" && request.Host == new Uri(Transport).Host && request.Path == "/v5/put")
            {
                var notes = new List<string>();
                foreach (var change in request.Json?["objects"]?.AsArray() ?? new JsonArray())
                {
                    if (!objects.TryGetValue((string)change["object_key"] ?? "", out var target))
                        return CloudReply.Json(new JsonObject { ["error"] = "not_found", ["message"] = "No such object " + change["object_key"] }, 404);
                    foreach (var field in change["value"].AsObject().Where(f => f.Key != "target_change_pending"))
                        target[field.Key] = field.Value.DeepClone();
                    notes.Add(change["object_key"] + " " + change["value"].ToJsonString());
                }
                var reply = CloudReply.Json(new JsonObject { ["objects"] = request.Json["objects"].DeepClone() });
                reply.Note = string.Join("; ", notes);
                return reply;
            }
            return null;
        }

        /// <summary>The camera server: cue points of motion (one an hour, every second one important), with the cookie of the camera sign-in.</summary>
        CloudReply Camera(CloudRequest request)
        {
            string cookie = (request.Header("Cookie") ?? "").Split(';').Select(c => c.Trim()).FirstOrDefault(c => c.StartsWith("website_2="))?.Substring(10);
            if (cookie == null || !cookies.Contains(cookie))
                return CloudReply.Text("unauthorized", 401);
            var camera = objects.FirstOrDefault(o => o.Key == "quartz." + request.Arg("uuid")).Value;
            if (camera == null)
                return CloudReply.Text("no such camera", 404);
            if (request.Path == "/get_cuepoint")
            {
                long start = (long)double.Parse(request.Arg("start_time"), CultureInfo.InvariantCulture), end = (long)double.Parse(request.Arg("end_time"), CultureInfo.InvariantCulture);
                var points = new JsonArray();
                for (long time = start - start % 3600 + 1800, n = 0; time < end; time += 3600, n++)
                    if (time >= start)
                        points.Add(new JsonObject { ["id"] = time, ["time"] = time, ["is_important"] = n % 2 == 0, ["type"] = "motion" });
                return CloudReply.Json(points);
            }
            return null;
        }
    }
}
