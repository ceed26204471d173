/*
 * Links the program to the Netatmo cloud API with OAuth bearer tokens and turns its weather
 * stations, thermostats, radiator valves and cameras into device variables. After the variables
 * load, FinishedLoadingAllVariables sorts them into camera, energy and weather wrappers keyed by
 * device and module id. PrepareWorker then binds energy wrappers to the home and module data
 * fetched from the API. DoWork polls each group on its own refresh window and sleeps three seconds
 * per cycle. Every data request goes through SendRequest, which refreshes the tokens once on a 401
 * or 403. Writes from the view go through SetVariableFromView, which sends setpoint or mode
 * changes and mirrors them into the cached state.
 */
using AlveMex.Net.Http;
using AlveMex.Settings;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
    /// <summary>
    /// Device source whose shared state is the three device arrays, the cached energy home data and
    /// four timestamps that decide when each group is polled again.
    /// </summary>
    internal class NetatmoClient : BaseDeviceSource
    {
        #region Constants

        private const bool TestMode = false;

        private const bool EnableCameras = false;

        /// <summary>
        /// Refresh windows are in minutes and are compared against TimeSpan.TotalMinutes of the
        /// time since the matching timestamp.
        /// </summary>
        private const int EnergyRefreshRate = 3; //  3 minutes.

        private const int SecurityRefreshRate = 10; //  10 minutes.

        private const int WeatherRefreshRate = 10; //  10 minutes.

        #endregion

        #region Constants - Source Connection

        private const string ApiHost = "https://api.netatmo.com";

        private const string ClientID = "YOUR_CLIENT_ID";

        private const string ClientSecret = "YOUR_CLIENT_SECRET";

        private const string RedirectURI = "http://oauth-redirect.example/oauth/netatmo";

        /// <summary>
        /// Space-separated OAuth scopes; they are URI-escaped for the authorize link and sent as-is
        /// in the form-encoded token request.
        /// </summary>
        private const string Scope = "read_station read_thermostat write_thermostat";

        #endregion

        #region Properties

        private NetatmoCameraDevice[] CameraDevices { get; set; }

        private NetatmoEnergyDevice[] EnergyDevices { get; set; }

        /// <summary>
        /// Home, module and room layout from the homesdata call; PrepareWorker and
        /// GetAutoGenObjects read it, and SetVariableFromView needs it to have been bound to the
        /// energy devices.
        /// </summary>
        private NetatmoHomesData EnergyHomesData { get; set; }

        private DateTime EnergyTimestamp { get; set; }

        /// <summary>
        /// Time of the last user write; UpdateEnergyDevices skips a full energy poll for 10 seconds
        /// after it, so a just-sent change is not overwritten by stale status.
        /// </summary>
        private DateTime SetVariableTimestamp { get; set; }

        private NetatmoWeatherDevice[] WeatherDevices { get; set; }

        private DateTime WeatherTimestamp { get; set; }

        private DateTime SecurityTimestamp { get; set; }

        private string AccessToken
        {
            // Stored through the device-source settings under the key "AccessToken";
            // UpdateAuthorizationTokens persists changes by calling DeviceSettings.Save.
            get { return GetSetting(nameof(AccessToken)); }
            set { SetSetting(nameof(AccessToken), value); }
        }

        private string RefreshToken
        {
            get { return GetSetting(nameof(RefreshToken)); }
            set { SetSetting(nameof(RefreshToken), value); }
        }

        private string Email
        {
            // Filled from the account mail in any homesdata, gethomedata or getstationsdata
            // response, and used by CanMerge to tell whether two sources belong to the same
            // account.
            get { return Data.Email; }
            set
            {
                Data.Email = value;
            }
        }

        #endregion

        #region Construction and Initialization

        public NetatmoClient(Data.NetatmoClient data)
            : base(data, new NetatmoVariableGenerator())
        {
            Http = HttpClientManager.Get();
            // Sets all three poll timestamps to DateTime.MinValue, so the first DoWork cycle
            // queries every group at once.
            ResetQueryTimestamps();
        }
        #endregion

        #region Overrides

        protected override bool CanConnect
        {
            get { return Net.Connectivity.NetworkInformation.IsInternetAvailable; }
        }

        protected override bool CheckForThermostatPreset
        {
            get { return true; }
        }

        public override bool CanMerge(BaseDeviceSource source)
        {
            // Two sources merge when their account emails match; the cast throws
            // InvalidCastException if the other source is not a NetatmoClient.
            return Email == ((NetatmoClient)source).Email;
        }

        #endregion

        #region Connect / Disconnect
        protected override Task Connect(CancellationToken cancellationToken)
        {
            //  Ensures that the first attempt to access devices is a complete query instead of playing catch-up.
            SetVariableTimestamp = DateTime.MinValue;

            // Nothing to open: each request carries its own bearer token, so connecting only
            // clears the write timestamp.
            return Task.FromResult(0);
        }

        protected override Task Disconnect(CancellationToken cancellationToken)
        {
            // CameraDevices stays null until FinishedLoadingAllVariables runs, so it is checked
            // before each camera is disconnected.
            if (CameraDevices != null)
            {
                foreach (var device in CameraDevices)
                {
                    device.Disconnect();
                }
            }

            return base.Disconnect(cancellationToken);
        }
        #endregion
        #region Authorization



        /// <summary>
        /// Create remote authorization request event arguments for the implementation of this device source.
        /// </summary>
        /// <returns></returns>
        public override AuthorizationRequestedEventArgs CreateAuthorizationRequestedEventArgs()
        {
            // The user signs in at OAuthUri; the code returned to RedirectUri is handed to
            // RequestTokens, which trades it for access and refresh tokens.
            return new AuthorizationRequestedEventArgs
            {
                DeviceDescription = "Netatmo",
                OAuthCodeHandler = RequestTokens,
                Title = Name,
                OAuthUri = "https://api.netatmo.com/oauth2/authorize?" +
                    $"client_id={ClientID}&" +
                    $"redirect_uri={Uri.EscapeDataString(RedirectURI)}&" +
                    $"scope={Uri.EscapeDataString(Scope)}&" +
                    "state="
                ,
                RedirectUri = RedirectURI,
            };
        }

        public override bool UseOAuthEditorForNewDevices
        {
            get { return true; }
        }

        /// <summary>
        /// Check to if authorization is requred for this device source.
        /// </summary>
        /// <returns></returns>
        public override bool RequiresAuthorization()
        {
            // Authorization is needed when either token is missing, including after the
            // token-clearing paths in SendOAuthRequest and SendRequest.
            if (string.IsNullOrEmpty(AccessToken) || string.IsNullOrEmpty(RefreshToken))
            {
                return true;
            }

            return false;
        }

        #endregion

        #region Sync Variables

        new public Data.NetatmoClient Data
        {
            // Hides the base Data with the Netatmo-specific type; the as cast yields null if the
            // base data is of another type.
            get { return base.Data as Data.NetatmoClient; }
        }

        internal HttpClient Http { get; }

        /// <summary>
        /// Classifies a device's variables by the first attribute name that matches a known list.
        /// Matching is case-sensitive, so "Temperature" means a weather module and "temperature" an
        /// energy module. For example, a group holding only "Humidity" and "CO2" is Weather. A
        /// group with no known attribute is Unknown.
        /// </summary>
        private NetatmoApiType GetApiType(IEnumerable<NetatmoVariable> variables)
        {
            foreach (var variable in variables)
            {
                switch (variable.Attribute)
                {
                    case "AbsolutePressure":
                    case "Noise":
                    case "Temperature":
                    case "sum_rain_24":
                    case "temp_trend":
                    case "sum_rain_1":
                    case "Humidity":
                    case "Pressure":
                    case "min_temp":
                    case "max_temp":
                    case "pressure_trend":
                    case "CO2":
                    case "Rain":
                    case "WindStrength":
                    case "GustStrength":
                    case "WindAngle":
                    case "GustAngle":
                    case "WindDirection":
                        return NetatmoApiType.Weather;

                    case "temperature":
                    case "hold_state":
                    case "boiler_status":
                    case "hold_activity":
                    case "hold_end_time":
                    case "setpoint_temp":
                    case "supported_hold_activities":
                        return NetatmoApiType.Energy;

                    case "VideoStream":
                    case "Events":
                        return NetatmoApiType.Camera;
                }
            }

            return NetatmoApiType.Unknown;
        }

        public override void FinishedLoadingAllVariables()
        {
            base.FinishedLoadingAllVariables();

            // Resets the poll timestamps so the newly built device arrays are queried right away
            // instead of waiting out a refresh window.
            ResetQueryTimestamps();

            // Group the variables by the module they belong to ... whether security camera, energy module/thermostat, or just a weather module.
            var cameraDevices = new List<NetatmoCameraDevice>();
            var energyDevices = new List<NetatmoEnergyDevice>();
            var weatherDevices = new List<NetatmoWeatherDevice>();
            // The anonymous-type key compares by value, so every variable sharing a DeviceID and
            // ModuleID pair lands in one device wrapper.
            foreach (var deviceVariables in Variables.Cast<NetatmoVariable>().GroupBy(x => new { DeviceId = x.DeviceID, ModuleId = x.ModuleID }))
            {
                // Groups classed as Unknown match no case and are dropped, so their variables are
                // never polled.
                switch (GetApiType(deviceVariables))
                {
                    case NetatmoApiType.Camera:
                        cameraDevices.Add(new NetatmoCameraDevice(this, deviceVariables.Key.ModuleId, deviceVariables.ToArray()));
                        continue;
                    case NetatmoApiType.Energy:
                        energyDevices.Add(new NetatmoEnergyDevice(deviceVariables.Key.ModuleId, deviceVariables.ToArray()));
                        continue;
                    case NetatmoApiType.Weather:
                        weatherDevices.Add(new NetatmoWeatherDevice(deviceVariables.Key.DeviceId, deviceVariables.Key.ModuleId, deviceVariables.ToArray()));
                        continue;
                }
            }

            // All three arrays are replaced, never left null, after this point; DoWork and
            // PrepareWorker read their Length directly.
            CameraDevices = cameraDevices.ToArray();
            EnergyDevices = energyDevices.ToArray();
            WeatherDevices = weatherDevices.ToArray();
        }

        internal override BaseDeviceVariable CreateVariable(Data.BaseDeviceVariable data)
        {
            return new NetatmoVariable(data as Data.NetatmoVariable);
        }

        public ICameraConnection GetCamera(string id)
        {
            // Returns null both before the devices are built and when no camera has the given id.
            return CameraDevices?.Where(x => x.Id == id).FirstOrDefault();
        }

        #endregion

        #region WorkerThread DoWork and Related

        /// <summary>
        /// Ask for all the devices that are part of this device source.
        /// </summary>
        /// <param name="sourceData"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        internal override async Task<IEnumerable<Data.Device>> GetAutoGenObjects(Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            var deviceList = new List<Data.Device>();

            // Always refetches the home layout here, which also refreshes EnergyHomesData for
            // PrepareWorker.
            await InitializeEnergyHomesData(cancellationToken);
           
            if (EnergyHomesData.Homes != null)
            {
                foreach (var home in EnergyHomesData.Homes)
                {
                    if (home.Modules != null)
                    {
                        foreach (var module in home.Modules)
                        {
                            // Only thermostats and radiator valves become devices, and only
                            // thermostats get an operating state; any other module type is
                            // skipped.
                            bool isForThermosat = module.Type == "NATherm1";
                            bool isForRadiatorValve = module.Type == "NRV";
                            if (isForThermosat || isForRadiatorValve)
                            {
                                // A module is published only if its RoomId matches a known room,
                                // because the device is named after that room.
                                var room = home.Rooms?.Where(x => x.Id == module.RoomId).FirstOrDefault();
                                if (room != null)
                                {
                                    var device = new AutoGen.Objects.DeviceBuilder(module.Id);
                                    device.Name = room.Name;
                                    device.IsBattery = true;
                                    device.IsTemperatureMeasurement = true;
                                    device.IsThermostatHeatingSetpoint = true;
                                    device.IsThermostatHold = true;
                                    device.IsThermostatOperatingState = isForThermosat;
                                    device.IsThermostatPreset = true;

                                    deviceList.Add(device.Build());
                                }
                            }
                        }
                    }
                }
            }

            foreach (var weatherData in await GetWeatherData(cancellationToken))
            {
                // Weather device ids join station id and module id with "/"; the station itself
                // appears as its own entry in GetWeatherData.
                var device = new AutoGen.Objects.DeviceBuilder($"{weatherData.DeviceId}/{weatherData.ModuleId}");
                device.Name = weatherData.Name;

                if (weatherData.BatteryPercent.HasValue)
                {
                    device.IsBattery = true;
                }

                // Each data type reported by the module turns on the matching capabilities. For
                // example, a module reporting "Temperature" and "Humidity" gets temperature
                // measurement, temperature range and relative humidity. "Wind" and "Rain" each
                // enable several capabilities at once.
                foreach (var dataType in weatherData.DataTypes)
                {
                    switch (dataType)
                    {
                        case "Temperature":
                            device.IsTemperatureMeasurement = true;
                            device.IsTemperatureRange = true;
                            break;
                        case "CO2":
                            device.IsCarbonDioxideMeasurement = true;
                            break;
                        case "Humidity":
                            device.IsRelativeHumidityMeasurement = true;
                            break;
                        case "Noise":
                            device.IsSoundMeasurement = true;
                            break;
                        case "Pressure":
                            device.IsPressureMeasurement = true;
                            break;
                        case "Wind":
                            device.IsWindMeasurement = true;
                            device.IsWindDirectionMeasurement = true;
                            device.IsWindGustMeasurement = true;
                            break;
                        case "Rain":
                            device.IsPrecipitationLevelMeasurement = true;
                            device.IsPrecipitationRateMeasurement = true;
                            break;
                    }
                }

                deviceList.Add(device.Build());
            }

            // Camera discovery runs only when EnableCameras is true; with the constant false, this
            // block is skipped.
            if (EnableCameras)
            {
                foreach (var home in await GetSecurityData(cancellationToken))
                {
                    foreach (var camera in home.Cameras)
                    {
                        var device = new AutoGen.Objects.DeviceBuilder(camera.Id);
                        device.Name = camera.Name;

                        device.IsVideoStream = true;
                        device.IsEvents = true;

                        deviceList.Add(device.Build());
                    }
                }
            }

            return deviceList;
        }

        protected override async Task PrepareWorker(CancellationToken cancellationToken)
        {
            await base.PrepareWorker(cancellationToken);

            #region Energy
            // Energy devices have no home or module data until InitializeData binds them to the
            // matching module by id; SetVariableFromView refuses devices whose HomeData is still
            // null.
            if (EnergyDevices.Length > 0)
            {
                if (EnergyHomesData == null)
                {
                    await InitializeEnergyHomesData(cancellationToken);
                }

                // Initialize now that we have (up to date) home/module data.
                if (EnergyHomesData.Homes != null)
                {
                    foreach (var home in EnergyHomesData.Homes)
                    {
                        if (home.Modules != null)
                        {
                            foreach (var module in home.Modules)
                            {
                                var moduleData = module;

                                foreach (var device in EnergyDevices.Where(x => x.ModuleId == moduleData.Id))
                                {
                                    device.InitializeData(home, moduleData);
                                }
                            }
                        }
                    }
                }
            }

            // Each group refreshes from already-cached data only while its last query is still
            // inside the refresh window. With a MinValue timestamp the elapsed time is huge, so
            // nothing runs before the first poll.
            if ((DateTime.Now.Subtract(EnergyTimestamp).TotalMinutes <= EnergyRefreshRate))
            {
                foreach (var device in EnergyDevices)
                {
                    device.Update();
                }
            }
            #endregion
            #region Security
            if ((DateTime.Now.Subtract(SecurityTimestamp).TotalMinutes <= SecurityRefreshRate))
            {
                foreach (var device in CameraDevices)
                {
                    device.UpdateVariables();
                }
            }
            #endregion
            #region Weather
            if ((DateTime.Now.Subtract(WeatherTimestamp).TotalMinutes <= WeatherRefreshRate))
            {
                foreach (var device in WeatherDevices)
                {
                    device.UpdateVariables();
                }
            }
            #endregion
        }

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            // Each Update method checks its own refresh window, so most three-second cycles send
            // no HTTP request at all.
            if (CameraDevices.Length > 0)
            {
                // Get the security data ...
                await UpdateSecurityDevices(cancellationToken);
            }

            if (EnergyDevices.Length > 0)
            {
                // Get the energy information ...
                await UpdateEnergyDevices(cancellationToken);
            }

            if (WeatherDevices.Length > 0)
            {
                // Get the weather information ...
                await UpdateWeatherDevices(cancellationToken);
            }

            // Give a little delay here.
            await Task.Delay(3000, cancellationToken);
        }

        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            var netatmoVariable = (NetatmoVariable)variable;

            // Only variables of energy modules can be written; a variable with no matching energy
            // device is ignored without error.
            var energyDevice = EnergyDevices.Where(x => x.ModuleId == netatmoVariable.ModuleID).FirstOrDefault();
            if (energyDevice != null)
            {
                if (energyDevice.HomeData == null)
                {
                    throw new NullReferenceException("Netatmo 'HomeData' is null");
                }

                energyDevice.Update();

                // The write timestamp is set before and again after the request, so the 10-second
                // block on energy polling covers the request itself and the time after it.
                SetVariableTimestamp = DateTime.Now;

                switch (netatmoVariable.Attribute)
                {
                    case "setpoint_temp":
                        {
                            // Default to a "manual" temperature setting ... unless we're in a scheduled timeframe, then we go with "override".
                            var tempValue = Math.Max(double.Parse(value), 5); // Don't allow dropping below 5.0C ... otherwise Netatmo can be set into permanent vacation mode.
                            await SetRoomThermPoint(energyDevice, "manual", tempValue, energyDevice.GetDefaultSetpointEndTime(), cancellationToken);
                        }
                        break;
                    case "hold_state":
                        switch (value)
                        {
                            case "TemporaryHold":
                                // A temporary hold keeps the current setpoint and ends it at the
                                // schedule's end time, converted to Unix epoch seconds.
                                await SetRoomThermPoint(energyDevice, "manual", energyDevice.ActualSetpointTemperature, (long)UnixTimeConverter.ConvertToEpochSecondsFromUtcTime(energyDevice.ScheduleEndTime), cancellationToken);
                                break;
                            case "NoHold":
                                // Returning to the schedule sends mode "home" with no temperature;
                                // SetRoomThermPoint then takes the home's current mode and end
                                // time for the local update.
                                await SetRoomThermPoint(energyDevice, "home", null, 0, cancellationToken);
                                break;
                            case "PermanentHold":
                            default:
                                throw new NotSupportedException();
                        }
                        break;
                    case "hold_activity":
                        // Each hold activity maps to a home-wide mode string sent to setthermmode;
                        // any other value throws.
                        if (value == NetatmoStrings.Away)
                        {
                            await SetThermMode(energyDevice, "away", cancellationToken);
                        }
                        else if (value == NetatmoStrings.FrostGuard)
                        {
                            await SetThermMode(energyDevice, "hg", cancellationToken);
                        }
                        else if (value == NetatmoStrings.Schedule)
                        {
                            await SetThermMode(energyDevice, "schedule", cancellationToken);
                        }
                        else
                        {
                            throw new NotSupportedException();
                        }
                        break;
                    default:
                        throw new NotSupportedException();
                }

                SetVariableTimestamp = DateTime.Now;

                // Set a timestamp to trigger a refresh based on the device we just set ... especially when dealing with the boiler which is sometimes slow to update.
                if (energyDevice.IsBoilerStatusChangeExpected())
                {
                    // Backdates the energy timestamp so the next poll fires sooner. Elapsed time
                    // reaches the 3-minute window after 30 seconds: now minus 3 min plus 30 s,
                    // then 30 s later, gives exactly 3 minutes.
                    EnergyTimestamp = DateTime.Now.AddMinutes(-EnergyRefreshRate).AddSeconds(30);
                }
            }
        }

        #endregion

        #region Requests

        internal override IEnumerable<IMediaRenderer> GetMediaRenderers()
        {
            // Camera devices serve as both media renderers and servers; the result is null until
            // the devices are built.
            return CameraDevices;
        }

        internal override IEnumerable<IMediaServer> GetMediaServers()
        {
            return CameraDevices;
        }

        private void ResetQueryTimestamps()
        {
            EnergyTimestamp = DateTime.MinValue;
            SecurityTimestamp = DateTime.MinValue;
            WeatherTimestamp = DateTime.MinValue;
        }

        private void UpdateAuthorizationTokens(string accessToken, string refreshToken)
        {
            AccessToken = accessToken;
            RefreshToken = refreshToken;
            // Both tokens are saved together, so an empty pair also persists and makes
            // RequiresAuthorization return true.
            DeviceSettings.Save();
        }

        private async Task SendOAuthRequest(Dictionary<string, string> parameters, CancellationToken cancellationToken)
        {
            // The token endpoint takes form-encoded parameters; RequestTokens and RefreshTokens
            // differ only in the grant they put in the dictionary.
            using (var request = new HttpRequestMessage(HttpMethod.Post, ApiHost + "/oauth2/token"))
            {

                request.Content = new FormUrlEncodedContent(parameters);

                using (var response = await Http.SendAsync(request, cancellationToken))
                {
                    // A rejected grant clears the stored tokens before EnsureSuccessStatusCode
                    // throws, so the source asks for authorization again.
                    if (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden)
                    {
                        UpdateAuthorizationTokens(string.Empty, string.Empty);
                    }

                    response.EnsureSuccessStatusCode();

                    var rawResponse = await response.Content.ReadAsStringAsync();
                    var json = JObject.Parse(rawResponse);

                    // A successful response replaces both tokens; the refresh token from the
                    // response is stored along with the access token.
                    UpdateAuthorizationTokens((string)json["access_token"], (string)json["refresh_token"]);
                }
            }
        }

        private async Task<string> SendRequest(HttpMethod method, string uri, CancellationToken cancellationToken)
        {
            return await SendRequest(method, uri, null, true, cancellationToken);
        }
        private async Task<string> SendRequest(HttpMethod method, string uri, Dictionary<string, object> queryParameters, CancellationToken cancellationToken)
        {
            return await SendRequest(method, uri, queryParameters, true, cancellationToken);
        }

        /// <summary>
        /// Sends the call with the current bearer token and returns the raw body on success. On a
        /// 401 or 403 with tryAgain set, it refreshes the tokens and repeats the call once with
        /// tryAgain false. A second rejection clears the tokens. Any other failure throws an
        /// Exception carrying the API's error.message, or the raw body if there is none.
        /// </summary>
        private async Task<string> SendRequest(HttpMethod method, string uri, Dictionary<string, object> queryParameters, bool tryAgain, CancellationToken cancellationToken)
        {
            // Query parameters are appended to the path, so the GET calls to setroomthermpoint and
            // setthermmode carry their arguments in the URL.
            var requestUri = ApiHost + HttpUtility.GetUriWithQueryString(uri, queryParameters);

            using (var request = new HttpRequestMessage(method, requestUri))
            {
                request.Headers.Add("Authorization", "Bearer " + AccessToken);

                using (var response = await Http.SendAsync(request, cancellationToken))
                {
                    var rawResponse = await response.Content.ReadAsStringAsync();

                    if (response.IsSuccessStatusCode)
                    {
                        return rawResponse;
                    }

                    if (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden)
                    {
                        if (tryAgain)
                        {
                            // If the refresh itself is rejected, SendOAuthRequest clears the
                            // tokens and throws, and no retry takes place.
                            await RefreshTokens(cancellationToken);
                            return await SendRequest(method, uri, queryParameters, false, cancellationToken);
                        }
                        else
                        {
                            UpdateAuthorizationTokens(string.Empty, string.Empty);
                        }
                    }

                    string message = (string)rawResponse.ToJContainer()?["error"]?["message"];
                    if (message != null)
                    {
                        throw new Exception(message);
                    }
                    else
                    {
                        throw new Exception(rawResponse);
                    }
                }
            }
        }
        #endregion

        #region Requests - Authentication

        /// <summary>
        /// Handler given to the authorization flow: it exchanges the one-time code for tokens, and
        /// the redirect URI and scope must match the ones in the authorize link.
        /// </summary>
        private async Task RequestTokens(string code, CancellationToken cancellationToken)
        {
            var parameters = new Dictionary<string, string>();
            parameters.Add("grant_type", "authorization_code");
            parameters.Add("client_id", ClientID);
            parameters.Add("client_secret", ClientSecret);
            parameters.Add("code", code);
            parameters.Add("redirect_uri", RedirectURI);
            parameters.Add("scope", Scope);
            await SendOAuthRequest(parameters, cancellationToken);
        }

        private async Task RefreshTokens(CancellationToken cancellationToken)
        {
            var parameters = new Dictionary<string, string>();
            parameters.Add("grant_type", "refresh_token");
            parameters.Add("refresh_token", RefreshToken);
            parameters.Add("client_id", ClientID);
            parameters.Add("client_secret", ClientSecret);
            await SendOAuthRequest(parameters, cancellationToken);
        }


        #endregion
        #region WorkerThread.DoWork - SecurityRefreshRate

        private async Task UpdateSecurityDevices(CancellationToken cancellationToken)
        {
            // Polls only after the window has passed (>=), the opposite of PrepareWorker's
            // cached-refresh test; MinValue forces the first poll.
            if (DateTime.Now.Subtract(SecurityTimestamp).TotalMinutes >= SecurityRefreshRate)
            {
                var homes = await GetSecurityData(cancellationToken);

                // Flattens the cameras of every home so each wrapper can be matched by id; cameras
                // not in the response keep their old state.
                var cameras = homes.SelectMany(x => x.Cameras).ToArray();

                foreach (var cameraDevice in CameraDevices)
                {
                    var cameraData = cameras.Where(x => x.Id == cameraDevice.Id).FirstOrDefault();
                    if (cameraData != null)
                    {
                        cameraDevice.Update(cameraData);
                    }
                }

                //  Set the timestamp once the data was retrieved
                SecurityTimestamp = DateTime.Now;
            }
        }

        private async Task<NetatmoSecurityHome[]> GetSecurityData(CancellationToken cancellationToken)
        {
            var response = await SendRequest(HttpMethod.Post, "/api/gethomedata", cancellationToken);
            var responseObject = JObject.Parse(response);

            // Updates the account email whenever the response carries one, keeping CanMerge data
            // current from any API call.
            var email = (string)responseObject?["body"]?["user"]["mail"];
            if (!string.IsNullOrEmpty(email))
            {
                Email = email;
            }

            var homesArray = responseObject?["body"]?["homes"] as JArray;
            if (homesArray != null)
            {
                // Each home object is wrapped separately; null means the response had no homes
                // array.
                return homesArray.Select(x => new NetatmoSecurityHome((JObject)x)).ToArray();
            }
            else
            {
                return null;
            }
        }

        #endregion
        #region WorkerThread.DoWork - EnergyRefreshRate

        private async Task InitializeEnergyHomesData(CancellationToken cancellationToken)
        {
            var response = await SendRequest(HttpMethod.Post, "/api/homesdata", cancellationToken);

            // Replaces the whole cached layout; devices bound in PrepareWorker keep whatever home
            // and module objects they were given.
            EnergyHomesData = new NetatmoHomesData(JObject.Parse(response));

            var email = EnergyHomesData.Email;
            if (!string.IsNullOrEmpty(email))
            {
                Email = email;
            }
        }

        private async Task UpdateEnergyDevices(CancellationToken cancellationToken)
        {
            // Full poll when the window has passed and no write happened in the last 10 seconds;
            // otherwise the else branch only refreshes variables from cached state.
            if (DateTime.Now.Subtract(EnergyTimestamp).TotalMinutes >= EnergyRefreshRate && DateTime.Now.Subtract(SetVariableTimestamp).TotalSeconds >= 10)
            {
                // One homestatus call per home: devices are grouped by home id, and the group's
                // first device supplies the home data they share.
                foreach (var energyDevicesInHome in EnergyDevices.Where(x => x.HomeData != null).GroupBy(x => x.HomeData.Id))
                {
                    var homeData = energyDevicesInHome.First().HomeData;

                    var response = await SendRequest(HttpMethod.Post, "/api/homestatus", new Dictionary<string, object>
                    {   { "home_id", homeData.Id }
                    }
                    , cancellationToken);

                    var homeJson = JObject.Parse(response)?["body"]?["home"] as JObject;
                    if (homeJson != null)
                    {
                        // Device ...

                        var modules = homeJson["modules"] as JArray;
                        if (modules != null)
                        {
                            foreach (var moduleData in modules)
                            {
                                var moduleId = (string)moduleData["id"];

                                // Module status such as battery or boiler state is matched by
                                // module id, room status by the module's room id.
                                foreach (var energyDevice in energyDevicesInHome.Where(x => x.ModuleId == moduleId))
                                {
                                    energyDevice.LoadModuleStatus(moduleData);
                                }
                            }
                        }

                        var roomsArray = homeJson["rooms"] as JArray;
                        if (roomsArray != null)
                        {
                            foreach (var roomData in roomsArray)
                            {
                                // Receive and save energy (therm) mode data
                                var mode = (string)roomData["therm_setpoint_mode"];
                                // Home-wide modes are stored on the home data from whichever room
                                // reports them, so with several rooms the last matching room wins.
                                if ((mode == "away") || (mode == "hg") || (mode == "schedule"))
                                {
                                    homeData.ThermMode = mode;
                                    homeData.ThermModeEndTime = ((long?)roomData["therm_setpoint_end_time"]).GetValueOrDefault();
                                }

                                var roomId = (string)roomData["id"];

                                foreach (var energyDevice in energyDevicesInHome.Where(x => x.ModuleData?.RoomId == roomId))
                                {
                                    energyDevice.LoadRoomStatus(roomData);
                                    energyDevice.Update();
                                }
                            }
                        }
                    }
                }

                // Set only after all homes are processed; an exception above leaves the old
                // timestamp, so the poll is retried on the next cycle.
                EnergyTimestamp = DateTime.Now;
            }
            else
            {
                foreach (var device in EnergyDevices)
                {
                    device.Update();
                }
            }
        }

        /// <summary>
        /// Sets one room's setpoint through the API, then writes the same mode, temperature and end
        /// time into every energy device in that room. The temperature uses invariant culture so
        /// the decimal point is a dot. Without a temperature no temp or endtime is sent, and the
        /// local end time becomes 0.
        /// </summary>
        private async Task SetRoomThermPoint(NetatmoEnergyDevice device, string mode, double? temp, long? endTime, CancellationToken cancellationToken)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("home_id", device.HomeData.Id);
            parameters.Add("room_id", device.ModuleData.RoomId);
            parameters.Add("mode", mode);
            if (temp.HasValue)
            {
                parameters.Add("temp", temp.Value.ToString(CultureInfo.InvariantCulture));
                parameters.Add("endtime", endTime.Value);
            }
            else
            {
                endTime = 0;
            }

            await SendRequest(HttpMethod.Get, "/api/setroomthermpoint", parameters, cancellationToken);

            // Hard Workaround for a bug ...
            //  After the 'setroomthermpoint' request above, sometimes a "GetRoomStatus" request (immediately following and via the periodic call to 'DoUpdate') will return inaccurate data.
            //  The hard workaround is to set the "therm_setpoint_end_time" for the associated devices (on all 'Rooms' in the given 'Home'), as if the 'DoUpdate' never received this new data.
            //
            if (mode == "home")
            {
                // If the mode is 'home' we use the new mode and end time from the associated 'Room' (already set from above)
                mode = device.HomeData.ThermMode;
                endTime = device.HomeData.ThermModeEndTime;
            }

            // Devices are matched by home id and room id, so a thermostat and a valve in one room
            // are updated together.
            foreach (var module in EnergyDevices.Where(x => x.HomeData?.Id == device.HomeData.Id && x.ModuleData?.RoomId == device.ModuleData.RoomId))
            {
                module.LoadSetpointData(mode, temp, endTime.Value);
                module.Update();
            }
        }

        /// <summary>
        /// Changes the mode for the whole home, then clears the mode end time and each device's
        /// setpoint locally, because the mode applies to every room.
        /// </summary>
        private async Task SetThermMode(NetatmoEnergyDevice device, string mode, CancellationToken cancellationToken)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("home_id", device.HomeData.Id);
            parameters.Add("mode", mode);

            await SendRequest(HttpMethod.Get, "/api/setthermmode", parameters, cancellationToken);

            // Handle "global" changes which apply to the whole home or location.
            device.HomeData.ThermMode = mode;
            device.HomeData.ThermModeEndTime = 0;

            // Reflect the change on all associated 'Rooms' objects ... effectively resetting 'ActualSetpointTemperature' and 'ScheduleEndTime'.
            foreach (var module in EnergyDevices.Where(x => x.HomeData?.Id == device.HomeData.Id))
            {
                module.LoadSetpointData(mode, null, 0);
                module.Update();
            }
        }

        #endregion

        #region WorkerThread.DoWork - WeatherRefreshRate

        private async Task<NetatmoWeatherData[]> GetWeatherData(CancellationToken cancellationToken)
        {
            var modules = new List<NetatmoWeatherData>();

            // One station entry is built for the base station and one for each of its modules, all
            // sharing the station's _id.
            var response = await SendRequest(HttpMethod.Post, "/api/getstationsdata", cancellationToken);
            var responseObject = JObject.Parse(response);
            var devicesArray = responseObject?["body"]?["devices"] as JArray;
            
            var email = (string)responseObject?["body"]?["user"]["mail"];
            var administrativeObject = responseObject?["body"]?["user"]["administrative"];

            // Without the account's administrative block (units and locale data) no weather
            // entries are built, though the email below is still stored.
            if (devicesArray != null && administrativeObject != null)
            {
                var administrative = NetatmoAdministrative.Create(administrativeObject);

                if (administrative != null)
                {
                    foreach (var deviceData in devicesArray)
                    {
                        var deviceId = (string)deviceData["_id"];
                        var modulesArray = deviceData["modules"] as JArray;

                        // Stations without a modules array are skipped entirely, base station
                        // included.
                        if (modulesArray != null)
                        {
                            modules.Add(new NetatmoWeatherData(deviceId, deviceData, administrative));

                            foreach (var moduleData in modulesArray)
                            {
                                modules.Add(new NetatmoWeatherData(deviceId, moduleData, administrative));
                            }
                        }
                    }
                }
            }

            if (!string.IsNullOrEmpty(email))
            {
                Email = email;
            }

            return modules.ToArray();
        }

        private async Task UpdateWeatherDevices(CancellationToken cancellationToken)
        {
            // Weather wrappers are matched by both station id and module id, so the base station
            // and each module update on their own.
            if (DateTime.Now.Subtract(WeatherTimestamp).TotalMinutes >= WeatherRefreshRate)
            {
                var data = await GetWeatherData(cancellationToken);

                for (int i = 0; i < data.Length; i++)
                {
                    var weatherModule = data[i];

                    foreach (var device in WeatherDevices.Where(x => x.DeviceId == weatherModule.DeviceId && x.ModuleId == weatherModule.ModuleId))
                    {
                        device.Update(weatherModule);
                    }
                }

                // Reset the timestamp to the current time.
                WeatherTimestamp = DateTime.Now;
            }
        }

        #endregion
    }
}
