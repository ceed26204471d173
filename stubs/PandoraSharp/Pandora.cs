// Stand-in for PandoraSharp: a client of Pandora's JSON API (tuner.pandora.com/services/json/) with the members AlveMex
// calls: partner login and user login (LoginAsync), then station.addFeedback. The partner's name, password and device are
// sent as the YOUR_... placeholders; bodies go as plain JSON (the Blowfish encryption of the real service is left out).
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace PandoraSharp
{
    /// <summary>
    /// The rating sent as feedback for a track of a station.
    /// </summary>
    public enum SongRating
    {
        ban,
        love
    }

    public class PandoraException : Exception
    {
        public PandoraException(string message) : base(message) { }
    }

    /// <summary>
    /// A Pandora account session: sign in with the account's user name and password, then rate
    /// tracks of its stations.
    /// </summary>
    public class Pandora
    {
        const string Endpoint = "https://tuner.pandora.com/services/json/";
        static readonly HttpClient Http = new HttpClient();

        string _partnerId, _partnerAuthToken, _userId, _userAuthToken;
        // The service's clock less this machine's (auth.partnerLogin's syncTime), in seconds.
        long _syncOffset;

        public bool IsLoggedIn { get; private set; }

        long SyncTime => DateTimeOffset.UtcNow.ToUnixTimeSeconds() + _syncOffset;

        public async Task LoginAsync(string username, string password, CancellationToken cancellationToken)
        {
            IsLoggedIn = false;
            var partner = await CallAsync("auth.partnerLogin", new JsonObject
            {
                ["username"] = "YOUR_PANDORA_PARTNER_USERNAME",
                ["password"] = "YOUR_PANDORA_PARTNER_PASSWORD",
                ["deviceModel"] = "YOUR_PANDORA_DEVICE_MODEL",
                ["version"] = "5",
            }, "", cancellationToken);
            _partnerId = (string)partner["partnerId"];
            _partnerAuthToken = (string)partner["partnerAuthToken"];
            _syncOffset = (long)partner["syncTime"] - DateTimeOffset.UtcNow.ToUnixTimeSeconds();

            var user = await CallAsync("auth.userLogin", new JsonObject
            {
                ["loginType"] = "user",
                ["username"] = username,
                ["password"] = password,
                ["partnerAuthToken"] = _partnerAuthToken,
                ["syncTime"] = SyncTime,
            }, "&partner_id=" + _partnerId + "&auth_token=" + Uri.EscapeDataString(_partnerAuthToken), cancellationToken);
            _userId = (string)user["userId"];
            _userAuthToken = (string)user["userAuthToken"];
            IsLoggedIn = true;
        }

        public async Task AddFeedbackAsync(string stationToken, string trackToken, SongRating rating, CancellationToken cancellationToken)
        {
            if (!IsLoggedIn)
                throw new PandoraException("Not signed in to Pandora");
            await CallAsync("station.addFeedback", new JsonObject
            {
                ["stationToken"] = stationToken,
                ["trackToken"] = trackToken,
                ["isPositive"] = rating == SongRating.love,
                ["userAuthToken"] = _userAuthToken,
                ["syncTime"] = SyncTime,
            }, "&partner_id=" + _partnerId + "&user_id=" + _userId + "&auth_token=" + Uri.EscapeDataString(_userAuthToken), cancellationToken);
        }

        /// <summary>
        /// POSTs one method: the answer's result when stat is "ok", else a PandoraException with the service's message.
        /// </summary>
        async Task<JsonNode> CallAsync(string method, JsonObject body, string query, CancellationToken cancellationToken)
        {
            using (var content = new StringContent(body.ToJsonString(), Encoding.UTF8, "text/plain"))
            using (var response = await Http.PostAsync(Endpoint + "?method=" + method + query, content, cancellationToken))
            {
                string text = await response.Content.ReadAsStringAsync(cancellationToken);
                JsonNode answer;
                try { answer = JsonNode.Parse(text); }
                catch (System.Text.Json.JsonException) { throw new PandoraException("Pandora answered " + (int)response.StatusCode + ": " + text); }
                if ((string)answer?["stat"] != "ok")
                    throw new PandoraException((string)answer?["message"] ?? "Pandora answered " + (int)response.StatusCode);
                return answer["result"];
            }
        }
    }
}
