/*
 * Turns a text command into an Alexa request and handles the OAuth tokens that request needs.
 * RequestTokens, which receives an authorization code, and RefreshTokens both build form
 * parameters and hand them to SendTokenRequest. SendTokenRequest posts them, stores the access
 * token, the refresh token and an absolute expiry through the setting-backed properties, and saves
 * DeviceSettings. SetVariableFromView synthesizes the command into a WAV file, reusing an earlier
 * file when there is one, passes it to Recognize and plays the reply when a Speak directive came
 * back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.AutoGen.Objects;
using AlveMex.Data;
using AlveMex.Net.Connectivity;
using AlveMex.Net.Http;
using AlveMex.Settings;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
    internal partial class AlexaVoiceService : BaseDeviceSource
    {
        private const string ClientID = "YOUR_ALEXA_CLIENT_ID";
        private const string ClientSecret = "YOUR_ALEXA_CLIENT_SECRET";
        private const string RedirectURI = "https://oauth.example/oauth/alexa-voice-service";
        private const string ProductID = "YOUR_ALEXA_PRODUCT_ID";
        private const string deviceSerialNumber = "12345";

        /// <summary>
        /// Exchanges the stored refresh token for new tokens; SendTokenRequest writes the results
        /// into settings, so callers read AccessToken afterwards rather than a return value.
        /// </summary>
        private async Task RefreshTokens(CancellationToken cancellationToken)
        {
            var requestBody = new Dictionary<string, string>();
            requestBody.Add("grant_type", "refresh_token");
            requestBody.Add("refresh_token", RefreshToken);
            requestBody.Add("client_id", ClientID);
            requestBody.Add("client_secret", ClientSecret);
            await SendTokenRequest(requestBody, cancellationToken);
        }

        /// <summary>
        /// Serves as the OAuth code handler from CreateAuthorizationRequestedEventArgs;
        /// redirect_uri must match the one sent in the authorization URI.
        /// </summary>
        private async Task RequestTokens(string code, CancellationToken cancellationToken)
        {
            var requestBody = new Dictionary<string, string>();
            requestBody.Add("grant_type", "authorization_code");
            requestBody.Add("code", code);
            requestBody.Add("client_id", ClientID);
            requestBody.Add("client_secret", ClientSecret);
            requestBody.Add("redirect_uri", RedirectURI);
            await SendTokenRequest(requestBody, cancellationToken);
        }

        /// <summary>
        /// Clearing both tokens makes RequiresAuthorization return true, and clearing Endpoint
        /// makes Recognize fall back to its default endpoint on the next call.
        /// </summary>
        private void ResetAccessTokens()
        {
            AccessToken = string.Empty;
            RefreshToken = string.Empty;
            Endpoint = string.Empty;
            DeviceSettings.Save();
        }

        private async Task<JObject> SendTokenRequest(Dictionary<string, string> parameters, CancellationToken cancellationToken)
        {
            using (var request = new HttpRequestMessage(HttpMethod.Post, "https://api.amazon.com/auth/o2/token"))
            {
                request.Content = new FormUrlEncodedContent(parameters);
                using (var response = await Http.SendAsync(request, cancellationToken))
                {
                    // A 4xx reply clears the stored tokens before EnsureSuccessStatusCode throws,
                    // so the next use asks for authorization again.
                    if (response.IsClientError())
                    {
                        ResetAccessTokens();
                    }
                    var responseData = await response.Content.ReadAsStringAsync();
                    response.EnsureSuccessStatusCode();
                    JObject token = JObject.Parse(responseData);
                    AccessToken = (string)token["access_token"];
                    RefreshToken = (string)token["refresh_token"];
                    // The expiry is stored as absolute Unix seconds: at now = 1000 with expires_in
                    // = 3600, ExpireTime becomes 4600, and Recognize refreshes once the clock
                    // reaches 4600.
                    ExpireTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + (int)token["expires_in"];
                    DeviceSettings.Save();
                    return token;
                }
            }
        }

        public override bool RequiresAuthorization()
        {
            if (string.IsNullOrEmpty(AccessToken) || string.IsNullOrEmpty(RefreshToken))
            {
                return true;
            }
            return false;
        }

        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            var av = (AlexaVariable)variable;
            // A non-empty value from the view overrides the variable's configured command.
            var voiceCommand = !string.IsNullOrEmpty(value) ?  value : av.VoiceCommand;
            if (string.IsNullOrEmpty(voiceCommand))
            {
                throw new Exception("Voice Command cannot be empty");
            }
            var playAudioAfter = true;
            // A leading '*' sends the command without playing the reply: "*lights off" is sent as
            // "lights off" with playAudioAfter false.
            if (voiceCommand[0] == '*')
            {
                playAudioAfter = false;
                voiceCommand = voiceCommand.Substring(1);
            }
            var alexaVoiceDir = Path.Combine(Path.GetTempPath(), "Alexa");
            if (!Directory.Exists(alexaVoiceDir))
            {
                Directory.CreateDirectory(alexaVoiceDir);
            }
            // The same command text maps to the same file name, so synthesized audio is reused; if
            // that file has since been deleted, it is synthesized again under the same name.
            if (!FileCache.TryGetValue(voiceCommand, out string fileName))
            {
                fileName = Guid.NewGuid().ToString() + ".wav";
                FileCache[voiceCommand] = fileName;
            }
            var fullFileName = Path.Combine(alexaVoiceDir, fileName);
            if (!File.Exists(fullFileName))
            {
                await DeviceService.Current.AppManager.ConvertTextToAudio(voiceCommand, fullFileName, cancellationToken);
            }
            // Recognize reads this stream and rewinds it when it resends after a SetEndpoint
            // directive.
            using (var audioStream = System.IO.File.OpenRead(fullFileName))
            {
                var response = await Recognize(audioStream, cancellationToken);
                if (response.HasSpeakDirective && playAudioAfter)
                {
                    await DeviceService.Current.AppManager.PlayAudio(response.Audio, cancellationToken);
                }
            }
        }

        /// <summary>
        /// Static, so every instance shares one map from command text to WAV file name in the temp
        /// Alexa folder.
        /// </summary>
        public static readonly Dictionary<string, string> FileCache = new Dictionary<string, string>();
    }
}
