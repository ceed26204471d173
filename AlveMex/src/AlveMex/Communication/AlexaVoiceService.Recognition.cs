/*
 * Holds the Alexa source's setting-backed state, its editor and device plumbing, and the speech
 * recognition call. AccessToken, RefreshToken, Endpoint and ExpireTime read and write through
 * GetSetting and SetSetting, and changes persist when DeviceSettings.Save is called. Recognize
 * refreshes tokens when they have expired and posts a multipart request made of fixed JSON
 * metadata and the caller's audio stream. It then parses the multipart reply for directives and
 * reply audio, and a SetEndpoint directive stores the new endpoint and resends the same audio
 * there. Authorization starts from CreateAuthorizationRequestedEventArgs, whose code handler is
 * RequestTokens.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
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
        /// <summary>
        /// The fixed Recognize event sent as the metadata part; messageId and dialogRequestId are
        /// constant for every request.
        /// </summary>
        private const string SpeechRecognizerRequestJson = "{\"context\":[],\"event\":{\"header\":{\"namespace\":\"SpeechRecognizer\",\"name\":\"Recognize\",\"messageId\":\"messageId-123\",\"dialogRequestId\":\"dialogRequestId-321\"},\"payload\":{\"profile\":\"CLOSE_TALK\",\"format\":\"AUDIO_L16_RATE_16000_CHANNELS_1\"}}}";
        /// <summary>
        /// Hides the base Data with the typed data object, which is null when base.Data is some
        /// other type.
        /// </summary>
        public new Data.AlexaVoiceService Data => base.Data as Data.AlexaVoiceService;
        private HttpClient Http { get; }
        public override bool CanMerge(BaseDeviceSource source)
        {
            return true;
        }

        protected override bool CanConnect => NetworkInformation.IsInternetAvailable;

        private string AccessToken
        {
            get { return GetSetting("AccessToken"); }
            set { SetSetting("AccessToken", value); }
        }

        private string RefreshToken
        {
            get { return GetSetting("RefreshToken"); }
            set { SetSetting("RefreshToken", value); }
        }

        private string Endpoint
        {
            get { return GetSetting("Endpoint"); }
            set { SetSetting("Endpoint", value); }
        }

        /// <summary>
        /// A missing or unparsable setting reads as 0, which lies in the past, so Recognize
        /// refreshes the tokens on first use.
        /// </summary>
        private long ExpireTime
        {
            get { if (!string.IsNullOrEmpty(GetSetting("ExpireTime")) && long.TryParse(GetSetting("ExpireTime"), out long result)) return result; return 0; }
            set { SetSetting("ExpireTime", value.ToString()); }
        }

        public AlexaVoiceService(Data.AlexaVoiceService data) : base(data, new AlexaVariableGenerator())
        {
            // One HttpClient from HttpClientManager serves both the token requests and the
            // recognition requests.
            Http = HttpClientManager.Get();
        }

        internal override Task<IEnumerable<Data.Device>> GetAutoGenObjects(Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            var devices = new List<Data.Device>();
            var dev = new DeviceBuilder("1");
            dev.Name = "Alexa";
            dev.IsAlexa = true;
            devices.Add(dev.Build());
            return Task.FromResult((IEnumerable<Data.Device>)devices);
        }

        public override bool UseOAuthEditorForNewDevices => DeviceService.Current.Platform == MobileOS.Android;
        public override bool CanSyncDeviceObjects => false;
        public override bool CanAddDeviceObjects => true;
        /// <summary>
        /// Opening the new-source editor starts authorization right away when either token is
        /// missing.
        /// </summary>
        internal override void OnNewSourceEditorAppearing()
        {
            base.OnNewSourceEditorAppearing();
            if (RequiresAuthorization())
            {
                Authorize();
            }
        }

        public override IEditor CreateDeviceEditor(Data.Device device)
        {
            return new AlexaDeviceEditor(this.Data, device);
        }

        internal override BaseDeviceVariable CreateVariable(Data.BaseDeviceVariable variableData)
        {
            return new AlexaVariable(this.Data, variableData as Data.AlexaVariable);
        }

        /// <summary>
        /// No connection step is done here; each request carries its own bearer token.
        /// </summary>
        protected override Task Connect(CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }

        public override AuthorizationRequestedEventArgs CreateAuthorizationRequestedEventArgs()
        {
            // scope_data is URL-encoded JSON carrying ProductID and the escaped device serial
            // number; the code returned to the redirect goes to RequestTokens through
            // OAuthCodeHandler.
            var uri = $"https://www.amazon.com/ap/oa?client_id={ClientID}&scope=alexa%3Aall&scope_data=%7B%22alexa%3Aall%22%3A%7B%22productID%22%3A%22{ProductID}%22%2C%22productInstanceAttributes%22%3A%7B%22deviceSerialNumber%22%3A%22{Uri.EscapeDataString(deviceSerialNumber)}%22%7D%7D%7D&response_type=code&redirect_uri={Uri.EscapeDataString(RedirectURI)}";
            return new AuthorizationRequestedEventArgs()
            {
                DeviceDescription = "Alexa",
                OAuthCodeHandler = RequestTokens,
                Title = Name,
                OAuthUri = uri,
                RedirectUri = RedirectURI
            };
        }

        public async Task<SpeechRecognizerResponse> Recognize(Stream audioInputStream, CancellationToken cancellationToken)
        {
            // An ExpireTime of 0 (never set) or any time already reached triggers a refresh before
            // sending.
            if (ExpireTime <= DateTimeOffset.UtcNow.ToUnixTimeSeconds())
            {
                await RefreshTokens(cancellationToken);
            }

            // With no stored endpoint, a default endpoint is used and saved so later calls reuse
            // it.
            if (string.IsNullOrEmpty(Endpoint))
            {
                Endpoint = "https://avs-alexa-na.amazon.com";
                DeviceSettings.Save();
            }
            var url = $"{Endpoint}/v20160207/events";
            var metadata = new StringContent(SpeechRecognizerRequestJson, Encoding.UTF8, "application/json");
            var audio = new StreamContent(audioInputStream);
            // The audio part gets its name "audio" from Content-Disposition, while the metadata
            // part takes its name from the Add call below.
            audio.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = "audio" };
            audio.Headers.TryAddWithoutValidation("Content-Type", "application/octet-stream");

            var content = new MultipartFormDataContent("MULTIPARTBOUNDARY--");
            content.Add(metadata, "metadata");
            content.Add(audio);
            using (var request = new HttpRequestMessage(HttpMethod.Post, url))
            {
                // Chunked transfer with ContentLength cleared lets the audio stream be sent
                // without knowing its length in advance.
                request.Headers.TransferEncodingChunked = true;
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", AccessToken);
                request.Content = content;
                request.Content.Headers.ContentLength = null;

                // ResponseHeadersRead returns once the headers arrive, so the body is read below
                // while the response is still open.
                using (var response = await Http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        // A successful reply that is not multipart is reported as no directives
                        // and no audio, with Audio left null.
                        if (response.Content?.Headers?.ContentType?.MediaType?.StartsWith("multipart", StringComparison.OrdinalIgnoreCase) != true)
                        {
                            return new SpeechRecognizerResponse { HasExpectSpeechDirective = false, HasSpeakDirective = false };
                        }
                        else
                        {
                            var recognizerResponse = new SpeechRecognizerResponse();
                            var streamProvider = await response.Content.ReadAsMultipartAsync();
                            // Each JSON part carries one directive, and the parts are handled in
                            // order.
                            var jsonDatas = streamProvider.Contents.Where(x => x.Headers.ContentType.MediaType.Equals("application/json", StringComparison.OrdinalIgnoreCase));
                            foreach (var jsonDataContent in jsonDatas)
                            {
                                string jsonResponse = await jsonDataContent.ReadAsStringAsync();
                                string directive = (string)JToken.Parse(jsonResponse)?["directive"]?["header"]?["name"];

                                switch (directive)
                                {
                                    // The service names another endpoint: save it, rewind the
                                    // audio when the stream allows it, and resend; flags already
                                    // set from this reply are discarded along with it.
                                    case "SetEndpoint":
                                        Endpoint = (string)JToken.Parse(jsonResponse)?["directive"]?["payload"]?["endpoint"];
                                        DeviceSettings.Save();
                                        if (audioInputStream.CanSeek) audioInputStream.Position = 0;
                                        return await Recognize(audioInputStream, cancellationToken);
                                    case "Speak":
                                        recognizerResponse.HasSpeakDirective = true;
                                        break;
                                    case "ExpectSpeech":
                                        recognizerResponse.HasExpectSpeechDirective = true;
                                        break;
                                }
                            }

                            // The first octet-stream part is the spoken reply; a multipart reply
                            // without one throws even when ExpectSpeech was set.
                            var audioContent = streamProvider.Contents.Where(x => x.Headers.ContentType.MediaType.Equals("application/octet-stream", StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                            if (audioContent == null)
                            {
                                throw new HttpRequestException("Alexa audio not found");
                            }
                            recognizerResponse.Audio = await audioContent.ReadAsStreamAsync();

                            return recognizerResponse;
                        }
                    }
                    else
                    {
                        // A 4xx status clears the tokens and the endpoint before throwing with the
                        // response body as the message.
                        if (response.IsClientError())
                        {
                            ResetAccessTokens();
                        }
                        throw new HttpRequestException(await response.Content.ReadAsStringAsync());
                    }
                }
            }

        }
    }

    /// <summary>
    /// Result of Recognize: directive flags plus the reply audio stream that SetVariableFromView
    /// plays when HasSpeakDirective is set.
    /// </summary>
    class SpeechRecognizerResponse
    {
        public Stream Audio { get; set; }
        public bool HasSpeakDirective { get; set; }
        public bool HasExpectSpeechDirective { get; set; }
    }
}
