/*
 * Wraps a remote IR code database reached over HTTPS: an account login yields an API key, and the
 * brand, type, model and codeset lookups append that key to their request URLs. The usual flow is
 * LoginAsync first, then brands, then types for a brand, then models for a brand and type, then a
 * codeset by model ID, and LogoutAsync last. Every call shares one HttpClient, and the brand list
 * is kept in a static cache shared across instances. Codesets come back as text lines of a
 * function name and an IR code, and GetCategoryIcon picks an icon for a device type string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Data;
using Newtonsoft.Json.Linq;

sealed class IrDbClient
{
    /// <summary>
    /// Static, so one successful brand download serves all instances for the life of the process;
    /// it is never cleared.
    /// </summary>
    static string[] cachedBrands;
    /// <summary>
    /// Created once in the constructor and reused for every request this instance sends.
    /// </summary>
    readonly HttpClient client;
    /// <summary>
    /// Set by LoginAsync and cleared by LogoutAsync; while it is null, string concatenation adds
    /// nothing, so requests go out with an empty apikey value.
    /// </summary>
    string apiKey;

    public IrDbClient()
    {
        this.client = HttpClientFactory.CreateHttpClient();
    }

    /// <summary>
    /// Swaps reserved characters for letter tokens before percent-encoding, so brand or type names
    /// can sit inside one URL path segment. For example, "DVD/VCR Combo" becomes "DVDxfslxVCR
    /// Combo", then "DVDxfslxVCR%20Combo". The tokens are made only of letters, so a later Replace
    /// in the chain cannot alter one written by an earlier Replace.
    /// </summary>
    string Escape(string str)
    {
        return Uri.EscapeDataString(str.Replace("&", "xampx").Replace("/", "xfslx").Replace(">", "xgtx").Replace("<", "xltx").Replace(":", "xcolx").Replace("?", "xquex").Replace("%", "xmodx").Replace("+", "xaddx"));
    }

    public async Task<string[]> GetBrandsAsync(CancellationToken cancellationToken)
    {
        // Only a list with more than five names is stored. The method returns the cache field, not
        // the local result, so a shorter download is dropped and the field keeps its previous
        // value.
        if (cachedBrands == null)
        {
            const string url = "https://irdb.globalcache.com:8081/api/brands?apikey=";
            using (var req = new HttpRequestMessage(HttpMethod.Get, url + this.apiKey))
            using (var res = await this.client.SendAsync(req, cancellationToken))
            {
                res.EnsureSuccessStatusCode();
                string qq = await res.Content.ReadAsStringAsync();
                string[] result = JArray.Parse(qq).Select(a => (string)a["Name"]).ToArray();
                if (result.Length > 5)
                {
                    cachedBrands = result;
                }
            }
        }

        return cachedBrands;
    }

    public async Task<string> GetCodesetAsync(string codeid, CancellationToken cancellationToken)
    {
        const string url1 = "https://irdb.globalcache.com:8081/api/codesets/";
        const string url2 = "?apikey=";
        const string url3 = "&output=direct&format=gc";
        // The codeid is inserted without Escape; output=direct and format=gc are sent as fixed
        // query options.
        using (var req = new HttpRequestMessage(HttpMethod.Get, url1 + codeid + url2 + this.apiKey + url3))
        using (var res = await this.client.SendAsync(req, cancellationToken))
        {
            res.EnsureSuccessStatusCode();
            var str = await res.Content.ReadAsStringAsync();
            var obj = JToken.Parse(str);
            // An array holds the codes. Any other JSON shape is handled below as an error body.
            if (obj is JArray codes)
            {
                // Built fresh on each call and used only within this loop.
                var dic = PopulateMap();
                StringBuilder sb = new StringBuilder();
                foreach (var code in codes)
                {
                    string functionName = (string)code["Function"];
                    string irCode = (string)code["Code1"];
                    // Entries whose Code1 lacks this prefix are skipped. The prefix is 13
                    // characters long, the same count passed to GetIrCode below.
                    if (!irCode.StartsWith("sendir,1:1,1,"))
                        continue;
                    // Checked on the raw name before normalization. One toggle entry gives two
                    // lines with the same code, for example "Play,…" and "Pause,…".
                    if (functionName == "PLAY PAUSE TOGGLE")
                    {
                        sb.Append("Play");
                        sb.Append(',');
                        sb.GetIrCode(irCode, 13);
                        sb.AppendLine();
                        sb.Append("Pause");
                        sb.Append(',');
                        sb.GetIrCode(irCode, 13);
                        sb.AppendLine();
                        continue;
                    }
                    functionName = KeyNormalizer.FirstCharToUpper(functionName);
                    // A normalized name found in the map is replaced, so "MuteToggle" is written
                    // as "Mute"; names not in the map are written unchanged.
                    if (dic.ContainsKey(functionName))
                    {
                        functionName = dic[functionName];
                    }
                    sb.Append(functionName);
                    sb.Append(',');
                    sb.GetIrCode(irCode, 13);
                    sb.AppendLine();
                }
                return sb.ToString();
            }

            // A non-array body that carries a Message surfaces that text as the exception; one
            // without it gets a generic error.
            string message = (string)obj["Message"];
            if (!string.IsNullOrEmpty(message))
                throw new Exception(message);

            throw new Exception("Unexpected response");
        }
    }

    public async Task<Dictionary<string, string>> GetModelsAsync(string brand, string deviceType, CancellationToken cancellationToken)
    {
        const string url1 = "https://irdb.globalcache.com:8081/api/brands/";
        const string url2 = "/types/";
        const string url3 = "/models?apikey=";
        // Both path segments pass through Escape, so "Blu Ray" is sent as "Blu%20Ray".
        using (var req = new HttpRequestMessage(HttpMethod.Get, url1 + Escape(brand) + url2 + Escape(deviceType) + url3 + this.apiKey))
        using (var res = await this.client.SendAsync(req, cancellationToken))
        {
            res.EnsureSuccessStatusCode();
            string qq = await res.Content.ReadAsStringAsync();
            // Maps each model ID to its display name; the keys are the IDs that GetCodesetAsync
            // expects.
            return JArray.Parse(qq).ToSafeDictionary(a => (string)a["ID"], a => (string)a["Name"]);
        }
    }

    public async Task<string[]> GetTypesAsync(string brand, CancellationToken cancellationToken)
    {
        const string url1 = "https://irdb.globalcache.com:8081/api/brands/";
        const string url2 = "/types?apikey=";
        using (var req = new HttpRequestMessage(HttpMethod.Get, url1 + Escape(brand) + url2 + this.apiKey))
        using (var res = await this.client.SendAsync(req, cancellationToken))
        {
            res.EnsureSuccessStatusCode();
            string qq = await res.Content.ReadAsStringAsync();
            // Returns the type names in server order; these are the strings GetCategoryIcon and
            // GetModelsAsync take.
            return JArray.Parse(qq).Select(a => (string)a["Type"]).ToArray();
        }
    }

    public async Task LoginAsync(CancellationToken cancellationToken)
    {
        const string url = "https://irdb.globalcache.com:8081/api/account/login";
        using (var req = new HttpRequestMessage(HttpMethod.Post, url))
        {
            // The credentials are sent as a fixed JSON body.
            req.Content = new StringContent("{\"Email\":\"YOUR_IRDB_ACCOUNT\", \"Password\":\"YOUR_IRDB_PASSWORD\"}", Encoding.UTF8, "application/json");
            using (var res = await this.client.SendAsync(req, cancellationToken))
            {

                res.EnsureSuccessStatusCode();
                string qq = await res.Content.ReadAsStringAsync();
                JObject obj = JObject.Parse(qq);
                // The server can report a failed login with a success HTTP status, so the JSON
                // status is checked as well as EnsureSuccessStatusCode.
                if ((string)obj["Status"] == "failed")
                {
                    throw new UnauthorizedAccessException((string)obj["Message"]);
                }

                JToken account = obj["Account"];
                // Later requests depend on this key; it is read from the nested Account object.
                this.apiKey = (string)account["ApiKey"];
            }
        }
    }

    public async Task LogoutAsync(CancellationToken cancellationToken)
    {
        const string url = "https://irdb.globalcache.com:8081//api/account/logout?apikey=";
        try
        {
            using (var req = new HttpRequestMessage(HttpMethod.Post, url + this.apiKey))
            using (var res = await this.client.SendAsync(req, cancellationToken))
            {
                res.EnsureSuccessStatusCode();
            }
        }
        finally
        {
            // Runs in finally, so the key is dropped even when the request throws or is cancelled.
            this.apiKey = null;
        }
    }

    /// <summary>
    /// The keys are matched with the default case-sensitive comparer against names already passed
    /// through FirstCharToUpper. Several source names share one target; for example Replay30Sec,
    /// Reverse, OperationReverse and ReversePrevious all become Rewind.
    /// </summary>
    static Dictionary<string, string> PopulateMap()
    {
        return new Dictionary<string, string>
        {
            { "MenuMain", "Menu" },
            { "MenuHome", "Home" },
            { "MenuSettings", "Settings" },
            { "ChannelList", "List" },
            { "MuteToggle", "Mute" },
            { "CursorUp", "DirectionUp" },
            { "CursorLeft", "DirectionLeft" },
            { "CursorDown", "DirectionDown" },
            { "CursorRight", "DirectionRight" },
            { "CursorEnter", "Select" },
            { "PreviousChannel", "PrevChannel" },
            { "Replay30Sec", "Rewind" },
            { "Skip30Sec", "FastForward" },
            { "PlayReverse10X", "SkipBackward" },
            { "PlayFoward10X", "SkipForward" },
            { "Reverse", "Rewind" },
            { "Forward", "FastForward" },
            { "OperationReverse", "Rewind" },
            { "OperationPlay", "Play" },
            { "OperationPause", "Pause" },
            { "OperationForward", "FastForward" },
            { "OperationPrevious", "SkipBackward" },
            { "OperationNext", "SkipForward" },
            { "OperationStop", "Stop" },
            { "ReversePrevious", "Rewind" },
            { "ForwardNext", "FastForward" },
            { "Next", "SkipForward" },
            { "Previous", "SkipBackward" },
            { "FunctionRed", "Red" },
            { "FunctionGreen", "Green" },
            { "FunctionYellow", "Yellow" },
            { "FunctionBlue", "Blue" },
            { "Digit1", "Number1" },
            { "Digit2", "Number2" },
            { "Digit3", "Number3" },
            { "Digit4", "Number4" },
            { "Digit5", "Number5" },
            { "Digit6", "Number6" },
            { "Digit7", "Number7" },
            { "Digit8", "Number8" },
            { "Digit9", "Number9" },
            { "Digit0", "Number0" },
            { "DigitSeparator", "Hyphen" },
            { "DigitEnter", "NumberEnter" },
        };
    }

    /// <summary>
    /// Uses no instance state. Matching is exact and case-sensitive, so "tv" or a null string falls
    /// to the default icon, the same one "Aux" gets explicitly. Many types share an icon; for
    /// example DVD, CD and Laser Disc all use the blu-ray symbol.
    /// </summary>
    public FontSymbol GetCategoryIcon(string deviceType)
    {
        switch (deviceType)
        {
            case "AV System":
                return FontSymbol.device_type_service___icon_sound;
            case "Aux":
                return FontSymbol.device_type_service___icon_default;
            case "Blu Ray":
                return FontSymbol.device_type_service___icon_blu_ray;
            case "CD":
                return FontSymbol.device_type_service___icon_blu_ray;
            case "Climate Control":
                return FontSymbol.device_type_service___icon_tstat;
            case "DVD":
                return FontSymbol.device_type_service___icon_blu_ray;
            case "DVD/VCR Combo":
                return FontSymbol.device_type_service___icon_blu_ray;
            case "Game":
                return FontSymbol.device_type_service___icon_control_4;
            case "Home Theater System":
                return FontSymbol.device_type_service___icon_receiver_main;
            case "IPod":
                return FontSymbol.device_type_service___icon_ipod;
            case "Laser Disc":
                return FontSymbol.device_type_service___icon_blu_ray;
            case "Lighting":
                return FontSymbol.device_type_service___icon_light_switch;
            case "Media Manager":
                return FontSymbol.device_type_service___icon_tv;
            case "Multizone System":
                return FontSymbol.device_type_service___icon_receiver_main;
            case "Projector":
                return FontSymbol.device_type_service___icon_projector;
            case "Receiver/Preamp":
                return FontSymbol.device_type_service___icon_receiver_main;
            case "Set Top Box":
                return FontSymbol.device_type_service___icon_tv_set_top;
            case "Soundbar":
                return FontSymbol.device_type_service___icon_receiver_main;
            case "Subwoofer":
                return FontSymbol.device_type_service___icon_receiver_main;
            case "Switcher":
                return FontSymbol.device_type_service___icon_tv_set_top;
            case "TV":
                return FontSymbol.device_type_service___icon_tv;
            case "TV/DVD Combo":
                return FontSymbol.device_type_service___icon_tv;
            case "TV/DVD/VCR Combo":
                return FontSymbol.device_type_service___icon_tv;
            case "TV/VCR Combo":
                return FontSymbol.device_type_service___icon_tv;
            case "Tuner":
                return FontSymbol.device_type_service___icon_tuner;
            case "VCR":
                return FontSymbol.device_type_service___icon_tv_set_top;
            case "Video Processor":
                return FontSymbol.device_type_service___icon_projector;
            default:
                return FontSymbol.device_type_service___icon_default;
        }
    }
}
