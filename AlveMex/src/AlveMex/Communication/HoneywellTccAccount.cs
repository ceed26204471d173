using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Net.Connectivity;
using AlveMex.Net.Http;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
    /// <summary>
    /// The sign-in shared by the Total Connect Comfort sources (HoneywellTccClient,
    /// HoneywellTccThermostat, HoneywellTccIntl): user name and password are traded for tokens at
    /// the account service (kept in the device settings); each connect renews the access token
    /// and each subclass reads its own API with it.
    /// </summary>
    internal abstract class HoneywellTccAccount : BaseDeviceSource
    {
        protected const string ApiUrl = "https://tccna.honeywell.com";
        const string ClientID = "YOUR_CLIENT_ID";
        const string ClientSecret = "YOUR_CLIENT_SECRET";

        readonly HttpClient _http;
        string _accessToken;

        string RefreshToken { get { return GetSetting(nameof(RefreshToken)); } set { SetSetting(nameof(RefreshToken), value); } }

        protected HoneywellTccAccount(AlveMex.Data.BaseDeviceSource data, BaseVariableGenerator variableGenerator) : base(data, variableGenerator)
        {
            _http = HttpClientManager.Get();
        }

        protected override bool CanConnect => NetworkInformation.IsNetworkAvailable;

        protected abstract string Scope { get; }

        public override bool RequiresAuthorization() => string.IsNullOrEmpty(RefreshToken);

        public override AuthorizationRequestedEventArgs CreateAuthorizationRequestedEventArgs()
        {
            return new UsernameAndPasswordRequestedEventArgs
            {
                Title = Data.Description,
                UsernameCodeHandler = SignIn
            };
        }

        async Task SignIn(string username, string password, CancellationToken cancellationToken)
        {
            await RequestTokens(new Dictionary<string, string> { ["grant_type"] = "password", ["Username"] = username, ["Password"] = password }, cancellationToken);
            await OnSignedIn(cancellationToken);
        }

        /// <summary>
        /// Reads the account (its user id) once the tokens are there.
        /// </summary>
        protected virtual Task OnSignedIn(CancellationToken cancellationToken) => Task.CompletedTask;

        async Task RequestTokens(Dictionary<string, string> form, CancellationToken cancellationToken)
        {
            form["scope"] = Scope;
            var headers = new Dictionary<string, string> { ["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(ClientID + ":" + ClientSecret)) };
            var json = await _http.RequestTokensAsync(ApiUrl + "/Auth/OAuth/Token", form, headers, () => RefreshToken = null, cancellationToken);
            _accessToken = (string)json["access_token"];
            RefreshToken = (string)json["refresh_token"];
            Settings.DeviceSettings.Save();
        }

        protected Task<JToken> Call(HttpMethod method, string path, JObject body, CancellationToken cancellationToken)
        {
            return _http.SendJsonAsync(method, ApiUrl + path, body, new Dictionary<string, string> { ["Authorization"] = "Bearer " + _accessToken }, cancellationToken);
        }

        protected override async Task Connect(CancellationToken cancellationToken)
        {
            await RequestTokens(new Dictionary<string, string> { ["grant_type"] = "refresh_token", ["refresh_token"] = RefreshToken }, cancellationToken);
            await Refresh(cancellationToken);
        }

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            await Task.Delay(30000, cancellationToken);
            await Refresh(cancellationToken);
        }

        protected abstract Task Refresh(CancellationToken cancellationToken);
    }
}
