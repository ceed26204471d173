using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Communication;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AlveMex.Net.Http
{
    /// <summary>
    /// A request to a cloud service that answers in JSON: a JToken body is sent as JSON, a
    /// dictionary as a form. A status outside 2xx throws DeviceException with the status and the
    /// answer's message (or its text).
    /// </summary>
    static class HttpClientJsonExtensions
    {
        public static async Task<JToken> SendJsonAsync(this HttpClient http, HttpMethod method, string url, object body, IDictionary<string, string> headers, CancellationToken cancellationToken, System.Action<HttpResponseHeaders> readHeaders = null)
        {
            using (var request = new HttpRequestMessage(method, url))
            {
                if (headers != null)
                {
                    foreach (var header in headers)
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                if (body is JToken json)
                    request.Content = new StringContent(json.ToString(Formatting.None), Encoding.UTF8, "application/json");
                else if (body is IDictionary<string, string> form)
                    request.Content = new FormUrlEncodedContent(form);

                using (var response = await http.SendAsync(request, cancellationToken))
                {
                    string text = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                        throw new DeviceException(GetMessage(text) ?? $"{(int)response.StatusCode} {response.ReasonPhrase}", (int)response.StatusCode);
                    readHeaders?.Invoke(response.Headers);
                    return string.IsNullOrWhiteSpace(text) ? null : JToken.Parse(text);
                }
            }
        }

        /// <summary>
        /// Posts a form to an OAuth token endpoint. A refused grant (400, 401) first calls refused
        /// (the source forgets its refresh token, so it asks for the sign-in again), then throws.
        /// </summary>
        public static async Task<JToken> RequestTokensAsync(this HttpClient http, string url, IDictionary<string, string> form, IDictionary<string, string> headers, System.Action refused, CancellationToken cancellationToken)
        {
            try
            {
                return await http.SendJsonAsync(HttpMethod.Post, url, form, headers, cancellationToken);
            }
            catch (DeviceException ex) when (ex.HttpStatusCode == 400 || ex.HttpStatusCode == 401)
            {
                refused();
                throw;
            }
        }

        static string GetMessage(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            try
            {
                var json = JToken.Parse(text) as JObject;
                foreach (var name in new[] { "message", "error_description", "msg", "error" })
                {
                    if (json?[name]?.Type == JTokenType.String)
                        return (string)json[name];
                }
            }
            catch (JsonException)
            {
            }
            return text;
        }
    }
}
