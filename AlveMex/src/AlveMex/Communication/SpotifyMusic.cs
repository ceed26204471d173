using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Net.Connectivity;
using AlveMex.Net.Http;

namespace AlveMex.Communication
{
    /// <summary>
    /// The Spotify account of a Sonos household's Spotify service (SonosAccountName and
    /// SonosAccountNumber name the household's account it belongs to). It signs in through the
    /// Spotify authorization page (the tokens are kept in the device settings) and connects once:
    /// the access token is renewed and the account's name and number are read.
    /// </summary>
    internal class SpotifyMusic : BaseDeviceSource
    {
        const string AccountsUrl = "https://accounts.spotify.com";
        const string ApiUrl = "https://api.spotify.com/v1";
        const string ClientID = "YOUR_CLIENT_ID";
        const string ClientSecret = "YOUR_CLIENT_SECRET";
        const string RedirectURI = "http://oauth-redirect.example/oauth/spotify";

        readonly HttpClient _http;

        public new AlveMex.Data.SpotifyMusic Data => base.Data as AlveMex.Data.SpotifyMusic;

        string RefreshToken { get { return GetSetting(nameof(RefreshToken)); } set { SetSetting(nameof(RefreshToken), value); } }

        public string Token { get; private set; }

        public string AccountName { get { return GetSetting(nameof(AccountName)); } internal set { SetSetting(nameof(AccountName), value); } }

        public string AccountNumber { get { return GetSetting(nameof(AccountNumber)); } internal set { SetSetting(nameof(AccountNumber), value); } }

        public SpotifyMusic(AlveMex.Data.SpotifyMusic data) : base(data, new DefaultVariableGenerator())
        {
            _http = HttpClientManager.Get();
        }

        /// <summary>
        /// The source connects once at its start, which asks for no sign-in: without one it
        /// stays unconnected.
        /// </summary>
        protected override bool CanConnect => NetworkInformation.IsNetworkAvailable && !RequiresAuthorization();

        public override bool CanSyncDeviceObjects => false;

        public override bool UseOAuthEditorForNewDevices => true;

        public override bool CanMerge(BaseDeviceSource source) => Data.SonosAccountNumber == ((SpotifyMusic)source).Data.SonosAccountNumber;

        public override bool RequiresAuthorization() => string.IsNullOrEmpty(RefreshToken);

        public override AuthorizationRequestedEventArgs CreateAuthorizationRequestedEventArgs()
        {
            return new AuthorizationRequestedEventArgs
            {
                DeviceDescription = Data.Description,
                Title = Data.DisplayName ?? Name,
                OAuthUri = $"{AccountsUrl}/authorize?response_type=code&client_id={ClientID}&scope={Uri.EscapeDataString("user-read-private streaming")}&redirect_uri={Uri.EscapeDataString(RedirectURI)}",
                RedirectUri = RedirectURI,
                OAuthCodeHandler = (code, cancellationToken) => RequestTokens(new Dictionary<string, string> { ["grant_type"] = "authorization_code", ["code"] = code, ["redirect_uri"] = RedirectURI }, cancellationToken)
            };
        }

        async Task RequestTokens(Dictionary<string, string> form, CancellationToken cancellationToken)
        {
            var headers = new Dictionary<string, string> { ["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(ClientID + ":" + ClientSecret)) };
            var json = await _http.RequestTokensAsync(AccountsUrl + "/api/token", form, headers, () => RefreshToken = null, cancellationToken);
            Token = (string)json["access_token"];
            RefreshToken = (string)json["refresh_token"] ?? RefreshToken;
            Settings.DeviceSettings.Save();
        }

        protected override async Task Connect(CancellationToken cancellationToken)
        {
            await RequestTokens(new Dictionary<string, string> { ["grant_type"] = "refresh_token", ["refresh_token"] = RefreshToken }, cancellationToken);
            var me = await _http.SendJsonAsync(HttpMethod.Get, ApiUrl + "/me", null, new Dictionary<string, string> { ["Authorization"] = "Bearer " + Token }, cancellationToken);
            AccountNumber = (string)me?["id"];
            AccountName = (string)me?["display_name"] ?? AccountNumber;
        }

        protected override Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }
    }
}
