using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Net.Http;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
    /// <summary>
    /// Calls on a hub's local web interface (port 8088) that are needed before a hub source
    /// exists.
    /// </summary>
    internal class HarmonyHub
    {
        const int Port = 8088;

        /// <summary>
        /// Asks the hub for its provisioning info and returns the active remote id, which the hub
        /// source needs to open its session.
        /// </summary>
        public static async Task<string> GetRemoteId(string host, CancellationToken cancellationToken)
        {
            using (var request = new HttpRequestMessage(System.Net.Http.HttpMethod.Post, $"http://{host}:{Port}/"))
            {
                request.Headers.TryAddWithoutValidation("Origin", "http://sl.dhg.myharmony.com");
                request.Headers.TryAddWithoutValidation("Accept", "application/json");
                request.Content = new StringContent("{\"id\":1,\"cmd\":\"setup.account?getProvisionInfo\",\"params\":{}}", Encoding.UTF8, "application/json");

                using (var response = await HttpClientManager.Get().SendAsync(request, cancellationToken))
                {
                    response.EnsureSuccessStatusCode();
                    var json = JObject.Parse(await response.Content.ReadAsStringAsync());
                    var remoteId = (string)json["data"]?["activeRemoteId"];
                    if (string.IsNullOrEmpty(remoteId))
                        throw new Exception("The hub at " + host + " did not report a remote id.");
                    return remoteId;
                }
            }
        }
    }
}
