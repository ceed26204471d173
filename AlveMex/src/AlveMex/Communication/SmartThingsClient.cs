using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Net.Http;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
    /// <summary>
    /// SmartThings through the account's SmartApp: signed in through the SmartThings authorization
    /// page with the source's OAuth client id and secret, whose token and SmartApp endpoint are
    /// kept with the source. The devices and routines its variables name are read and commanded
    /// at that endpoint, polled every RefreshRate milliseconds.
    /// </summary>
    internal class SmartThingsClient : SmartThingsHub
    {
        const string RedirectURI = "http://oauth-redirect.example/oauth/smartthings";

        public new AlveMex.Data.SmartThingsClient Data => ((BaseDeviceSource)this).Data as AlveMex.Data.SmartThingsClient;

        public SmartThingsClient(AlveMex.Data.SmartThingsClient data) : base(data, new DefaultVariableGenerator())
        {
        }

        protected override string BaseUrl => Data.Endpoint?.TrimEnd('/');

        protected override string AccessToken => Data.AccessToken;

        protected override int RefreshRate => Data.RefreshRate;

        public override bool CanSyncDeviceObjects => false;

        public override bool UseOAuthEditorForNewDevices => true;

        public override bool RequiresAuthorization() => string.IsNullOrEmpty(Data.AccessToken) || string.IsNullOrEmpty(Data.Endpoint);

        public override AuthorizationRequestedEventArgs CreateAuthorizationRequestedEventArgs()
        {
            return new AuthorizationRequestedEventArgs
            {
                DeviceDescription = Data.Description,
                Title = Name,
                OAuthUri = $"{Data.GetBaseURL()}/oauth/authorize?response_type=code&client_id={Uri.EscapeDataString(Data.OAuthClientID ?? string.Empty)}&scope=app&redirect_uri={Uri.EscapeDataString(RedirectURI)}",
                RedirectUri = RedirectURI,
                OAuthCodeHandler = RequestToken
            };
        }

        /// <summary>
        /// Trades the code for the token, then asks for the SmartApp's endpoint.
        /// </summary>
        async Task RequestToken(string code, CancellationToken cancellationToken)
        {
            var token = await Http.SendJsonAsync(HttpMethod.Post, Data.GetBaseURL() + "/oauth/token", new Dictionary<string, string>
            {
                ["grant_type"] = "authorization_code",
                ["code"] = code,
                ["client_id"] = Data.OAuthClientID,
                ["client_secret"] = Data.OAuthClientSecret,
                ["redirect_uri"] = RedirectURI
            }, null, cancellationToken);
            string accessToken = (string)token["access_token"];
            var endpoints = await Http.SendJsonAsync(HttpMethod.Get, Data.GetBaseURL() + "/api/smartapps/endpoints", null, new Dictionary<string, string> { ["Authorization"] = "Bearer " + accessToken }, cancellationToken);
            Data.AccessToken = accessToken;
            Data.Endpoint = (string)endpoints?.FirstOrDefault()?["uri"];
            deviceService.OnDeviceSettingsChanged(EventArgs.Empty);
        }
    }
}
