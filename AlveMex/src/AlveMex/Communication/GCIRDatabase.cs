/*
 * Client for a remote IR code database over HTTP that returns JSON. Login stores the API key that
 * every later query appends to its URL, so Login must run before GetBrands, GetTypes, GetModels or
 * GetCodeset. Logout clears the key again. Brand, type and model lookups return lists, and
 * GetCodeset produces the same "Name,code" line text as GCCodeSetConverter, with a larger rename
 * table. GetTypeSymbol is a local map from a device type name to an icon, with no network call.
 */
namespace AlveMex.Communication
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Text;
    using System.Net.Http;
    using HttpClient = System.Net.Http.HttpClient;
    using HttpMethod = System.Net.Http.HttpMethod;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    using System.Linq;

    using Data;

    internal class GCIRDatabase
    {
        private const string BaseUrl = "https://irdb.globalcache.com:8081/";
        private const string Email = "remoteuser";
        private const string Password = "YOUR_IRDB_PASSWORD";

        /// <summary>
        /// Static, so one successful brand list is shared by every instance for the life of the
        /// process.
        /// </summary>
        private static string[] Brands;

        /// <summary>
        /// Taken from HttpClientManager rather than created, so it is not disposed here.
        /// </summary>
        private readonly HttpClient Http;

        /// <summary>
        /// Set by Login and cleared by Logout. While it is null the query strings carry an empty
        /// apikey value.
        /// </summary>
        private string ApiKey;

        public GCIRDatabase()
        {
            this.Http = AlveMex.Net.Http.HttpClientManager.Get();
        }

        /// <summary>
        /// Swaps URL-significant characters for fixed tokens before percent-encoding, so they
        /// survive as path segments. For example, "A&amp;B/C" becomes "AxampxBxfslxC". Because "%"
        /// is replaced first, percent signs from the input never reach EscapeDataString.
        /// </summary>
        private string EscapeParameter(string parameter)
        {
            var escaped = parameter
                .Replace("&", "xampx")
                .Replace("/", "xfslx")
                .Replace(">", "xgtx")
                .Replace("<", "xltx")
                .Replace(":", "xcolx")
                .Replace("?", "xquex")
                .Replace("%", "xmodx")
                .Replace("+", "xaddx");
            return Uri.EscapeDataString(escaped);
        }

        public async Task<string[]> GetBrands(CancellationToken cancellationToken)
        {
            // Only the first successful fetch hits the network; later calls return the cached
            // array.
            if (Brands == null)
            {
                using (var request = new HttpRequestMessage(HttpMethod.Get, $"{BaseUrl}api/brands?apikey={this.ApiKey}"))
                {
                    using (var response = await this.Http.SendAsync(request, cancellationToken))
                    {
                        response.EnsureSuccessStatusCode();
                        var result = await response.Content.ReadAsStringAsync();
                        var brands = JArray.Parse(result).Select(x => (string)x["Name"]).ToArray();
                        // A list of five or fewer names is returned but not cached, so the next
                        // call fetches again.
                        if (brands.Length > 5)
                        {
                            Brands = brands;
                        }
                    }
                }
            }
            return Brands;
        }

        public async Task<string> GetCodeset(
            string codeset,
            CancellationToken cancellationToken)
        {
            // output=direct&format=gc asks for the code set as a JSON array of function/code
            // items; any other JSON shape is treated as an error below.
            using (var request = new HttpRequestMessage(HttpMethod.Get, $"{BaseUrl}api/codesets/{codeset}?apikey={this.ApiKey}&output=direct&format=gc"))
            {
                using (var response = await this.Http.SendAsync(request, cancellationToken))
                {
                    response.EnsureSuccessStatusCode();
                    var result = JToken.Parse(await response.Content.ReadAsStringAsync());
                    if (result is JArray)
                    {
                        var commandMappings = CommandMappings();
                        var stringOutput = new StringBuilder();
                        foreach (var item in (JArray)result)
                        {
                            var functionName = (string)item["Function"];
                            var pronto = (string)item["Code1"];
                            // Items whose Code1 lacks the "sendir,1:1,1," prefix are left out of
                            // the output.
                            if (pronto.StartsWith("sendir,1:1,1,"))
                            {
                                // The single toggle code is written twice, as both Play and Pause,
                                // so either command sends it.
                                if (functionName == "PLAY PAUSE TOGGLE")
                                {
                                    stringOutput.Append("Play");
                                    stringOutput.Append(',');
                                    stringOutput.Append(pronto.Substring(13));
                                    stringOutput.AppendLine();
                                    stringOutput.Append("Pause");
                                    stringOutput.Append(',');
                                    stringOutput.Append(pronto.Substring(13));
                                    stringOutput.AppendLine();
                                    continue;
                                }

                                // Names are normalized by NameGenerator.Generate before the
                                // lookup, so the mapping keys match the generated form, such as
                                // "OperationPlay".
                                functionName = AutoGen.NameGenerator.Generate(functionName);
                                if (commandMappings.ContainsKey(functionName))
                                {
                                    functionName = commandMappings[functionName];
                                }
                                stringOutput.Append(functionName);
                                stringOutput.Append(',');
                                // Substring(13) removes the 13-character prefix, leaving the
                                // frequency and pulse data.
                                stringOutput.Append(pronto.Substring(13));
                                stringOutput.AppendLine();
                            }
                        }
                        return stringOutput.ToString();
                    }
                    // A non-array response is an error object. Its Message text is thrown when
                    // present, otherwise a generic message is thrown.
                    var message = (string)result["Message"];
                    if (!string.IsNullOrEmpty(message))
                    {
                        throw new Exception(message);
                    }
                    throw new Exception("Unexpected response");
                }
            }
        }

        public async Task<Dictionary<string, string>> GetModels(
            string brand,
            string deviceType,
            CancellationToken cancellationToken)
        {
            // Both path segments go through EscapeParameter, so names containing "/" or "&" stay
            // one segment.
            using (var request = new HttpRequestMessage(HttpMethod.Get, $"{BaseUrl}api/brands/{EscapeParameter(brand)}/types/{EscapeParameter(deviceType)}/models?apikey={this.ApiKey}"))
            {
                using (var response = await this.Http.SendAsync(request, cancellationToken))
                {
                    response.EnsureSuccessStatusCode();
                    var result = await response.Content.ReadAsStringAsync();
                    // Keys are model IDs and values are display names. The caller passes an ID
                    // from this result to GetCodeset.
                    return JArray.Parse(result).ToSafeDictionary(x => (string)x["ID"], y => (string)y["Name"]);
                }
            }
        }

        public async Task<string[]> GetTypes(string brand, CancellationToken cancellationToken)
        {
            using (var request = new HttpRequestMessage(HttpMethod.Get, $"{BaseUrl}api/brands/{EscapeParameter(brand)}/types?apikey={this.ApiKey}"))
            {
                using (var response = await this.Http.SendAsync(request, cancellationToken))
                {
                    response.EnsureSuccessStatusCode();
                    var result = await response.Content.ReadAsStringAsync();
                    return JArray.Parse(result).Select(x => (string)x["Type"]).ToArray();
                }
            }
        }

        public async Task Login(CancellationToken cancellationToken)
        {
            using (var request = new HttpRequestMessage(HttpMethod.Post, $"{BaseUrl}api/account/login"))
            {
                var data = "{\"Email\":\"remoteuser\", \"Password\":\"YOUR_IRDB_PASSWORD\"}";
                request.Content = new StringContent(data, Encoding.UTF8, "application/json");
                using (var response = await this.Http.SendAsync(request, cancellationToken))
                {
                    response.EnsureSuccessStatusCode();
                    // A successful HTTP status can still carry Status "failed", which is raised as
                    // UnauthorizedAccessException with the server's message.
                    var result = JObject.Parse(await response.Content.ReadAsStringAsync());
                    if ((string)result["Status"] == "failed")
                    {
                        throw new System.UnauthorizedAccessException((string)result["Message"]);
                    }
                    var account = result["Account"];
                    // Every later request appends this key to its query string.
                    this.ApiKey = (string)account["ApiKey"];
                }
            }
        }

        public async Task Logout(CancellationToken cancellationToken)
        {
            try
            {
                using (var request = new HttpRequestMessage(HttpMethod.Post, $"{BaseUrl}/api/account/logout?apikey={this.ApiKey}"))
                {
                    using (var response = await this.Http.SendAsync(request, cancellationToken))
                    {
                        response.EnsureSuccessStatusCode();
                    }
                }
            }
            finally
            {
                // The key is cleared even when the request fails or is cancelled, so a failed
                // logout still leaves the client logged out.
                this.ApiKey = null;
            }
        }

        /// <summary>
        /// Rebuilt on each GetCodeset call. Several keys share one target, such as Reverse,
        /// OperationReverse, Replay30Sec and ReversePrevious, which all become Rewind.
        /// </summary>
        private static Dictionary<string, string> CommandMappings()
        {
            var mapping = new Dictionary<string, string>
            {
                {"MenuMain", "Menu"},
                {"MenuHome", "Home"},
                {"MenuSettings", "Settings"},
                {"ChannelList", "List"},
                {"MuteToggle", "Mute"},
                {"CursorUp", "DirectionUp"},
                {"CursorLeft", "DirectionLeft"},
                {"CursorDown", "DirectionDown"},
                {"CursorRight", "DirectionRight"},
                {"CursorEnter", "Select"},
                {"PreviousChannel", "PrevChannel"},
                {"Replay30Sec", "Rewind"},
                {"Skip30Sec", "FastForward"},
                {"PlayReverse10X", "SkipBackward"},
                {"PlayFoward10X", "SkipForward"},
                {"Reverse", "Rewind"},
                {"Forward", "FastForward"},
                {"OperationReverse", "Rewind"},
                {"OperationPlay", "Play"},
                {"OperationPause", "Pause"},
                {"OperationForward", "FastForward"},
                {"OperationPrevious", "SkipBackward"},
                {"OperationNext", "SkipForward"},
                {"OperationStop", "Stop"},
                {"ReversePrevious", "Rewind"},
                {"ForwardNext", "FastForward"},
                {"Next", "SkipForward"},
                {"Previous", "SkipBackward"},
                {"FunctionRed", "Red"},
                {"FunctionGreen", "Green"},
                {"FunctionYellow", "Yellow"},
                {"FunctionBlue", "Blue"},
                {"Digit1", "Number1"},
                {"Digit2", "Number2"},
                {"Digit3", "Number3"},
                {"Digit4", "Number4"},
                {"Digit5", "Number5"},
                {"Digit6", "Number6"},
                {"Digit7", "Number7"},
                {"Digit8", "Number8"},
                {"Digit9", "Number9"},
                {"Digit0", "Number0"},
                {"DigitSeparator", "Hyphen"},
                {"DigitEnter", "NumberEnter"},
            };
            return mapping;
        }

        /// <summary>
        /// Matches the exact type string, case included. Families share icons, for example every
        /// disc player maps to Album and audio gear to speaker_group.
        /// </summary>
        public FontSymbol GetTypeSymbol(string type)
        {
            switch (type)
            {
                case "AV System":
                    return FontSymbol.settings_input_hdmi;

                case "Aux":
                    return FontSymbol.settings_input_composite;

                case "Blu Ray":
                    return FontSymbol.Album;

                case "CD":
                    return FontSymbol.Album;

                case "Climate Control":
                    return FontSymbol.settings_remote;

                case "DVD":
                    return FontSymbol.Album;

                case "DVD/VCR Combo":
                    return FontSymbol.Album;

                case "Game":
                    return FontSymbol.videogame_asset;

                case "Home Theater System":
                    return FontSymbol.speaker_group;

                case "IPod":
                    return FontSymbol.MusicNote;

                case "Laser Disc":
                    return FontSymbol.Album;

                case "Lighting":
                    return FontSymbol.lightbulb_outline;

                case "Media Manager":
                    return FontSymbol.TV;

                case "Multizone System":
                    return FontSymbol.speaker_group;

                case "Projector":
                    return FontSymbol.video_label;

                case "Receiver/Preamp":
                    return FontSymbol.speaker_group;

                case "Set Top Box":
                    return FontSymbol.settings_ethernet;

                case "Soundbar":
                    return FontSymbol.speaker_group;

                case "Subwoofer":
                    return FontSymbol.speaker_group;

                case "Switcher":
                    return FontSymbol.settings_ethernet;

                case "TV":
                    return FontSymbol.TV;

                case "TV/DVD Combo":
                    return FontSymbol.TV;

                case "TV/DVD/VCR Combo":
                    return FontSymbol.TV;

                case "TV/VCR Combo":
                    return FontSymbol.TV;

                case "Tuner":
                    return FontSymbol.settings_input_component;

                case "VCR":
                    return FontSymbol.settings_ethernet;

                case "Video Processor":
                    return FontSymbol.video_label;

                default:
                    // Any unlisted type gets the same icon as "Aux".
                    return FontSymbol.settings_input_composite;
            }
        }
    }
}
