/*
 * Finds controllers through the cloud locator services and caches what it learns in
 * AvailableControllers, keyed by serial number or device key. UI5 accounts are listed from a
 * locator host, with a second host as fallback. UI7 accounts first log in with salted SHA-1 hashes
 * of the credentials, then read the account key from the returned identity to list devices.
 * UpdateAvailableControllers refreshes the cache for every distinct account among the configured
 * controllers. GetAvailableSources shows an editor and turns the controllers chosen there into new
 * controller records.
 */
using AlveMex.Data;
using AlveMex.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
    class VeraDiscoveryService : IDiscoveryService
    {
        const string UI7_SALT = "YOUR_UI7_SALT";

        internal HttpClient Http { get; }
        /// <summary>
        /// Shared by the UI5 and UI7 paths, so one key space holds both. Entries are updated in
        /// place, so existing references see new addresses.
        /// </summary>
        internal Dictionary<string, VeraControllerInfo> AvailableControllers { get; }

        /// <summary>
        /// Allows one refresh at a time.
        /// </summary>
        readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);

        public VeraDiscoveryService()
        {
            Http = HttpClientManager.Get();
            AvailableControllers = new Dictionary<string, VeraControllerInfo>();
        }

        public async Task<string> SendRequest(HttpMethod method, string uri, CancellationToken cancellationToken)
        {
            using (HttpRequestMessage request = new HttpRequestMessage(method, uri))
            {
                using (var response = await Http.SendAsync(request, cancellationToken))
                {
                    // A non-success status throws HttpRequestException instead of returning the
                    // body.
                    response.EnsureSuccessStatusCode();
                    return await response.Content.ReadAsStringAsync();
                }
            }
        }

        public async Task UpdateAvailableControllers(CancellationToken cancellationToken)
        {
            // Sampled before waiting. If a refresh is already running, this call waits for it to
            // end and then returns without repeating the work.
            bool executingInAnotherThread = semaphoreSlim.CurrentCount == 0;
            await semaphoreSlim.WaitAsync();

            try 
            {
                if (executingInAnotherThread)
                {
                    // quit because another thread just did the work we were going to do
                    return;
                }

                // Only the most recent failure is kept, and it is thrown after every account has
                // been tried, so one bad account does not block the rest.
                Exception exception = null;

                // Tuples compare by value, so controllers sharing username, password and version
                // are queried once.
                IEnumerable<Tuple<string, string, VeraVersion>> distinctVeraDevices = Devices.Current.Sources.OfType<Data.VeraController>().Select(
                    x => new Tuple<string, string, VeraVersion>(x.UserName, x.Password, x.Version)).Distinct();

                foreach (Tuple<string, string, VeraVersion> vera in distinctVeraDevices)
                {
                    try
                    {
                        switch (vera.Item3)
                        {
                            case VeraVersion.UI5:
                                await UpdateAvailableUI5Controllers(vera.Item1, vera.Item2, cancellationToken);
                                break;
                            case VeraVersion.UI7:
                                await UpdateAvailableUI7Controllers(vera.Item1, vera.Item2, cancellationToken);
                                break;
                            default:
                                throw new NotSupportedException();
                        }
                    }
                    catch (Exception e)
                    {
                        exception = new VeraLocatorException(vera.Item1, e);
                    }
                }

                if (exception != null)
                {
                    throw exception;
                }
            }
            finally 
            {
                semaphoreSlim.Release();
            }
        }

        public async Task<IEnumerable<VeraControllerInfo>> FindNewControllers(string username, string password, CancellationToken cancellationToken)
        {
            List<VeraControllerInfo> updatedControllers = new List<VeraControllerInfo>();

            try
            {
                // Both login styles are tried and each one's failures are swallowed. The result
                // holds whatever succeeded and is empty if both fail.
                updatedControllers.AddRange(await UpdateAvailableUI5Controllers(username, password, cancellationToken));
            }
            catch { }

            try
            {
                updatedControllers.AddRange(await UpdateAvailableUI7Controllers(username, password, cancellationToken));
            }
            catch { }

            return updatedControllers;
        }

        async Task<IEnumerable<VeraControllerInfo>> UpdateAvailableUI5Controllers(string username, string password, CancellationToken cancellationToken)
        {
            string locatorUri;
            
            if (!String.IsNullOrEmpty(username))
            {
                // The username is escaped for use in a query string. Without one, the locator is
                // called with no filter.
                locatorUri = "/locator_json.php?username=" + Uri.EscapeDataString(username);
            }
            else
            {
                locatorUri = "/locator_json.php";
            }

            string response;

            try
            {
                response = await SendRequest(HttpMethod.Get, "https://sta1.mios.com" + locatorUri, cancellationToken);
            }
            catch
            {
                // Any failure on the first host falls back to the second; a failure there
                // propagates to the caller.
                response = await SendRequest(HttpMethod.Get, "https://sta2.mios.com" + locatorUri, cancellationToken);
            }

            List<VeraControllerInfo> updatedControllers = new List<VeraControllerInfo>();
            JArray units = (JArray)JObject.Parse(response)["units"];

            foreach (JObject unit in units)
            {
                string serialNumber = (string)unit["serialNumber"];

                // Existing entries are updated rather than replaced, so the cache keeps one object
                // per serial number.
                if (!AvailableControllers.TryGetValue(serialNumber, out VeraControllerInfo info))
                {
                    info = new VeraControllerInfo(serialNumber);
                    AvailableControllers.Add(serialNumber, info);
                }

                info.IpAddress = (string)unit["ipAddress"];
                info.DeviceServer = (string)unit["active_server"];
                info.Version = VeraVersion.UI5;

                updatedControllers.Add(info);
            }

            return updatedControllers;
        }

        async Task<IEnumerable<VeraControllerInfo>> UpdateAvailableUI7Controllers(string username, string password, CancellationToken cancellationToken)
        {
            VeraIdentity identity = await UpdateHeadersForUI7(username, password, cancellationToken);
            // The identity's MMSAuth value is Base64 of a UTF-8 JSON document, and its PK_Account
            // field names the account whose devices are listed.
            byte[] identityData = Convert.FromBase64String(identity.MMSAuth);
            string identityString = Encoding.UTF8.GetString(identityData, 0, identityData.Length);
            string pkAccount = (string)JObject.Parse(identityString)["PK_Account"];
            string locatorUri = $"https://vera-us-oem-authd.mios.com/locator/locator/locator?PK_Account={pkAccount}";

            JObject response = JObject.Parse(await SendRequest(HttpMethod.Get, locatorUri, cancellationToken));

            List<VeraControllerInfo> updatedControllers = new List<VeraControllerInfo>();
            JArray units = (JArray)response["Devices"];

            foreach (JObject unit in units)
            {
                string pkDevice = (string) unit["PK_Device"];

                // Keyed by PK_Device in the same dictionary as UI5 serial numbers.
                if (!AvailableControllers.TryGetValue(pkDevice, out VeraControllerInfo info))
                {
                    info = new VeraControllerInfo(pkDevice);
                    AvailableControllers.Add(pkDevice, info);
                }

                info.IpAddress = (string)unit["InternalIP"];
                info.DeviceServer = (string)unit["Server_Device"];
                info.EventServer = (string)unit["Server_Event"];
                info.PkAccount = pkAccount;
                // Each controller keeps the account and identity it was found with.
                info.Identity = identity;
                info.Version = VeraVersion.UI7;

                updatedControllers.Add(info);
            }

            return updatedControllers;
        }

        async Task<VeraIdentity> UpdateHeadersForUI7(string username, string password, CancellationToken cancellationToken)
        {
            // http://www.mios.com/wiki/SHA1
            // http://www.htmlgoodies.com/beyond/javascript/community-token-authentication-api.html

            string sha1Pu1 = (username.ToLower() + password + UI7_SALT).CalculateSha1Hash();
            // Two hashes are sent: the one above uses the lower-cased username, this one keeps its
            // case.
            string sha1Pu = (username + password + UI7_SALT).CalculateSha1Hash();
            string locatorUri = $"https://vera-us-oem-autha.mios.com/autha/auth/username/{Uri.EscapeDataString(username)}?SHA1Password={sha1Pu1}&SHA1PasswordCS={sha1Pu}&PK_Oem=1";

            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, locatorUri))
            {
                using (var response = await Http.GetAsync(locatorUri, cancellationToken))
                {
                    // A 404 from the login service is treated as wrong credentials. Any other
                    // failure status throws HttpRequestException on the next call.
                    if (!response.IsSuccessStatusCode && response.StatusCode == System.Net.HttpStatusCode.NotFound)
                    {
                        throw new VeraAuthorizationException("Invalid credentials");
                    }

                    response.EnsureSuccessStatusCode();

                    string responseContent = await response.Content.ReadAsStringAsync();
                    JObject jsonResponse = JObject.Parse(responseContent);

                    // Identity and IdentitySignature from the response body form the identity used
                    // for the locator call.
                    return new VeraIdentity((string) jsonResponse["Identity"], (string) jsonResponse["IdentitySignature"]);
                }
            }
        }

        public async Task<IEnumerable<Data.BaseDeviceSource>> GetAvailableSources(CancellationToken cancellationToken)
        {
            Dictionary<string, Data.BaseDeviceSource> devices = new Dictionary<string, Data.BaseDeviceSource>();
            VeraDiscoveryEditor discoveryEditor = new VeraDiscoveryEditor();

            // Anything other than Save throws TaskCanceledException, so a dismissed editor reads
            // as cancellation.
            if (await DeviceService.Current.AppManager.ShowEditorOnMain(discoveryEditor, new EditorOptions { IsNameEntryVisible = false, IsDeleteButtonVisible = false }) == EditorResult.Save)
            {
                foreach (VeraControllerInfo info in discoveryEditor.Controllers)
                {
                    // A serial number chosen twice yields one controller.
                    if (!devices.ContainsKey(info.SerialNumber))
                    {
                        Data.VeraController controller = new Data.VeraController
                        {
                            DisplayName = AvailableControllers.Count > 1 ? "Vera (" + info.SerialNumber + ")" : "Vera",
                            SerialNumber = info.SerialNumber,
                            Version = info.Version,
                            UserName = discoveryEditor.Username,
                            Password = discoveryEditor.Password,
                            EnableCloudAccess = discoveryEditor.EnableCloudAccess,
                        };

                        // The locator's internal IP becomes the controller's host.
                        controller.Host = info.IpAddress;

                        devices.Add(info.SerialNumber, controller);
                    }
                }
            }
            else
            {
                throw new TaskCanceledException();
            }

            return devices.Values;
        }
    }
}
