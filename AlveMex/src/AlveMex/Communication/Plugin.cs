/*
 * Runs a JavaScript plugin in a Jint engine as a device source: the script is taken from the
 * constructor argument or from a file in the project's Scripts folder, host objects are registered
 * as globals, and the script's handlers are called from the base class lifecycle overrides
 * (connect, poll, change request, disconnect, device synchronization). Each handler call goes
 * through ExecutePluginFunction, which cancels the call already running, serializes calls under a
 * lock and gives the script a per-call token. Stored devices are mirrored into the script's
 * devices object once variables are loaded. Script load errors are stored rather than thrown and
 * surface through ValidateEngine when connecting.
 */
using AlveMex.AutoGen;
using AlveMex.AutoGen.Objects;
using AlveMex.Data;
using AlveMex.Net.Connectivity;
using Jint;
using Jint.Native;
using Jint.Runtime.Interop;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
    class Plugin : BaseDeviceSource
    {
        /// <summary>
        /// Write delay returned while _plugin is still null, which is the case while the base
        /// constructor runs, before this class's constructor body has assigned it.
        /// </summary>
        internal const int DefaultChangeInterval = 250;

        /// <summary>
        /// Held for the whole of each handler call so script code runs on the engine one call at a
        /// time.
        /// </summary>
        private readonly object _lock = new();
        /// <summary>
        /// Error from the last UpdateEngine, or null after a successful load; ValidateEngine
        /// rethrows it.
        /// </summary>
        private Exception _engineException;

        /// <summary>
        /// Hides the base Data with the plugin-specific type; the as cast gives null if the base
        /// data is of another type.
        /// </summary>
        public new Data.Plugin Data => base.Data as Data.Plugin;

        /// <summary>
        /// The script can set plugin.ChangeInterval to control the spacing between consecutive
        /// writes.
        /// </summary>
        public override int DelayBetweenConsecutiveWrites
        {
            get
            {
                if (_plugin is null)
                    return DefaultChangeInterval;

                return _plugin.ChangeInterval;
            }
        }

        /// <summary>
        /// _console and _plugin must exist before UpdateEngine, because it registers them as script
        /// globals. A failed load does not throw here; the error is kept for ValidateEngine.
        /// </summary>
        public Plugin(Data.Plugin data, string code = null) : base(data, new PluginVariableGenerator())
        {
            _console = new JSConsole();
            _plugin = new JSPlugin(new JSSettings(Data));
            _plugin.Devices = new JSDevices(_engine);

            UpdateEngine(code);
        }

        public IDictionary<string, object> GetDefaultSettings()
        {
            return _plugin.DefaultSettings;
        }

        public string GetPluginName()
        {
            return _plugin.Name;
        }

        /// <summary>
        /// Connect calls this first, so a script that failed to load makes every connect attempt
        /// fail with the stored error.
        /// </summary>
        public void ValidateEngine()
        {
            if (_engineException is not null)
                throw _engineException;
        }

        /// <summary>
        /// A connection is only attempted while a network is available.
        /// </summary>
        protected override bool CanConnect => NetworkInformation.IsNetworkAvailable;

        /// <summary>
        /// Device objects are only synchronized when this plugin's data is one of the registered
        /// sources.
        /// </summary>
        public override bool CanSyncDeviceObjects => AlveMex.Data.Devices.Current.Sources.Contains(Data);

        /// <summary>
        /// Plugin sources are never merged with other sources.
        /// </summary>
        public override bool CanMerge(BaseDeviceSource source)
        {
            return false;
        }

        /// <summary>
        /// Each variable becomes a PluginVariable, which carries the device ID and attribute used
        /// to route change requests.
        /// </summary>
        internal override BaseDeviceVariable CreateVariable(Data.BaseDeviceVariable data)
        {
            return new PluginVariable(data as Data.PluginVariable);
        }

        /// <summary>
        /// Synchronization runs on the thread pool, so the script's synchronous work does not block
        /// the caller; the inner task is already complete when awaited.
        /// </summary>
        internal override async Task<IEnumerable<Data.Device>> GetAllDeviceObjects(CancellationToken cancellationToken)
        {
            return await Task.Run(() =>
            {
                return SynchronizeDeviceObjects(cancellationToken);
            });
        }

        /// <summary>
        /// ToArray snapshots the keys first, so properties are not removed from the object while it
        /// is being enumerated.
        /// </summary>
        private void ClearPluginDevices()
        {
            foreach (var jsDevice in _plugin.Devices.GetOwnProperties().ToArray())
            {
                _plugin.Devices.RemoveOwnProperty(jsDevice.Key);
            }
        }

        private Task<IEnumerable<Data.Device>> SynchronizeDeviceObjects(CancellationToken cancellationToken)
        {
            var devices = new List<Data.Device>();
            // A script without an OnSynchronizeDevices handler cannot supply devices, so this
            // fails with NotImplementedException.
            if (_plugin.OnSynchronizeDevices is null)
                throw new NotImplementedException();
            if (_plugin.OnSynchronizeDevices is not null)
            {
                // The live devices object is set aside and an empty one swapped in, so the script
                // registers discovered devices into a clean object; the finally block restores the
                // live one even if the script throws or is cancelled.
                var previousDevices = _plugin.Devices;
                _plugin.Devices = new JSDevices(_engine);
                try
                {
                    ExecutePluginFunction(() =>
                    {
                        _plugin.OnSynchronizeDevices();
                    }, cancellationToken);

                    // Each own property the script added during synchronization becomes one
                    // Data.Device.
                    foreach (var jsDevice in _plugin.Devices.GetOwnProperties())
                    {
                        var d = _plugin.Devices.Get(jsDevice.Key).ToObject() as JSDevice;
                        // The builder is keyed by the script's Id, and its name starts out as
                        // DisplayName.
                        var deviceBuilder = new DeviceBuilder(d.Id);
                        deviceBuilder.Name = d.DisplayName;

                        if (d.Capabilities is not null)
                        {
                            // Capability strings map to builder flags by exact, case-sensitive
                            // match; an unknown string sets no flag but is still saved in the
                            // joined Capabilities text below. For example, "Switch" sets IsSwitch,
                            // while "switch" sets nothing.
                            foreach (var capability in d.Capabilities)
                            {
                                switch (capability)
                                {
                                    case "AccelerationSensor": deviceBuilder.IsAccelerationSensor = true; break;
                                    case "AirQualitySensor": deviceBuilder.IsAirQuality = true; break;
                                    case "Alarm": deviceBuilder.IsAlarm = true; break;
                                    case "AudioBass": deviceBuilder.IsAudioBass = true; break;
                                    case "AudioMute": deviceBuilder.IsAudioMute = true; break;
                                    case "AudioSoundMode": deviceBuilder.IsAudioSoundMode = true; break;
                                    case "AudioVolume": deviceBuilder.IsAudioVolume = true; break;
                                    case "AudioVolumeDecibel": deviceBuilder.IsAudioVolumeDecibel = true; break;
                                    case "AudioTrackData": deviceBuilder.IsAudioTrackData = true; break;
                                    case "AudioTreble": deviceBuilder.IsAudioTreble = true; break;
                                    case "Battery": deviceBuilder.IsBattery = true; break;
                                    case "CarbonDioxideMeasurement": deviceBuilder.IsCarbonDioxideMeasurement = true; break;
                                    case "CarbonMonoxideDetector": deviceBuilder.IsCarbonMonoxideDetector = true; break;
                                    case "CarbonMonoxideMeasurement": deviceBuilder.IsCarbonMonoxideMeasurement = true; break;
                                    case "ColorControl": deviceBuilder.IsColorControl = true; break;
                                    case "ColorTemperature": deviceBuilder.IsColorTemperature = true; break;
                                    case "ContactSensor": deviceBuilder.IsContactSensor = true; break;
                                    case "CurrentMeasurement": deviceBuilder.IsCurrentMeasurement = true; break;
                                    case "DoorControl": deviceBuilder.IsDoorControl = true; break;
                                    case "EnergyMeter": deviceBuilder.IsEnergyMeter = true; break;
                                    case "Events": deviceBuilder.IsEvents = true; break;
                                    case "FanSpeed": deviceBuilder.IsFanSpeed = true; break;
                                    case "LocationMode": deviceBuilder.IsLocationMode = true; break;
                                    case "IlluminanceMeasurement": deviceBuilder.IsIlluminanceMeasurement = true; break;
                                    case "Lock": deviceBuilder.IsLock = true; break;
                                    case "MediaControl": deviceBuilder.IsMediaControl = true; break;
                                    case "MediaInputSource": deviceBuilder.IsMediaInputSource = true; break;
                                    case "MediaPlayback": deviceBuilder.IsMediaPlayback = true; break;
                                    case "MediaPlaybackQueue": deviceBuilder.IsMediaPlaybackQueue = true; break;
                                    case "MediaPlaybackRepeat": deviceBuilder.IsMediaPlaybackRepeat = true; break;
                                    case "MediaPlaybackShuffle": deviceBuilder.IsMediaPlaybackShuffle = true; break;
                                    case "MediaPlaybackTime": deviceBuilder.IsMediaPlaybackTime = true; break;
                                    case "MediaBrowser": deviceBuilder.IsMediaBrowser = true; break;
                                    case "MotionSensor": deviceBuilder.IsMotionSensor = true; break;
                                    case "PowerMeter": deviceBuilder.IsPowerMeter = true; break;
                                    case "PowerSource": deviceBuilder.IsPowerSource = true; break;
                                    case "PresenceSensor": deviceBuilder.IsPresenceSensor = true; break;
                                    case "PressureMeasurement": deviceBuilder.IsPressureMeasurement = true; break;
                                    case "RelativeHumidityMeasurement": deviceBuilder.IsRelativeHumidityMeasurement = true; break;
                                    case "Scene": deviceBuilder.IsScene = true; break;
                                    case "SecuritySystem": deviceBuilder.IsSecuritySystem = true; break;
                                    case "SignalStrength": deviceBuilder.IsSignalStrength = true; break;
                                    case "SoundSensor": deviceBuilder.IsSoundSensor = true; break;
                                    case "SoundMeasurement": deviceBuilder.IsSoundMeasurement = true; break;
                                    case "SmokeDetector": deviceBuilder.IsSmokeDetector = true; break;
                                    case "Switch": deviceBuilder.IsSwitch = true; break;
                                    case "SwitchLevel": deviceBuilder.IsSwitchLevel = true; break;
                                    case "TemperatureMeasurement": deviceBuilder.IsTemperatureMeasurement = true; break;
                                    case "ThermostatCoolingSetpoint": deviceBuilder.IsThermostatCoolingSetpoint = true; break;
                                    case "ThermostatFanMode": deviceBuilder.IsThermostatFanMode = true; break;
                                    case "ThermostatHeatingSetpoint": deviceBuilder.IsThermostatHeatingSetpoint = true; break;
                                    case "ThermostatMode": deviceBuilder.IsThermostatMode = true; break;
                                    case "ThermostatOperatingState": deviceBuilder.IsThermostatOperatingState = true; break;
                                    case "TvChannel": deviceBuilder.IsTvChannel = true; break;
                                    case "UltravioletIndex": deviceBuilder.IsUltravioletIndex = true; break;
                                    case "Valve": deviceBuilder.IsValve = true; break;
                                    case "VideoStream": deviceBuilder.IsVideoStream = true; break;
                                    case "VoltageMeasurement": deviceBuilder.IsVoltageMeasurement = true; break;
                                    case "WaterSensor": deviceBuilder.IsWaterSensor = true; break;
                                    case "WindowShade": deviceBuilder.IsWindowShade = true; break;
                                    case "WindMeasurement": deviceBuilder.IsWindMeasurement = true; break;
                                    case "WindDirectionMeasurement": deviceBuilder.IsWindDirectionMeasurement = true; break;
                                    case "WindGustMeasurement": deviceBuilder.IsWindGustMeasurement = true; break;
                                    case "TemperatureRange": deviceBuilder.IsTemperatureRange = true; break;
                                    case "PrecipitationLevelMeasurement": deviceBuilder.IsPrecipitationLevelMeasurement = true; break;
                                    case "PrecipitationRateMeasurement": deviceBuilder.IsPrecipitationRateMeasurement = true; break;
                                    case "ThermostatHold": deviceBuilder.IsThermostatHold = true; break;
                                    case "DishwasherOperatingState": deviceBuilder.IsDishwasherOperatingState = true; break;
                                    case "DryerOperatingState": deviceBuilder.IsDryerOperatingState = true; break;
                                    case "OvenOperatingState": deviceBuilder.IsOvenOperatingState = true; break;
                                    case "WasherOperatingState": deviceBuilder.IsWasherOperatingState = true; break;
                                }
                            }
                        }

                        // Values assigned after Build override what the builder produced.
                        var newDevice =  deviceBuilder.Build();
                        if (d.Capabilities is not null)
                        {
                            // Capabilities are stored as one string separated by carriage returns,
                            // so ["Switch","Battery"] becomes "Switch\rBattery"; attributes are
                            // stored the same way.
                            newDevice.Capabilities = string.Join("\r", d.Capabilities);
                        }
                        if (d.Attributes is not null)
                        {
                            newDevice.Attributes = string.Join("\r", d.Attributes);
                        }
                        // Name replaces the builder's DisplayName-based name only when the script
                        // gave a non-empty one.
                        if (!string.IsNullOrEmpty(d.Name))
                        {
                            newDevice.Name = d.Name;
                        }
                        if (!string.IsNullOrEmpty(d.Icon))
                        {
                            newDevice.Icon = d.Icon;
                        }
                        // Both templates are copied together when either is set, so a device that
                        // sets only TileTemplate gets an empty or null DetailsTemplate.
                        if (!string.IsNullOrEmpty(d.TileTemplate) || !string.IsNullOrEmpty(d.DetailsTemplate))
                        {
                            newDevice.TileTemplate = d.TileTemplate;
                            newDevice.DetailsTemplate = d.DetailsTemplate;
                        }
                        if (!string.IsNullOrEmpty(d.DeviceType))
                        {
                            newDevice.DeviceType = d.DeviceType;
                            // The DeviceType string is always kept, but the enum is set only when
                            // the string parses, case-sensitively, as a DeviceTypeEnum name or
                            // number; otherwise the builder's enum value stays.
                            if(Enum.TryParse<DeviceTypeEnum>(d.DeviceType, out var outparam))
                            {
                                newDevice.DeviceTypeEnum = outparam;
                            }
                        }

                        devices.Add(newDevice);
                    }
                }
                finally
                {
                    // Clears whatever the script registered in the temporary object before the
                    // live devices object is put back.
                    ClearPluginDevices();
                    _plugin.Devices = previousDevices;
                }
            }

            return Task.FromResult<IEnumerable<Data.Device>>(devices);
        }

        /// <summary>
        /// Each call builds a fresh engine, but the same _plugin and _console instances are handed
        /// to it, so handlers and values an earlier script set on plugin remain until the new
        /// script overwrites them.
        /// </summary>
        public void UpdateEngine(string code = null)
        {
            try
            {
                if (string.IsNullOrEmpty(code) && !string.IsNullOrEmpty(Data.FileName))
                {
                    // With no code given, the script is read from Scripts/<FileName> under the
                    // project path; a read failure is caught below and stored.
                    code = File.ReadAllText(Path.Combine(DeviceService.Current.AppManager.GetProjectPath(), "Scripts", Data.FileName));
                }

                if (string.IsNullOrEmpty(code))
                {
                    // Thrown inside the try, so it is stored as the engine error rather than
                    // escaping.
                    throw new Exception("No Plugin code found!");
                }

                _engine = new Engine();
                _engine.ClrTypeConverter = new JSTypeConverter(_engine);
                _engine.SetValue("plugin", _plugin);
                // sleep waits on plugin.CancellationToken, which ExecutePluginFunction sets for
                // each call, so cancelling the current call also cuts a script's sleep short.
                _engine.SetValue("sleep", new Action<int>(x => Task.Delay(x, _plugin.CancellationToken).WaitAndDiscardAggregateExceptions()));
                _engine.SetValue("sha1", new Func<string, string>(x => x.CalculateSha1Hash()));
                _engine.SetValue("md5", new Func<string, string>(x => x.CalculateMD5Hash()));
                _engine.SetValue("console", _console);
                _engine.SetValue("XML", new JSXml());
                _engine.SetValue("WOL", new JSWOL());
                // Host types are exposed as constructible references bound to _plugin, so scripts
                // can create these clients themselves.
                _engine.SetValue("HTTPClient", JSTypeReference.CreateTypeReference(_plugin, _engine, typeof(JSHttpClient)));
                _engine.SetValue("TCPClient", JSTypeReference.CreateTypeReference(_plugin, _engine, typeof(JSTcpClient)));
                _engine.SetValue("WebSocket", JSTypeReference.CreateTypeReference(_plugin, _engine, typeof(JSWebSocket)));
                _engine.SetValue("MQTTClient", JSTypeReference.CreateTypeReference(_plugin, _engine, typeof(JSMqttClient)));
                _engine.SetValue("Device", JSTypeReference.CreateTypeReference(_plugin, _engine, typeof(JSDevice)));
                // Running the top-level script is where it assigns its handlers and settings on
                // plugin.
                _engine.Execute(code);

                // The plugin name is checked only when the script set one; a failed check is
                // caught and stored like a script error.
                if (!string.IsNullOrEmpty(_plugin.Name))
                {
                    NameGenerator.ValidateName(_plugin.Name);
                }

                // A successful load clears any error left by an earlier attempt.
                _engineException = null;
            }
            catch (Exception ex)
            {
                // Errors are kept rather than thrown, so construction and reload never fail;
                // ValidateEngine reports them later.
                _engineException = ex;
            }
        }

        /// <summary>
        /// After the base class has loaded all variables, the script's devices object is rebuilt
        /// from the stored devices, each given the variables that belong to it.
        /// </summary>
        public override void FinishedLoadingAllVariables()
        {
            base.FinishedLoadingAllVariables();

            ClearPluginDevices();
            foreach (var deviceData in Data.Devices)
            {
                var device = new JSDevice();
                device.Id = deviceData.Id;
                device.Name = deviceData.Name;
                device.Icon = deviceData.Icon;
                device.DeviceType = deviceData.DeviceType;
                device.DisplayName = deviceData.DisplayName;
                device.TileTemplate = deviceData.TileTemplate;
                device.DetailsTemplate = deviceData.DetailsTemplate;
                device.Capabilities = deviceData.GetCapabilitiesArray();
                device.Attributes = deviceData.GetAttributesArray();
                // A variable belongs to a device when its DeviceID equals the device's Id.
                device.InitializeVariables(Variables.Cast<PluginVariable>().Where(x => x.Id == deviceData.Id).ToArray());
                // Registered under the device Id as non-writable, enumerable and non-configurable,
                // so it is what OnChangeRequest receives when SetVariableFromView looks the device
                // up by that Id.
                _plugin.Devices.FastAddProperty(deviceData.Id, JsValue.FromObject(_engine, device), false, true, false);
            }
        }

        protected override Task Disconnect(CancellationToken cancellationToken)
        {
            // OnDisconnect runs with CancellationToken.None, so the caller's cancellation does not
            // abort it, though the call still cancels any handler that is already running.
            if (_plugin.OnDisconnect is not null)
            {
                ExecutePluginFunction(() =>
                {
                    _plugin.OnDisconnect();
                }, CancellationToken.None);
            }

            return Task.FromResult(0);
        }

        protected override Task Connect(CancellationToken cancellationToken)
        {
            try
            {
                // Reset so the first DoWork after a connect polls even when PollingInterval is
                // negative.
                _hasPolled = false;
                ValidateEngine();

                if (_plugin.OnConnect is not null)
                {
                    ExecutePluginFunction(() =>
                    {
                        _plugin.OnConnect();
                    }, cancellationToken);
                }

                return Task.FromResult(0);
            }
            catch (Exception ex)
            {
                // Messages are logged only when the failure was not caused by cancellation; the
                // exception is rethrown in both cases.
                if (!cancellationToken.IsCancellationRequested)
                    _console.log(ex.Message);
                throw;
            }
        }

        protected override async Task PrepareWorker(CancellationToken cancellationToken)
        {
            await base.PrepareWorker(cancellationToken);
        }

        /// <summary>
        /// Each call does one worker step. With no OnPoll handler it waits 30000 ms (30 s). With
        /// PollingInterval &gt;= 0 it polls and then waits that interval, and 0 gives no wait. With
        /// a negative interval, such as -1, it polls once after connecting and later calls only
        /// wait 30 s.
        /// </summary>
        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            // A PluginCanceledException means a newer handler call displaced this poll and is
            // ignored; other errors are logged unless cancellation was requested, then rethrown.
            try
            {
                if (_plugin.OnPoll is not null)
                {
                    if (!_hasPolled || _plugin.PollingInterval >= 0)
                    {
                        _hasPolled = true;
                        ExecutePluginFunction(() =>
                        {
                            _plugin.OnPoll();
                        }, cancellationToken);

                        if (_plugin.PollingInterval >= 0)
                            await Task.Delay(_plugin.PollingInterval, cancellationToken);
                    }
                    else
                    {
                        await Task.Delay(30000, cancellationToken);
                    }
                }
                else
                {
                    await Task.Delay(30000, cancellationToken);
                }
            }
            catch (PluginCanceledException)
            {
                
            }
            catch (Exception ex)
            {
                if (!cancellationToken.IsCancellationRequested)
                    _console.log(ex.Message);
                throw;
            }
        }

        protected override Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            try
            {
                // The variable is routed to the script device registered under its device ID, with
                // its attribute name and a typed value.
                var pluginVariable = (PluginVariable)variable;
                if (_plugin.OnChangeRequest is not null)
                {
                    var device = _plugin.Devices.Get(pluginVariable.Id);
                    if (device != null)
                    {
                        var typedValue = default(object);
                        // Color values are passed as a JSColor built from the raw string.
                        if (pluginVariable.Attribute == "Color")
                        {
                            typedValue = new JSColor(value);
                        }
                        else if (variable.GetTypedValue(false) is string)
                        {
                            typedValue = value;
                        }
                        else if (value is not null && value.Length >= 2 && value[0] == '0' && value[1] != '.' && value[1] != ',')
                        {
                            typedValue = value;
                        }
                        else
                        {
                            // Any other value goes through the shared string-to-typed-value
                            // conversion.
                            typedValue = BaseDeviceVariable.ConvertStringToTypedValue(value);
                        }

                        ExecutePluginFunction(() =>
                        {
                            _plugin.OnChangeRequest(device, pluginVariable.Attribute, typedValue);
                        }, cancellationToken);
                    }
                }

                return Task.FromResult(0);
            }
            catch (Exception ex)
            {
                if (!cancellationToken.IsCancellationRequested)
                    _console.log(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Takes and cancels the previous call's source atomically before waiting on the lock, so a
        /// new call aborts a running handler instead of queueing behind it. The aborted handler
        /// then fails and surfaces as a PluginCanceledException.
        /// </summary>
        private void ExecutePluginFunction(Action action, CancellationToken cancellationToken)
        {
            var previousTokenSource = Interlocked.Exchange(ref _pluginCancellationTokenSource, null);
            if (previousTokenSource is not null)
            {
                previousTokenSource.Cancel();
                previousTokenSource.Dispose();
            }

            lock (_lock)
            {
                // The new source is published for the next call to cancel; cts1 keeps this call's
                // own token.
                var cts1 = (_pluginCancellationTokenSource = new()).Token;
                // The linked token cancels when either this call is displaced or the caller
                // cancels; it is disposed once the handler returns.
                using (var cts2 = CancellationTokenSource.CreateLinkedTokenSource(cts1, cancellationToken))
                {
                    // Scripts and host objects read this token while the handler runs, for example
                    // in sleep.
                    _plugin.CancellationToken = cts2.Token;
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        // Failures after this call was displaced are wrapped as
                        // PluginCanceledException so callers can ignore them; other failures,
                        // including the caller's own cancellation, are rethrown unchanged.
                        if (cts1.IsCancellationRequested)
                            throw new PluginCanceledException(ex.Message, ex);
                        else
                            throw;
                    }
                }
            }
        }

        public override Task Validate(CancellationToken cancellationToken)
        {
            // Base validation runs only for plugins registered as sources; otherwise validation
            // completes immediately.
            if (AlveMex.Data.Devices.Current.Sources.Contains(Data))
            {
                return base.Validate(cancellationToken);
            }

            return Task.FromResult(0);
        }

        /// <summary>
        /// Replaced on every UpdateEngine.
        /// </summary>
        private Engine _engine;
        /// <summary>
        /// The object scripts see as the global plugin; it keeps the script's handlers, settings,
        /// devices and current cancellation token.
        /// </summary>
        private JSPlugin _plugin;
        private JSConsole _console;
        /// <summary>
        /// Source of the most recently started handler call, taken and cancelled by the next one.
        /// </summary>
        private CancellationTokenSource _pluginCancellationTokenSource;
        /// <summary>
        /// Whether OnPoll has run since the last Connect; it makes the one-time poll for a negative
        /// PollingInterval possible.
        /// </summary>
        private bool _hasPolled;
    }
}
