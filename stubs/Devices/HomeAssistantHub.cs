// Stand-in for a Home Assistant hub: its websocket API (/api/websocket), sign-in page (/auth/authorize) and token endpoint (/auth/token) on 127.0.0.1, entity states kept in memory.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Devices
{
    static class HomeAssistantHub
    {
        // entity_id -> state object {entity_id, state, attributes, last_changed, last_updated}
        static readonly ConcurrentDictionary<string, JsonObject> states = new ConcurrentDictionary<string, JsonObject>();
        // access tokens handed out by /auth/token, and the refresh token (also accepted as a long-lived token)
        static readonly ConcurrentDictionary<string, bool> accessTokens = new ConcurrentDictionary<string, bool>();
        static readonly List<Action<JsonObject>> subscribers = new List<Action<JsonObject>>();
        static string refreshToken;

        /// <summary>Entities come from a JSON file holding a get_states array (each {entity_id, state, attributes}).</summary>
        public static async Task RunAsync(int port, string token, string statesFile, CancellationToken cancellationToken)
        {
            refreshToken = token;
            if (statesFile != null)
                foreach (JsonObject state in JsonNode.Parse(File.ReadAllText(statesFile)).AsArray())
                    states[(string)state["entity_id"]] = Stamp(state);

            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Console.WriteLine($"home assistant on 127.0.0.1:{port} ({states.Count} entities)");
            using (cancellationToken.Register(() => listener.Stop()))
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    HttpListenerContext context;
                    try { context = await listener.GetContextAsync(); }
                    catch when (cancellationToken.IsCancellationRequested) { break; }
                    _ = Task.Run(() => Handle(context, cancellationToken));
                }
            }
        }

        static JsonObject Stamp(JsonObject state)
        {
            var now = DateTime.UtcNow.ToString("o");
            state["attributes"] ??= new JsonObject();
            state["last_changed"] = now;
            state["last_updated"] = now;
            return state;
        }

        static async Task Handle(HttpListenerContext context, CancellationToken cancellationToken)
        {
            try
            {
                if (context.Request.Url.AbsolutePath == "/api/websocket" && context.Request.IsWebSocketRequest)
                    await Serve((await context.AcceptWebSocketAsync(null)).WebSocket, cancellationToken);
                else if (context.Request.Url.AbsolutePath == "/auth/token" && context.Request.HttpMethod == "POST")
                    await Token(context);
                else if (context.Request.Url.AbsolutePath == "/auth/authorize" && context.Request.QueryString["redirect_uri"] != null)
                    Authorize(context);
                else
                {
                    context.Response.StatusCode = 404;
                    context.Response.Close();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }

        /// <summary>
        /// OAuth authorize page: the user counts as signed in, so the browser is sent straight back
        /// to redirect_uri with the configured token as the code (and the state it was given).
        /// </summary>
        static void Authorize(HttpListenerContext context)
        {
            var query = context.Request.QueryString;
            var location = query["redirect_uri"] + (query["redirect_uri"].Contains('?') ? "&" : "?") + "code=" + Uri.EscapeDataString(refreshToken);
            if (query["state"] != null)
                location += "&state=" + Uri.EscapeDataString(query["state"]);
            Console.WriteLine($"auth/authorize {query["client_id"]}: redirect to {location}");
            context.Response.Redirect(location);
            context.Response.Close();
        }

        /// <summary>OAuth token endpoint: the configured token works as authorization code and as refresh token.</summary>
        static async Task Token(HttpListenerContext context)
        {
            var form = (await new StreamReader(context.Request.InputStream).ReadToEndAsync()).Split('&')
                .Select(p => p.Split('=', 2)).ToDictionary(p => WebUtility.UrlDecode(p[0]), p => p.Length > 1 ? WebUtility.UrlDecode(p[1]) : "");
            form.TryGetValue("grant_type", out var grant);
            var given = grant == "refresh_token" ? form.GetValueOrDefault("refresh_token") : grant == "authorization_code" ? form.GetValueOrDefault("code") : null;
            var body = new JsonObject();
            if (given == refreshToken)
            {
                var access = Guid.NewGuid().ToString("N");
                accessTokens[access] = true;
                body["access_token"] = access;
                body["token_type"] = "Bearer";
                body["expires_in"] = 1800;
                if (grant == "authorization_code")
                    body["refresh_token"] = refreshToken;
            }
            else
            {
                context.Response.StatusCode = 400;
                body["error"] = "invalid_grant";
            }
            Console.WriteLine($"auth/token {grant}: {context.Response.StatusCode}");
            var bytes = Encoding.UTF8.GetBytes(body.ToJsonString());
            context.Response.ContentType = "application/json";
            await context.Response.OutputStream.WriteAsync(bytes);
            context.Response.Close();
        }

        static async Task Serve(WebSocket socket, CancellationToken cancellationToken)
        {
            var sendLock = new SemaphoreSlim(1);
            async Task Send(JsonNode message)
            {
                await sendLock.WaitAsync();
                try { await socket.SendAsync(Encoding.UTF8.GetBytes(message.ToJsonString()), WebSocketMessageType.Text, true, cancellationToken); }
                finally { sendLock.Release(); }
            }
            Action<JsonObject> subscriber = null;
            bool authenticated = false;
            await Send(new JsonObject { ["type"] = "auth_required", ["ha_version"] = "2024.1.0" });
            var buffer = new byte[8192];
            try
            {
                while (socket.State == WebSocketState.Open)
                {
                    var ms = new MemoryStream();
                    WebSocketReceiveResult result;
                    do
                    {
                        result = await socket.ReceiveAsync(buffer, cancellationToken);
                        ms.Write(buffer, 0, result.Count);
                    } while (!result.EndOfMessage);
                    if (result.MessageType == WebSocketMessageType.Close)
                        break;
                    var message = JsonNode.Parse(Encoding.UTF8.GetString(ms.ToArray())).AsObject();
                    var type = (string)message["type"];
                    Console.WriteLine("< " + message.ToJsonString());
                    if (!authenticated)
                    {
                        var token = type == "auth" ? (string)message["access_token"] : null;
                        authenticated = token != null && (accessTokens.ContainsKey(token) || token == refreshToken);
                        await Send(authenticated ? new JsonObject { ["type"] = "auth_ok", ["ha_version"] = "2024.1.0" } : new JsonObject { ["type"] = "auth_invalid", ["message"] = "Invalid access token or password" });
                        if (!authenticated)
                            break;
                        continue;
                    }
                    var id = (int)message["id"];
                    JsonNode answer;
                    switch (type)
                    {
                        case "get_config":
                            answer = new JsonObject { ["unit_system"] = new JsonObject { ["length"] = "km", ["mass"] = "g", ["pressure"] = "Pa", ["temperature"] = "°C", ["volume"] = "L" }, ["time_zone"] = "UTC" };
                            break;
                        case "get_states":
                            answer = new JsonArray(states.Values.Select(s => s.DeepClone()).ToArray());
                            break;
                        case "subscribe_events":
                            if (subscriber == null)
                            {
                                subscriber = e => Send(new JsonObject { ["id"] = id, ["type"] = "event", ["event"] = e.DeepClone() }).Wait();
                                lock (subscribers) subscribers.Add(subscriber);
                            }
                            answer = null;
                            break;
                        case "call_service":
                            if (!CallService((string)message["domain"], (string)message["service"], message["service_data"] as JsonObject ?? new JsonObject(), out var error))
                            {
                                await Send(new JsonObject { ["id"] = id, ["type"] = "result", ["success"] = false, ["error"] = new JsonObject { ["code"] = "not_found", ["message"] = error } });
                                continue;
                            }
                            answer = new JsonObject { ["context"] = new JsonObject { ["id"] = Guid.NewGuid().ToString("N") } };
                            break;
                        default:
                            await Send(new JsonObject { ["id"] = id, ["type"] = "result", ["success"] = false, ["error"] = new JsonObject { ["code"] = "unknown_command", ["message"] = "Unknown command." } });
                            continue;
                    }
                    await Send(new JsonObject { ["id"] = id, ["type"] = "result", ["success"] = true, ["result"] = answer });
                }
            }
            finally
            {
                if (subscriber != null)
                    lock (subscribers) subscribers.Remove(subscriber);
                socket.Dispose();
            }
        }

        /// <summary>
        /// Changes the entity's state the way the service does and pushes a state_changed event:
        /// turn_on/turn_off/toggle set on/off, the cover, lock and set_* services set the state, and
        /// the other fields of service_data become attributes (brightness, position, percentage ...).
        /// </summary>
        static bool CallService(string domain, string service, JsonObject data, out string error)
        {
            error = null;
            var ids = data["entity_id"] is JsonArray array ? array.Select(x => (string)x).ToArray() : new[] { (string)data["entity_id"] };
            foreach (var entityId in ids)
            {
                if (entityId == null || !states.TryGetValue(entityId, out var old))
                {
                    error = $"Entity {entityId} not found";
                    return false;
                }
                var state = (JsonObject)old.DeepClone();
                var attributes = (JsonObject)state["attributes"];
                string newState = (string)state["state"];
                var fields = data.Where(p => p.Key != "entity_id").ToList();
                switch (service)
                {
                    case "turn_on": newState = "on"; break;
                    case "turn_off": newState = "off"; break;
                    case "toggle": newState = newState == "on" ? "off" : "on"; break;
                    case "open_cover": newState = "open"; attributes["current_position"] = 100; break;
                    case "close_cover": newState = "closed"; attributes["current_position"] = 0; break;
                    case "stop_cover": break;
                    case "set_percentage": newState = (int)data["percentage"] > 0 ? "on" : "off"; break;
                    case "set_cover_position": newState = (int)data["position"] > 0 ? "open" : "closed"; break;
                    case "lock": newState = "locked"; break;
                    case "unlock": newState = "unlocked"; break;
                    case "open": newState = "open"; break;
                    case "set_value": newState = data["value"]?.ToString(); fields.Clear(); break;
                    case "select_option": newState = (string)data["option"]; fields.Clear(); break;
                    case "set_datetime": newState = fields.Select(p => p.Value?.ToString()).FirstOrDefault(); fields.Clear(); break;
                }
                if (domain == "scene")
                    newState = DateTime.UtcNow.ToString("o");
                foreach (var field in fields)
                    attributes[field.Key == "position" ? "current_position" : field.Key] = field.Value?.DeepClone();
                state["state"] = newState;
                Stamp(state);
                states[entityId] = state;
                Console.WriteLine($"{domain}.{service} {entityId}: {(string)old["state"]} -> {newState}");
                var e = new JsonObject
                {
                    ["event_type"] = "state_changed",
                    ["data"] = new JsonObject { ["entity_id"] = entityId, ["old_state"] = old.DeepClone(), ["new_state"] = state.DeepClone() },
                    ["origin"] = "LOCAL",
                    ["time_fired"] = DateTime.UtcNow.ToString("o")
                };
                Action<JsonObject>[] current;
                lock (subscribers) current = subscribers.ToArray();
                foreach (var s in current)
                    s(e);
            }
            return true;
        }
    }
}
