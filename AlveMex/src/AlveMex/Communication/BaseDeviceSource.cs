/*
 * Keeps a device source connected and polled in the background, and sends writes to it from the
 * UI. Start either runs RunTask, which reconnects with increasing back-off and calls DoWork
 * between connects, or connects once for sources without a worker loop. Writes go through
 * SetVariable, which serialises calls with a semaphore; the semaphore's busy state also pauses
 * polling. Two token sources are shared: a stop source that ends the loop, and a per-task source
 * that is cancelled and replaced on each disconnect. SyncDeviceObjects merges freshly fetched
 * device objects into the stored data, keeping existing entries and giving new ones unique names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlveMex;
using AlveMex.Settings;
using AlveMex.Data;
using AlveMex.AutoGen;

namespace AlveMex.Communication
{
    /// <summary>
    /// Subclasses supply Connect, SetVariableFromView, CanConnect and CanMerge, and may override
    /// DoWork, Disconnect and the PrepareConnect and PrepareWorker hooks to plug into the connect
    /// and poll cycle.
    /// </summary>
    internal abstract class BaseDeviceSource : IDisposable
    {
        BaseVariableGenerator _variableGenerator;
        bool _connected;
        /// <summary>
        /// True only while ConnectSource is awaiting Connect; cleared in a finally block, so a
        /// failed connect also clears it.
        /// </summary>
        bool _connecting;
        /// <summary>
        /// Set by TryDisconnect so that repeated disconnects run Disconnect only once;
        /// ConnectSource clears it.
        /// </summary>
        bool _disconnectRequested;
        /// <summary>
        /// Source of CurrentCancellationToken; cancelled and replaced on each disconnect, so
        /// cancelling it aborts in-flight work without stopping the source.
        /// </summary>
        CancellationTokenSource _taskCancellationTokenSource;
        /// <summary>
        /// Cleared on each connect, and after a failed write its entries have their values
        /// re-raised before being dropped.
        /// </summary>
        Queue<Tuple<BaseDeviceVariable, string>> _writeRequests;
        /// <summary>
        /// Serialises SetVariable calls; while it is held, IsBusy is true and RunTask neither polls
        /// nor reconnects.
        /// </summary>
        readonly SemaphoreSlim _setVariableSemaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Ensures only one ConnectForWorker runs its connect sequence at a time.
        /// </summary>
        readonly SemaphoreSlim _lockSemaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Linked to the token passed to Start; cancelling it ends RunTask and runs the OnStop
        /// callback registered in Start.
        /// </summary>
        CancellationTokenSource _stopCancellationTokenSource;
        /// <summary>
        /// Starts at DateTime.MinValue, so the first poll after start runs without the 200 ms
        /// throttle.
        /// </summary>
        DateTime _lastPoll;
        /// <summary>
        /// Lets writers and WaitForConnectTask await a connect already in progress instead of
        /// starting a second one.
        /// </summary>
        TaskCompletionSource<bool> _currentConnectTask;
        Task _currentRunTask;

        /// <summary>
        /// Used to decide if two sources are compatible with each other when user has turned on "merge sources" in the settings.
        /// Example: Two Sonos sources can be merged for faster polling and faster retrieving of media playback info (if several Sonos devices were added).
        /// Since Sonos requires local communication with the device player means two sources with the same IP can't have a common Sonos source.
        /// </summary>
        public abstract bool CanMerge(BaseDeviceSource source);

        /// <summary>
        /// Called from ConnectSource with the connect attempt's token; an exception counts as a
        /// failed attempt in RunTask.
        /// </summary>
        protected abstract Task Connect(CancellationToken cancellationToken);

        /// <summary>
        /// This function will be called from the two functions SetVariable and SetVariablePublic
        /// This function is responsible for sending the request to the device
        ///
        /// SetVariable is a function that runs SetVariableFromView in a thread safe manner (context specific).
        /// e.g. HomeKit implementation blocks all calls to SetVariableFromView because we can only make one request to HomeKit at a time.
        /// 
        /// The BaseVariableGenerator (context specific) can call SetVariableFromView directly (not from SetVariable) because we are only requesting values and that's thread safe.
        /// </summary>
        protected abstract Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken);

        /// <summary>
        /// Checked after PrepareConnect, so an override may rely on state that PrepareConnect sets
        /// up.
        /// </summary>
        protected abstract bool CanConnect { get; }

        /// <summary>
        /// When true, SetVariable skips the semaphore and lets writes overlap.
        /// </summary>
        protected virtual bool CanRunConcurrentSetVariableCalls => false;

        public virtual bool CanSyncDeviceObjects => true;

        public virtual bool CanAddDeviceObjects => false;

        protected virtual bool CheckForThermostatPreset => false;

        public virtual bool UseOAuthEditorForNewDevices => false;

        public virtual bool AuthorizeBeforeSync => false;

        protected virtual bool OverwriteAttributesOnSync => true;

        protected virtual bool OverwriteCapabilitiesOnSync(string existing) => true;

        public virtual AlveMex.Data.BaseDeviceSource Data { get; }
        public string Name => Data.Name;
        internal CancellationToken CurrentCancellationToken { get; private set; }

        internal virtual IEnumerable<IMediaServer> GetMediaServers() => null;

        internal virtual IEnumerable<IMediaRenderer> GetMediaRenderers() => null;

        /// <summary>
        /// CurrentCount is 0 only while a SetVariable call holds the semaphore.
        /// </summary>
        internal bool IsBusy => _setVariableSemaphore.CurrentCount == 0;

        internal virtual bool ShowExceptionMessage => false;

        public virtual bool IsConnected => _connected;

        internal bool IsConnecting => _connecting;

        /// <summary>
        /// False when no run task exists, because a null IsCompleted does not equal false; sources
        /// started without a worker therefore never report running.
        /// </summary>
        internal bool IsRunning => _currentRunTask?.IsCompleted == false;

        /// <summary>
        /// Requires a live worker loop, so it stays false for sources that connect without RunTask.
        /// </summary>
        protected bool IsConnectedAndRunning => IsConnected && IsRunning && !_disconnectRequested;

        internal BaseDeviceSource(AlveMex.Data.BaseDeviceSource data, BaseVariableGenerator variableGenerator)
        {
            Data = data;
            _variableGenerator = variableGenerator;
            _writeRequests = new Queue<Tuple<BaseDeviceVariable, string>>();
            Variables = new List<BaseDeviceVariable>();

            // CheckForThermostatPreset is virtual and read inside the base constructor, so an
            // override runs before the derived constructor body and must not depend on derived
            // fields.
            if (CheckForThermostatPreset)
            {
                bool changed = false;

                foreach (var device in data.Devices)
                {
                    // Both checks are substring tests on the raw capabilities string, not matches
                    // against individual entries.
                    if (device.Capabilities.Contains("ThermostatHold") && !device.Capabilities.Contains("ThermostatPreset"))
                    {
                        var caps = new List<string>();
                        caps.AddRange(device.GetCapabilitiesArray());
                        caps.Add("ThermostatPreset");
                        caps.Sort();
                        // Entries are stored sorted and separated by carriage returns; for example
                        // Hold and Mode capabilities become ThermostatHold, ThermostatMode,
                        // ThermostatPreset.
                        device.Capabilities = String.Join("\r", caps);
                        changed = true;
                    }
                }

                // Raised once after all devices are patched, not once per device.
                if (changed)
                    DeviceService.Current?.OnDeviceSettingsChanged(EventArgs.Empty);
            }

        }

        internal DeviceService deviceService => DeviceService.Current;

        public List<BaseDeviceVariable> Variables { get; set; }

        protected virtual Task Disconnect(CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// The default does nothing but wait 30 s, so a source that does not override it has its
        /// state checked about twice a minute.
        /// </summary>
        protected virtual async Task DoWork(CancellationToken cancellationToken)
        {
            await Task.Delay(30000, cancellationToken);
        }

        /// <summary>
        /// This function is called to let device sources know when the
        /// system has loaded all variables configured in the Info.plist.
        /// It's used by the Sonos source that needs to load the last played
        /// non tunein variables from the last session.
        /// </summary>
        public virtual void FinishedLoadingAllVariables()
        {

        }

        /// <summary>
        /// This function is used by the HomeKit source to check if any variables should be accessible by the user
        /// Return false means we cannot do any kind of authorization which returns true from this function until Authorize is called
        /// </summary>
        public virtual bool RequiresAuthorization() => false;

        public virtual Task PrepareAuthorization(CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }

        public virtual AuthorizationRequestedEventArgs CreateAuthorizationRequestedEventArgs()
        {
            throw new NotSupportedException();
        }

        internal virtual void OnNewSourceEditorAppearing()
        {
        }

        public virtual IEditor CreateDeviceEditor(Device deviceData)
        {
            return new DefaultDeviceEditor(this, deviceData);
        }

        public virtual IEditor CreateVariableEditor(AlveMex.Data.BaseDeviceVariable variableData)
        {
            return new DefaultVariableEditor(this, variableData);
        }

        internal virtual BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Connects as the source editor would, then always disconnects, even if authorization or
        /// connecting threw; the exception still reaches the caller.
        /// </summary>
        public virtual async Task Validate(CancellationToken cancellationToken)
        {
            try
            {
                await AuthorizeAndConnect(cancellationToken);
            }
            finally
            {
                await TryDisconnect();
            }
        }

        /// <summary>
        /// Runs until the stop token is cancelled; each pass either reconnects after a back-off or
        /// polls once through DoWork, and any exception leads to a disconnect and a longer wait.
        /// </summary>
        async Task RunTask(CancellationToken stopCancellationToken)
        {
            int failCount = 0;
            while (!stopCancellationToken.IsCancellationRequested)
            {
                // CancelCurrentTask cancels the per-task token without replacing it, so the loop
                // installs a fresh token and treats the next connect as a first attempt.
                if (CurrentCancellationToken.IsCancellationRequested)
                {
                    failCount = 0;
                    ResetCancellationTokenSource();
                }

                var cancellationToken = CurrentCancellationToken;

                try
                {
                    if (!_connected)
                    {
                        // failCount sets the wait before a reconnect: 0 means none, 1 means 2 s,
                        // and 2 or more means 60 s. For example, a first failure gives a 2 s wait
                        // and every later consecutive failure gives a 60 s wait.
                        switch (failCount)
                        {
                            case 0:
                                break;

                            case 1:
                                await Task.Delay(2000, cancellationToken);
                                break;

                            default:
                                await Task.Delay(60000, cancellationToken);
                                break;
                        }

                        // No reconnect is tried while a write holds the semaphore, because
                        // SetVariableInternal may be connecting itself.
                        if (!IsBusy)
                        {
                            bool triedToConnect = false;
                            if (!RequiresAuthorization())
                            {
                                PrepareConnect();

                                if (CanConnect)
                                {
                                    triedToConnect = true;

                                    await ConnectForWorker(cancellationToken);
                                }
                            }

                            // if we don't wait a little before looping we end up doing a busy looping trying to reconnect to a device that requires authorization
                            if (!triedToConnect)
                                await Task.Delay(30000, cancellationToken);
                        }
                    }
                    else if (IsBusy)
                    {
                        await Task.Delay(250, cancellationToken);
                    }
                    else
                    {
                        // A poll that returns in 50 ms is followed by a 200 ms wait, which caps
                        // polling at about five passes per second.
                        if (DateTime.Now.Subtract(_lastPoll).TotalMilliseconds < 200)
                        {
                            await Task.Delay(200, cancellationToken); // don't run faster then 5 times per second
                        }

                        _lastPoll = DateTime.Now;

                        // failCount resets only after a successful DoWork, so a connect that
                        // succeeds but whose first poll throws still moves the back-off up.
                        await DoWork(cancellationToken);

                        failCount = 0;
                    }

                    // Turns a stop into an exception, which the catch below handles like a
                    // failure; the while condition then ends the loop.
                    stopCancellationToken.ThrowIfCancellationRequested();
                }
                catch
                {
                    // Every failure, cancellation included, clears variable values and
                    // disconnects, so the UI does not show stale state.
                    failCount += 1;

                    ResetVariableValues();

                    await TryDisconnect();
                }
            }
        }

        protected void LogMessage(string message)
        {
            DeviceService.Current.LogMessage(message);
        }

        protected void LogException(Exception exception, string title)
        {
            var str = title + ": " + exception.Message;
            DeviceService.Current.LogMessage(str);
        }

        protected string GetSetting(string settingName)
        {
            // Settings are keyed by the source's Name, so renaming the source changes which stored
            // values are read.
            return DeviceSettings.Get(Name, settingName);
        }

        protected void SetSetting(string settingName, string value)
        {
            DeviceSettings.Set(Name, settingName, value);
        }

        /// <summary>
        /// Returns false only when authorization is required and declined; cancellation and fetch
        /// errors are thrown instead.
        /// </summary>
        public async Task<bool> SyncDeviceObjects(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (AuthorizeBeforeSync)
            {
                if (!await Authorize())
                    return false;

                cancellationToken.ThrowIfCancellationRequested();
            }

            var deviceObjects = await GetAllDeviceObjects(cancellationToken);

            cancellationToken.ThrowIfCancellationRequested();

            MergeDeviceObjects(deviceObjects, Devices.Current.Sources);
            
            return true;
        }

        /// <summary>
        /// Merges the specified deviceObjects with existingSources
        /// </summary>
        /// <param name="deviceObjects">A collection of Device objects retrieved from the source</param>
        /// <param name="existingSources">A collection of existing sources that this source will be merged with</param>
        /// <returns>A new SyncResult object describing the merge operation result</returns>
        internal SyncResult MergeDeviceObjects(IEnumerable<Device> deviceObjects, IEnumerable<AlveMex.Data.BaseDeviceSource> existingSources)
        {
            // Only the devices that had no stored match end up in this list, and it becomes the
            // SyncResult.
            var newDeviceObjects = new List<Device>();
            var isAutoGen = DeviceService.Current?.AppManager?.IsAutoGen == true;

            var sourceData = Data;
            // Stored variables are cleared here, before any device data is touched.
            sourceData.Variables?.Clear();
            // Names from every existing source are gathered, so a new device's name is unique
            // across all sources and not only within this one.
            var currentDeviceNames = existingSources.SelectMany(x => x.Devices).Select(y => y.Name).ToList();
            var currentDeviceObjects = sourceData.Devices.ToArray();

            // Between BeginUpdate and EndUpdate the collection is changed without saving, so
            // listeners see only the merged result.
            sourceData.Devices.BeginUpdate(); // don't save until we have merged everything and have final result
            sourceData.Devices.Clear();

            foreach (var newDeviceDataObj in deviceObjects?.OrderBy(i => i.DisplayName))
            {
                // A match needs the same runtime type and the same Id; two objects sharing an Id
                // but of different types count as different devices.
                var match = currentDeviceObjects.Where(x => x.GetType() == newDeviceDataObj.GetType() && x.Id == newDeviceDataObj.Id);
                if (match.Any())
                {
                    // existing device object found for this id, merge it!
                    foreach (var currentDeviceDataObj in match)
                    {
                        if (isAutoGen)
                        {
                            currentDeviceDataObj.DetailsTemplate = newDeviceDataObj.DetailsTemplate;
                            currentDeviceDataObj.TileTemplate = newDeviceDataObj.TileTemplate;
                        }

                        // The current capabilities string is passed in, so a subclass can keep
                        // capabilities it has changed, such as the added ThermostatPreset.
                        if (OverwriteCapabilitiesOnSync(currentDeviceDataObj.Capabilities))
                        {
                            currentDeviceDataObj.Capabilities = newDeviceDataObj.Capabilities;
                        }

                        if (OverwriteAttributesOnSync)
                        {
                            currentDeviceDataObj.Attributes = newDeviceDataObj.Attributes;
                        }

                        if (currentDeviceDataObj is AlveMex.Data.DeviceGroup deviceGroup)
                        {
                            if (newDeviceDataObj is AlveMex.Data.DeviceGroup newDeviceGroup)
                            {
                                deviceGroup.Members = newDeviceGroup.Members;
                            }
                        }
                    }
                }
                else
                {
                    // no existing object with this id found, this is a new device

                    if (String.IsNullOrEmpty(newDeviceDataObj.Name))
                    {
                        // first we invent a name based on the display name
                        newDeviceDataObj.Name = NameGenerator.Generate(newDeviceDataObj.DisplayName, x => !currentDeviceNames.Contains(x));
                    }
                    else
                    {
                        // make the given name unique
                        newDeviceDataObj.Name = NameGenerator.GetAvailableName(newDeviceDataObj.Name, x => !currentDeviceNames.Contains(x));
                    }

                    // The new name is recorded at once, so a later new device in the same batch
                    // cannot take it.
                    newDeviceObjects.Add(newDeviceDataObj);
                    currentDeviceNames.Add(newDeviceDataObj.Name);
                }
            }

            // add to collection and order by name
            sourceData.Devices.AddRange(currentDeviceObjects.Concat(newDeviceObjects).OrderBy(x => x.Name));
            // Existing devices are all kept, including ones the source no longer reports; they are
            // combined with the new ones and sorted by Name before EndUpdate saves the result and
            // raises a single change notification.
            sourceData.Devices.EndUpdate(raiseCollectionChanged: true); // return to normal, save and recalc

            return new SyncResult(newDeviceObjects);
        }

        /// <summary>
        /// The default asks GetAutoGenObjects, whose base version throws NotSupportedException, so
        /// a source that syncs must override one of the two.
        /// </summary>
        internal virtual async Task<IEnumerable<Device>> GetAllDeviceObjects(CancellationToken cancellationToken)
        {
            return await GetAutoGenObjects(Data, this, cancellationToken);
        }

        internal virtual Task<IEnumerable<Device>> GetAutoGenObjects(AlveMex.Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<AlveMex.Data.BaseDeviceVariable> CreateDeviceObjectVariables()
        {
            // Yields null when no generator was passed to the constructor.
            return _variableGenerator?.Generate(this);
        }

        /// <summary>
        /// A write the source sends without a connection (e.g. the wake-up of a device that is off).
        /// </summary>
        protected virtual bool CanSetVariableWithoutConnection(BaseDeviceVariable variable, string value) => false;

        /// <summary>
        /// This function runs SetVariableFromView in a thread safe manner (context specific).
        /// e.g. HomeKit implementation blocks all calls to SetVariableFromView because we can only make one request to HomeKit at a time.
        /// </summary>
        protected async Task SetVariableInternal(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            try
            {
                if (RequiresAuthorization())
                {
                    await Authorize();
                }

                // A write needs a connection unless the subclass opts out for this variable and
                // value.
                if (!_connected && !CanSetVariableWithoutConnection(variable, value))
                {
                    // It's not ok to wait for _currentConnectTask as that would mean
                    // that the user would have to wait some seconds for the command
                    // to be sent to the device.
                    // We can only do two things, either we run the command without
                    // any connection or we reconnect to the device.
                    // We force a reconnect for now.

                    if (!RequiresAuthorization())
                    {
                        // A connect already in progress is awaited rather than started again; its
                        // exception, if any, is rethrown here.
                        var connectTask = _currentConnectTask?.Task;
                        if (connectTask != null && !connectTask.IsCompleted)
                        {
                            await connectTask;
                        }
                        else
                        {
                            // connect...
                            PrepareConnect();
                            await ConnectForWorker(cancellationToken);
                        }
                    }

                    // Connecting did not work, or authorization is pending, so queued writes have
                    // their variable values re-raised, the queue is emptied, and the write is
                    // dropped without an error.
                    if (!_connected)
                    {
                        foreach (var writeRequest in _writeRequests.ToArray())
                        {
                            // reset the variable value
                            writeRequest.Item1.RaiseVariableChanged();
                        }

                        _writeRequests.Clear();
                        return;
                    }
                }

                await SetVariableFromView(variable, value, cancellationToken);
            }
            catch (Exception ex)
            {
                // On any failure the variable's shown value is rolled back, either by reverting
                // the pending change or by re-raising its current value.
                if (variable.PendingChange)
                {
                    variable.RevertPendingChange();
                }
                else
                {
                    variable.RaiseVariableChanged();
                }

                // When the token was cancelled, any other exception type is turned into
                // TaskCanceledException, so callers see a cancellation and not a follow-on error.
                if (cancellationToken.IsCancellationRequested && !(ex is TaskCanceledException))
                {
                    throw new TaskCanceledException();
                }

                throw;
            }
        }

        public Task SetVariableFromViewPublic(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            return SetVariableFromView(variable, value, cancellationToken);
        }

        public virtual int DelayBetweenConsecutiveWrites => 250;

        public async Task SetVariable(BaseDeviceVariable variable, string value)
        {
            // The token is captured before waiting, so a disconnect that replaces the token during
            // the wait does not reach this write.
            var cancellationToken = CurrentCancellationToken;

            if (CanRunConcurrentSetVariableCalls)
            {
                await SetVariableInternal(variable, value, cancellationToken);
                return;
            }

            // Throws before entering if the token is already cancelled, so the semaphore is
            // released only after it has been taken.
            await _setVariableSemaphore.WaitAsync(cancellationToken);
            try
            {
                await SetVariableInternal(variable, value, cancellationToken);
            }
            finally
            {
                _setVariableSemaphore.Release();
            }
        }

        async Task ConnectForWorker(CancellationToken cancellationToken)
        {
            // The completion source is published before the lock is taken, so writers waiting on
            // it also wait while another connect holds the lock.
            var connectTask = new TaskCompletionSource<bool>();
            _currentConnectTask = connectTask;

            await _lockSemaphore.WaitAsync(); // avoid running more then one instance of this function
            try
            {
                // Checked again under the lock, because a caller that waited may find the source
                // already connected and complete at once.
                if (!_connected)
                {
                    await ConnectSource(cancellationToken);
                    cancellationToken.ThrowIfCancellationRequested();
                    await PrepareWorker(cancellationToken);
                    cancellationToken.ThrowIfCancellationRequested();
                    // Set only after both Connect and PrepareWorker succeed and no cancellation
                    // was requested in between.
                    _connected = true;
                    OnConnected(EventArgs.Empty);
                }

                connectTask.SetResult(true);
            }
            catch (Exception ex)
            {
                connectTask.SetException(ex);
                throw;
            }
            finally
            {
                _lockSemaphore.Release();
            }
        }

        /// <summary>
        /// Fire-and-forget connect for sources without a worker loop; any exception is swallowed,
        /// so the source simply stays disconnected and nothing retries.
        /// </summary>
        async void ConnectNoWorker(CancellationToken cancellationToken)
        {
            try
            {
                await ConnectSource(cancellationToken);

                if (!cancellationToken.IsCancellationRequested)
                {
                    _connected = true;
                    OnConnected(EventArgs.Empty);
                }
            }
            catch { }
        }

        void ResetVariableValues()
        {
            foreach (var variable in Variables)
            {
                variable.ResetVariable();
            }
        }

        async Task ConnectSource(CancellationToken cancellationToken)
		{
            // A fresh connect clears the disconnect flag, so the next TryDisconnect will call
            // Disconnect again.
            _disconnectRequested = false;
            _connecting = true;

            try
            {
                _writeRequests.Clear();
                await Connect(cancellationToken);
            }
            finally
            {
                _connecting = false;
            }
        }

        protected virtual void PrepareConnect()
        {
        }

        protected virtual Task PrepareWorker(CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }

        public event EventHandler Connected;

        protected virtual void OnConnected(EventArgs e)
        {
            var handler = Connected;
            if (handler != null)
                handler(this, e);
        }

        protected virtual void OnStop()
        {
        }

        /// <summary>
        /// A failure to stop is reported only as a toast, and the source is started again anyway.
        /// </summary>
        public async Task Restart(CancellationToken cancellationToken)
        {
            try
            {
                await StopAndWaitForCompleteStop();
            }
            catch
            {
                deviceService.DisplayToast("Failed to stop '" + Data.DisplayName + "'");
            }
            Start(cancellationToken);
        }

        public async Task StopAndWaitForCompleteStop()
        {
            Stop();

            await WaitForCompleteStop();
        }

        public async Task WaitForCompleteStop()
        {
            // Returns at once for sources without a worker loop, because they have no run task.
            if (_currentRunTask != null && !_currentRunTask.IsCompleted)
            {
                await _currentRunTask;
            }
        }

        /// <summary>
        /// Completes at once when no connect is pending; it rethrows the exception of a failed
        /// connect.
        /// </summary>
        public async Task WaitForConnectTask()
        {
            var connectTask = _currentConnectTask?.Task;
            if (connectTask != null && !connectTask.IsCompleted)
            {
                await connectTask;
            }
        }

        /// <summary>
        /// These source types connect once in Start and never run the polling loop.
        /// </summary>
        bool NoWorker
        {
            get
            {
                return this is VirtualDevice ||
                    this is InternalSource ||
                    this is SpotifyMusic ||
                    this is TuneInRadio ||
                    this is PandoraRadio ||
                    this is AlexaVoiceService ||
                    this is IPCamera;
            }
        }

        public void Start(CancellationToken cancellationToken)
        {
            ResetStopCancellationTokenSource();
            // Linked to the caller's token, so cancelling either that token or this source stops
            // the worker.
            _stopCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            var stopCancellationToken = _stopCancellationTokenSource.Token;
            // On stop, OnStop runs and the current task token is cancelled, aborting any in-flight
            // connect, poll or write; exceptions from either are ignored.
            stopCancellationToken.Register(() =>
            {
                try
                {
                    OnStop();
                    CancelCurrentTask();
                }
                catch { }
            });

            // A new per-task token is created before connecting, so a token cancelled by an
            // earlier stop is not reused.
            ResetCancellationTokenSource();

            if (NoWorker)
            {
                PrepareConnect();
                if (CanConnect)
                {
                    ConnectNoWorker(stopCancellationToken);
                }
                return;
            }

            // The Task.Run token only prevents the loop from starting if the source is already
            // stopped; after that, the loop watches the token itself.
            _currentRunTask = Task.Run(async () => await RunTask(stopCancellationToken), stopCancellationToken);
        }

        void ResetStopCancellationTokenSource()
        {
            if (_stopCancellationTokenSource != null)
            {
                if (!_stopCancellationTokenSource.IsCancellationRequested)
                    _stopCancellationTokenSource.Cancel();

                _stopCancellationTokenSource.Dispose();
                _stopCancellationTokenSource = null;
            }
        }

        /// <summary>
        /// Cancels the old source before disposing it, so work still holding its token sees a
        /// cancellation rather than a token that never fires.
        /// </summary>
        void ResetCancellationTokenSource()
        {
            if (_taskCancellationTokenSource != null)
            {
                if (!_taskCancellationTokenSource.IsCancellationRequested)
                    _taskCancellationTokenSource.Cancel();

                _taskCancellationTokenSource.Dispose();
                _taskCancellationTokenSource = null;
            }

            if (_taskCancellationTokenSource == null)
            {
                _taskCancellationTokenSource = new CancellationTokenSource();
                CurrentCancellationToken = _taskCancellationTokenSource.Token;
            }
        }

        /// <summary>
        /// Same as ResetCancellationTokenSource, but the new token is linked to the editor's token
        /// so that closing the editor cancels the connection attempt.
        /// </summary>
        void ResetCancellationTokenSourceForEditor(CancellationToken cancellationToken)
        {
            if (_taskCancellationTokenSource != null)
            {
                if (!_taskCancellationTokenSource.IsCancellationRequested)
                    _taskCancellationTokenSource.Cancel();

                _taskCancellationTokenSource.Dispose();
                _taskCancellationTokenSource = null;
            }

            if (_taskCancellationTokenSource == null)
            {
                _taskCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                CurrentCancellationToken = _taskCancellationTokenSource.Token;
            }
        }

        /// <summary>
        /// Leaves the cancelled source in place; RunTask or TryDisconnect replaces it later.
        /// </summary>
        public void CancelCurrentTask()
        {
            if (_taskCancellationTokenSource != null && !_taskCancellationTokenSource.IsCancellationRequested)
                _taskCancellationTokenSource.Cancel();
        }

        /// <summary>
        /// Only sources without a worker loop are marked disconnected here; for the others, RunTask
        /// disconnects when the stop token fires.
        /// </summary>
        public void Stop()
        {
            if (NoWorker)
            {
                _connected = false;
            }

            ResetStopCancellationTokenSource();
        }

        /// <summary>
        /// Always marks the source disconnected; the rest runs once per connection, guarded by
        /// _disconnectRequested.
        /// </summary>
        public async Task TryDisconnect()
        {
            _connected = false;

            if (!_disconnectRequested)
            {
                _disconnectRequested = true;
                CancelCurrentTask();
                // Disconnect gets a fresh, uncancelled token, because the old one was just
                // cancelled to abort in-flight work.
                ResetCancellationTokenSource();
                try
                {
                    await Disconnect(CurrentCancellationToken);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Raises the authorization request and waits until the Result task on the event arguments
        /// completes, returning its value; the call can wait indefinitely.
        /// </summary>
        public async Task<bool> Authorize()
		{
            await PrepareAuthorization(CurrentCancellationToken);

            var authRequestedEventData = CreateAuthorizationRequestedEventArgs();
            DeviceService.Current.OnAuthorizationRequested(authRequestedEventData);

            return await authRequestedEventData.Result.Task;
        }

        /// <summary>
        /// Used by Validate: unlike ConnectForWorker it skips the lock, the CanConnect check and
        /// PrepareWorker, and it throws if authorization is declined.
        /// </summary>
        internal async Task AuthorizeAndConnect(CancellationToken cancellationToken)
        {
            ResetCancellationTokenSourceForEditor(cancellationToken);
            if (RequiresAuthorization())
            {
                if (!await Authorize())
                    throw new Exception("Unauthorized");
            }

            PrepareConnect();

            await ConnectSource(CurrentCancellationToken);

            // Marked connected even though no worker loop runs, so Validate's TryDisconnect still
            // calls Disconnect.
            _connected = true;
            OnConnected(EventArgs.Empty);
        }

        public virtual void Dispose()
        {
            
        }
    }
}
