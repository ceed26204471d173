using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.AutoGen;
using AlveMex.AutoGen.Objects;
using AlveMex.Data;
using AlveMex.Net.Connectivity;
using AlveMex.Net.Http;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
    /// <summary>
    /// August locks. The account signs in with AugustHomeAuth (phone number and password, then the
    /// verification code texted to the phone); the session's access token and user id are kept
    /// with the source. The account's locks are read from users/locks/mine, each lock's state from
    /// locks/{id}, and a lock is locked or unlocked through remoteoperate.
    /// </summary>
    internal class AugustHomeClient : BaseDeviceSource
    {
        const string ApiUrl = "https://api-production.august.com";
        const string ApiKey = "YOUR_API_KEY";

        readonly HttpClient _http;

        /// <summary>
        /// The account's locks by id (their names), and the last state read of each.
        /// </summary>
        readonly Dictionary<string, string> _locks = new Dictionary<string, string>();
        readonly Dictionary<string, JObject> _states = new Dictionary<string, JObject>();
        string _pendingToken;

        public new AlveMex.Data.AugustHomeClient Data => base.Data as AlveMex.Data.AugustHomeClient;

        public AugustHomeClient(AlveMex.Data.AugustHomeClient data) : base(data, new AugustHomeVariableGenerator())
        {
            _http = HttpClientManager.Get();
        }

        protected override bool CanConnect => NetworkInformation.IsNetworkAvailable;

        public override bool CanMerge(BaseDeviceSource source) => Data.UserId == ((AugustHomeClient)source).Data.UserId;

        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
        {
            return new AugustHomeVariable(data as AlveMex.Data.AugustHomeVariable);
        }

        public override bool RequiresAuthorization() => string.IsNullOrEmpty(Data.AccessToken);

        public override AuthorizationRequestedEventArgs CreateAuthorizationRequestedEventArgs()
        {
            var auth = new AugustHomeAuth();
            return new EditDeviceRequestedEventArgs
            {
                Source = this,
                Title = Name,
                Editor = new AuthenticationEditor(Data.Description, auth, cancellationToken => SignIn(auth, cancellationToken))
            };
        }

        /// <summary>
        /// A session whose phone is not verified yet gets a code texted; the next save sends that
        /// code, and its answer carries the verified token.
        /// </summary>
        async Task SignIn(AugustHomeAuth auth, CancellationToken cancellationToken)
        {
            string phone = auth.PhoneNumber?.Trim();
            if (!string.IsNullOrEmpty(auth.VerificationCode) && _pendingToken != null)
            {
                string token = _pendingToken;
                await Call(HttpMethod.Post, "/validate/phone", new JObject { ["code"] = auth.VerificationCode.Trim(), ["phone"] = phone }, token, cancellationToken, headers => token = ReadToken(headers) ?? token);
                _pendingToken = null;
                Data.AccessToken = token;
                return;
            }

            string installId = GetSetting("InstallId");
            if (string.IsNullOrEmpty(installId))
            {
                installId = Guid.NewGuid().ToString();
                SetSetting("InstallId", installId);
                Settings.DeviceSettings.Save();
            }

            string sessionToken = null;
            var session = await Call(HttpMethod.Post, "/session", new JObject { ["installId"] = installId, ["identifier"] = "phone:" + phone, ["password"] = auth.Password }, null, cancellationToken, headers => sessionToken = ReadToken(headers));
            Data.UserId = (string)session?["userId"];
            if ((bool?)session?["vPhone"] == true)
            {
                Data.AccessToken = sessionToken;
                return;
            }

            await Call(HttpMethod.Post, "/validation/phone", new JObject { ["value"] = phone }, sessionToken, cancellationToken);
            _pendingToken = sessionToken;
            throw new Exception($"Enter the verification code sent to {phone}, then save again.");
        }

        static string ReadToken(System.Net.Http.Headers.HttpResponseHeaders headers)
        {
            return headers.TryGetValues("x-august-access-token", out var values) ? values.FirstOrDefault() : null;
        }

        async Task<JToken> Call(HttpMethod method, string path, JObject body, string token, CancellationToken cancellationToken, Action<System.Net.Http.Headers.HttpResponseHeaders> readHeaders = null)
        {
            var headers = new Dictionary<string, string> { ["x-august-api-key"] = ApiKey, ["x-kease-api-key"] = ApiKey, ["accept-version"] = "0.0.1" };
            if (token != null)
                headers["x-august-access-token"] = token;
            try
            {
                return await _http.SendJsonAsync(method, ApiUrl + path, body, headers, cancellationToken, readHeaders);
            }
            catch (DeviceException ex) when (ex.HttpStatusCode == 401 && token == Data.AccessToken)
            {
                // An expired session asks for the sign-in again.
                Data.AccessToken = null;
                throw;
            }
        }

        protected override async Task Connect(CancellationToken cancellationToken)
        {
            _locks.Clear();
            var locks = await Call(HttpMethod.Get, "/users/locks/mine", null, Data.AccessToken, cancellationToken) as JObject;
            foreach (var item in locks?.Properties() ?? Enumerable.Empty<JProperty>())
                _locks[item.Name] = (string)item.Value["LockName"];
            await Refresh(cancellationToken);
        }

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            await Task.Delay(10000, cancellationToken);
            await Refresh(cancellationToken);
        }

        async Task Refresh(CancellationToken cancellationToken)
        {
            foreach (var id in Variables.OfType<AugustHomeVariable>().Select(x => x.Identifier).Distinct().Where(x => x != null).ToList())
                _states[id] = await Call(HttpMethod.Get, "/locks/" + id, null, Data.AccessToken, cancellationToken) as JObject;
            UpdateVariables();
        }

        void UpdateVariables()
        {
            foreach (var variable in Variables.OfType<AugustHomeVariable>())
            {
                _states.TryGetValue(variable.Identifier ?? string.Empty, out var state);
                variable.SetVariable(ReadAttribute(state, variable.Attribute));
            }
        }

        /// <summary>
        /// The lock's answer holds LockStatus (status "locked"/"unlocked", doorState "closed"/"open")
        /// and battery as a fraction, shown in percent.
        /// </summary>
        internal static string ReadAttribute(JObject state, AugustHomeAttribute attribute)
        {
            switch (attribute)
            {
                case AugustHomeAttribute.battery:
                    var battery = (double?)state?["battery"];
                    return battery.HasValue ? Math.Round(battery.Value * 100).ToString(System.Globalization.CultureInfo.InvariantCulture) : null;
                case AugustHomeAttribute.door_state:
                    return (string)state?["LockStatus"]?["doorState"];
                default:
                    return (string)state?["LockStatus"]?["status"];
            }
        }

        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            var augustVariable = (AugustHomeVariable)variable;
            if (augustVariable.Attribute != AugustHomeAttribute.state || (value != "locked" && value != "unlocked"))
                throw new NotSupportedException();

            var answer = await Call(HttpMethod.Put, $"/remoteoperate/{augustVariable.Identifier}/{(value == "locked" ? "lock" : "unlock")}", null, Data.AccessToken, cancellationToken);
            if (_states.TryGetValue(augustVariable.Identifier, out var state) && state?["LockStatus"] is JObject status)
                status["status"] = ((string)answer?["status"])?.IndexOf("Unlocked", StringComparison.OrdinalIgnoreCase) >= 0 ? "unlocked" : value;
            UpdateVariables();
        }

        /// <summary>
        /// Each lock is a device with the lock id as id; one with a door sensor also reports the
        /// door.
        /// </summary>
        internal override async Task<IEnumerable<Device>> GetAutoGenObjects(AlveMex.Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            var list = new List<Device>();
            foreach (var item in _locks)
            {
                var state = await Call(HttpMethod.Get, "/locks/" + item.Key, null, Data.AccessToken, cancellationToken) as JObject;
                string door = ReadAttribute(state, AugustHomeAttribute.door_state);
                list.Add(new DeviceBuilder(item.Key) { Name = item.Value, IsLock = true, IsBattery = true, IsContactSensor = door == "open" || door == "closed" }.Build());
            }
            return list;
        }
    }
}
