using AlveMex.App;
using AlveMex.Data;
using Jint;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Settings;
using AlveMex.Net.Connectivity;

namespace AlveMex.Communication
{
internal sealed partial class DeviceService
{
    private List<BaseDeviceSource> sources;

    private Dictionary<string, VariableReference> refDic;

    private long seqCounter;

    private bool isReady;

    private bool isRunning;

    private static DeviceService instance;

    private MobileOS mobileOS;

    private readonly IAppManager appManager;

    private JSConsole logger;

    private CancellationToken taskDisposeCancellationToken;

    private CancellationTokenSource taskDisposeCancellationTokenSource;

    private bool listenersStarted;

    private bool mediaPingersStarted;

    private EventHandler ChangedHandler;

    private EventHandler<DialogRequestEventArgs> DialogRequestedHandler;

    private static readonly object SyncRootSeq = new object();

    private static readonly object SyncRootDic = new object();

    /// <summary>
    /// Each new hub replaces the static instance, so Current always returns the latest one.
    /// </summary>
    public DeviceService(IAppManager appMngr)
    {
        DeviceService.SetInstance(this);
        this.appManager = appMngr;
        this.SetPlatform(this.AppManager.Platform);
        this.sources = new List<BaseDeviceSource>();
        this.refDic = new Dictionary<string, VariableReference>();
        this.AppWrapper.SetDeviceService(this);
        this.logger = new JSConsole();
    }

    public AppWrapperBase AppWrapper
    {
        get { return this.AppManager.AppScriptWrapper; }
    }

    public bool IsReady()
    {
        return this.isReady;
    }

    private void SetReady(bool value)
    {
        this.isReady = value;
    }

    public bool IsRunning()
    {
        return this.isRunning;
    }

    private void SetRunning(bool value)
    {
        this.isRunning = value;
    }

    public static DeviceService Current
    {
        get { return DeviceService.instance; }
    }

    private static void SetInstance(DeviceService hub)
    {
        DeviceService.instance = hub;
    }

    /// <summary>
    /// Fire and forget: errors inside the script are shown as a toast by RunScript.
    /// </summary>
    internal void StartScript(string script, IDictionary<string, object> variables)
    {
        Task.Run(() => this.RunScript(script, variables));
    }

    /// <summary>
    /// Blocks the calling thread until the user answers; called from scripts that run on a pool
    /// thread. Calling it on the thread that must show the dialog would wait forever.
    /// </summary>
    internal bool? ConfirmDialog(string message)
    {
        return this.DisplayAlert("", message, "OK", "Cancel").Result;
    }

    /// <summary>
    /// Blocks like ConfirmDialog; the dialog offers only "OK".
    /// </summary>
    internal void ShowAlert(string message)
    {
        TaskExtensions.WaitAndUnwrap(this.DisplayAlert("", message, null, "OK"));
    }

    internal void RunScript(string script, IDictionary<string, object> variables)
    {
        try
        {
            // Jint 2 has no CatchClrExceptions option; an exception thrown by a host object ends the script.
            Engine engine = new Engine();
            engine.SetValue("App", (object)this.AppWrapper);
            // sleep blocks the script thread for the given milliseconds.
            engine.SetValue("sleep", (Delegate)new Action<int>(milliseconds => TaskExtensions.WaitAndUnwrap(Task.Delay(milliseconds))));
            engine.SetValue("console", (object)this.logger);
            engine.SetValue("alert", (Delegate)new Action<string>(this.OnScriptAlert));
            engine.SetValue("confirm", (Delegate)new Func<string, bool?>(this.OnScriptConfirm));
            // Caller variables are set last, so a variable named like a built-in such as "App"
            // replaces it.
            if (variables != null)
            {
                foreach (KeyValuePair<string, object> item in variables)
                {
                    engine.SetValue(item.Key, item.Value);
                }
            }
            engine.Execute(script);
        }
        catch (Exception e)
        {
            // Errors go through the static instance, which is the most recently constructed hub.
            DeviceService.Current.DisplayToast(e.Message);
        }
    }

    public void LogMessage(string message)
    {
        this.logger.log(message);
    }

    public void AddVariableChanged(string name, VariableChangedEventHandler handler)
    {
        if (name != null)
        {
            this.GetReference(name).AddVariableChangedListener(handler);
        }
    }

    public void UnsubscribeVariable(long id, string name)
    {
        if (name != null)
        {
            this.GetReference(name).Unsubscribe(id);
        }
    }

    public void SubscribeVariable(long id, string name)
    {
        if (name != null)
        {
            this.GetReference(name).Subscribe(id);
        }
    }

    /// <summary>
    /// Ids start at 1 after each reset because ResetState sets the counter to 0.
    /// </summary>
    public long GenerateSubscribeId()
    {
        lock (DeviceService.SyncRootSeq)
        {
            this.seqCounter++;
            return this.seqCounter;
        }
    }

    public void RemoveVariableChanged(string name, VariableChangedEventHandler handler)
    {
        if (name != null)
        {
            this.GetReference(name).RemoveVariableChangedListener(handler);
        }
    }

    public bool IsVariableTrue(string name)
    {
        // Media command and scene names always read as false, even when a variable of that name
        // exists.
        if (name != null)
        {
            if (name.Contains(".MediaCommand") || name.Contains(".Scene"))
            {
                return false;
            }
        }
        return this.GetVariable(name)?.VariableValue == "true";
    }

    public bool IsVariableEnabled(string name)
    {
        return this.GetVariable(name)?.VariableSource?.IsConnected ?? false;
    }

    internal BaseDeviceVariable GetVariable(string name)
    {
        VariableReference item;
        if (name != null && this.refDic.TryGetValue(name, out item))
        {
            return item.Variable;
        }
        return null;
    }

    internal bool IsAttributeStateVariable(string name)
    {
        return this.GetVariable(name) is AttributeStateVariable;
    }

    public MobileOS Platform
    {
        get { return this.mobileOS; }
    }

    private void SetPlatform(MobileOS os)
    {
        this.mobileOS = os;
    }

    internal IAppManager AppManager
    {
        get { return this.appManager; }
    }

    public void AddNewDevice(BaseDeviceSource source)
    {
        this.RegisterDevice(source);
        // On Windows 10 the source is appended and then moved into place; on all others it
        // is inserted directly at its sorted position.
        if (this.Platform == MobileOS.Windows10)
        {
            System.Collections.Generic.CollectionExtensions.AddAndMoveIntoSortedPosition<AlveMex.Data.BaseDeviceSource>(Devices.Current.Sources, source.Data);
            return;
        }
        System.Collections.Generic.CollectionExtensions.InsertIntoSortedPosition<AlveMex.Data.BaseDeviceSource>(Devices.Current.Sources, source.Data);
    }

    public void RegisterDevice(BaseDeviceSource source)
    {
        ((BindableBase)source.Data).PropertyChanged += new PropertyChangedEventHandler(this.OnSourcePropertyChanged);
        this.sources.Add(source);
        this.CreateVariables(source);
    }

    private void CreateVariables(BaseDeviceSource source)
    {
        AlveMex.Data.BaseDeviceSource sourceData = source.Data;
        // The system source must already be registered; ResetState adds it first, before any
        // device is created.
        InternalSource systemSource = System.Linq.Enumerable.FirstOrDefault<BaseDeviceSource>(System.Linq.Enumerable.Where<BaseDeviceSource>(this.sources, (BaseDeviceSource x) => x is InternalSource)) as InternalSource;
        source.Variables = new List<BaseDeviceVariable>();
        foreach (AlveMex.Data.BaseDeviceVariable variable in sourceData.Variables)
        {
            this.AddVariable(source, variable);
        }
        if (DeviceService.DeviceObjectsSupported && source.Data.Devices != null)
        {
            // A source without a variable generator gives no variables.
            IEnumerable<AlveMex.Data.BaseDeviceVariable> deviceVariables = source.CreateDeviceObjectVariables() ?? System.Linq.Enumerable.Empty<AlveMex.Data.BaseDeviceVariable>();
            IEnumerable<AlveMex.Data.InternalVariable> allInternalVariables = System.Linq.Enumerable.OfType<AlveMex.Data.InternalVariable>(deviceVariables);
            // Except also removes duplicate entries, so each normal variable is added at most
            // once.
            IEnumerable<AlveMex.Data.BaseDeviceVariable> normalVariables = System.Linq.Enumerable.Except<AlveMex.Data.BaseDeviceVariable>(deviceVariables, allInternalVariables);
            IEnumerable<AlveMex.Data.AttributeStateVariable> attributeStateVariables = System.Linq.Enumerable.OfType<AlveMex.Data.AttributeStateVariable>(allInternalVariables);
            IEnumerable<AlveMex.Data.InternalVariable> attributeVariables = System.Linq.Enumerable.Except<AlveMex.Data.InternalVariable>(allInternalVariables, attributeStateVariables);
            foreach (AlveMex.Data.BaseDeviceVariable normalVariable in normalVariables)
            {
                this.AddVariable(source, normalVariable);
            }
            foreach (AlveMex.Data.InternalVariable attributeVariable in attributeVariables)
            {
                (this.AddVariable(systemSource, attributeVariable) as IInternalVariable).Handler = source;
            }
            foreach (AlveMex.Data.AttributeStateVariable availabilityVariable in attributeStateVariables)
            {
                (this.AddVariable(systemSource, availabilityVariable) as IInternalVariable).Handler = source;
            }
        }
        // Access sources get an extra "<Id>.Access" variable, empty at start, in the system
        // source.
        if (source is ICameraConnection)
        {
            (this.AddVariable(systemSource, new AlveMex.Data.LocalVariable(source.Name + ".Access", "")) as IInternalVariable).Handler = source;
        }
        // A failing first update shows a toast and does not undo the variables already added.
        try
        {
            source.FinishedLoadingAllVariables();
        }
        catch (Exception e)
        {
            this.DisplayToast(e.Message);
        }
    }

    internal void RemoveDeviceReferencesFromGroups(IEnumerable<Device> devices)
    {
        var groupCollectionList = Groups.Current.Collections;
        for (int i = 0; i < groupCollectionList.Count; i++)
        {
            var groupCollection = groupCollectionList[i];
            var groupList = groupCollection.Groups;
            for (int j = 0; j < groupList.Count; j++)
            {
                var deviceList = groupList[j].Devices;
                // Removes every group entry whose DeviceName matches the Name of one of the given
                // devices; the matches are copied first because the list is edited in the loop.
                foreach (var device in deviceList.Join(devices, gd => gd.DeviceName, d => d.Name,
                    (gd, d) => gd).ToArray())
                {
                    deviceList.Remove(device);
                }
            }
        }
    }

    public void ReloadSourceVariables(BaseDeviceSource source)
    {
        this.RemoveVariables(source);
        this.CreateVariables(source);
    }

    /// <summary>
    /// Variables are cleared before the source is dropped so the system source can still be
    /// searched for its handler variables.
    /// </summary>
    public void RemoveSource(BaseDeviceSource source)
    {
        this.RemoveVariables(source);
        ((BindableBase)source.Data).PropertyChanged -= new PropertyChangedEventHandler(this.OnSourcePropertyChanged);
        this.sources.Remove(source);
        Devices.Current.Sources.Remove(source.Data);
        DeviceSettings.ClearForDevice(source.Name);
        source.Dispose();
    }

    private void RemoveVariables(BaseDeviceSource source)
    {
        InternalSource systemSource = System.Linq.Enumerable.FirstOrDefault<BaseDeviceSource>(System.Linq.Enumerable.Where<BaseDeviceSource>(this.sources, (BaseDeviceSource x) => x is InternalSource)) as InternalSource;
        this.ClearVariables(source, source.Variables);
        // Attribute, availability and access variables of this device live in the system source
        // with Handler set to it; they must be cleared there too. Materialised with ToArray before
        // ClearVariables edits the list.
        IInternalVariable[] handledVariables = System.Linq.Enumerable.ToArray<IInternalVariable>(from v in System.Linq.Enumerable.OfType<IInternalVariable>(systemSource.Variables)
                                                                                      where v.Handler == source
                                                                                      select v);
        this.ClearVariables(systemSource, handledVariables);
    }

    private void ClearVariables(BaseDeviceSource source, IEnumerable<BaseDeviceVariable> variables)
    {
        // Copies first because the loop removes tokens from the same list it may have been given.
        IEnumerable<BaseDeviceVariable> copy = System.Linq.Enumerable.ToArray(variables);
        foreach (BaseDeviceVariable variable in copy)
        {
            VariableReference reference;
            if (variable.Name != null && this.refDic.TryGetValue(variable.Name, out reference))
            {
                // The reference is kept and only emptied, so subscribers and links on the name
                // survive a ReplaceDevice and pick up the new variable.
                reference.UpdateVariable(null);
            }
            source.Variables.Remove(variable);
            variable.Dispose();
        }
    }

    public BaseDeviceVariable AddVariable(BaseDeviceSource source, AlveMex.Data.BaseDeviceVariable variableData)
    {
        BaseDeviceVariable variable = source.CreateVariable(variableData);
        variable.Initialize(source);
        source.Variables.Add(variable);
        if (variable.Name != null)
        {
            // GetReference creates the reference if a subscriber asked for the name first, so
            // handlers attached before the variable existed start seeing it here.
            VariableReference reference = this.GetReference(variable.Name);
            reference.UpdateVariable(variable);
            // Each referenced variable's reference is pointed at this one, so reading the
            // referenced name follows through to this variable.
            foreach (BaseDeviceVariable child in variable.GetChildVariables())
            {
                if (child?.Name != null)
                this.GetReference(child.Name).AddIndirectReference(reference);
            }
        }
        return variable;
    }

    /// <summary>
    /// Reads and adds under SyncRootDic so two threads asking for a new name share one reference.
    /// FindVariable and ClearVariables read refDic without this lock.
    /// </summary>
    private VariableReference GetReference(string name)
    {
        lock (DeviceService.SyncRootDic)
        {
            VariableReference result;
            if (!this.refDic.TryGetValue(name, out result))
            {
                result = new VariableReference(name);
                this.refDic.Add(name, result);
            }
            return result;
        }
    }

    private void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        AlveMex.Data.BaseDeviceSource baseDeviceSource = sender as AlveMex.Data.BaseDeviceSource;
        // Changes are ignored while the source is being edited or once it is no longer listed.
        if (Devices.Current.Sources.Contains(baseDeviceSource) && !baseDeviceSource.Editing)
        {
            this.OnDeviceSettingsChanged(EventArgs.Empty);
        }
    }

    public void TouchVariable(string elementId, string deviceVariableName)
    {
        this.FindResolvedVariable(elementId);
    }

    /// <summary>
    /// Follows virtual bindings to the variable they select, recursively; a binding with no
    /// selection resolves to itself. A chain of bindings that loops back never ends.
    /// </summary>
    internal BaseDeviceVariable FindResolvedVariable(string name)
    {
        BaseDeviceVariable token = this.GetVariable(name);
        if (token != null)
        {
            if (token is VirtualDeviceVariable)
            {
                string referenceName = ((VirtualDeviceVariable)token).CurrentVariableMapping;
                if (!string.IsNullOrEmpty(referenceName))
                {
                    return this.FindResolvedVariable(referenceName);
                }
            }
            return token;
        }
        return null;
    }

    public void ResetState()
    {
        this.ResetMediaState();
        foreach (BaseDeviceSource device in this.sources)
        {
            if (device.Variables != null)
            {
                foreach (BaseDeviceVariable variable in device.Variables)
                {
                    variable.Dispose();
                }
                device.Variables.Clear();
            }
            device.Dispose();
        }
        this.sources.Clear();
        // Dropping all references also drops every subscriber and link; callers must subscribe
        // again after a reset.
        this.refDic.Clear();
        this.seqCounter = 0L;
        // The system source is rebuilt first so CreateVariables of every later device can find it.
        AlveMex.Data.InternalSource internalSource = new AlveMex.Data.InternalSource { Name = "SystemVariables" };
        InternalSource systemSource = new InternalSource(internalSource);
        ((BindableBase)internalSource).PropertyChanged += new PropertyChangedEventHandler(this.OnSourcePropertyChanged);
        this.sources.Add(systemSource);
        this.AddVariable(systemSource, new AlveMex.Data.LocalVariable("App.IsIdle", "False"));
        this.AddVariable(systemSource, new AlveMex.Data.LocalVariable("App.Orientation", this.AppManager.DisplayOrientation));
        this.AddVariable(systemSource, new AlveMex.Data.LocalVariable("App.Version", Xamarin.Essentials.AppInfo.VersionString));
        this.AddVariable(systemSource, new AlveMex.Data.LocalVariable("CurrentPage.FileName", ""));
        this.AddVariable(systemSource, new AlveMex.Data.LocalVariable("CurrentPage.Title", ""));
        this.AddVariable(systemSource, new AlveMex.Data.LocalVariable("CurrentRoom.Name", "Home"));
        // Ready is set before scene and device variables exist, so readers may see the hub ready
        // while those names are still missing.
        this.SetReady(true);
        foreach (Scene scene in Scenes.Current.Items)
        {
            // Five variables per scene, named "<scene>.<property>", e.g. "Lounge.Icon".
            this.AddVariable(systemSource, new AlveMex.Data.ScenePropertyVariable(scene.Name + "." + "DetailsTemplate", scene, "DetailsTemplate"));
            this.AddVariable(systemSource, new AlveMex.Data.ScenePropertyVariable(scene.Name + "." + "DisplayName", scene, "DisplayName"));
            this.AddVariable(systemSource, new AlveMex.Data.ScenePropertyVariable(scene.Name + "." + "Icon", scene, "Icon"));
            this.AddVariable(systemSource, new AlveMex.Data.ScenePropertyVariable(scene.Name + "." + "Name", scene, "Name"));
            this.AddVariable(systemSource, new AlveMex.Data.ScenePropertyVariable(scene.Name + "." + "TileTemplate", scene, "TileTemplate"));
        }
        // OrderBy on a bool puts false first, so every non-virtual source is registered before the
        // virtual devices; OrderBy is stable, keeping list order inside each group.
        foreach (AlveMex.Data.BaseDeviceSource source in System.Linq.Enumerable.OrderBy<AlveMex.Data.BaseDeviceSource, bool>(Devices.Current.Sources, (AlveMex.Data.BaseDeviceSource x) => x is AlveMex.Data.VirtualDevice))
        {
            // A source that can't be created is reported; the sources after it still load.
            try
            {
                this.RegisterDevice(DeviceFactory.Create(source));
            }
            catch (Exception ex)
            {
                this.DisplayToast(ex.Message);
            }
        }
    }

    internal static bool DeviceObjectsSupported
    {
        get { return DeviceService.Current?.AppManager.SupportsDeviceObjects ?? false; }
    }

    internal BaseDeviceSource FindDeviceByName(string name)
    {
        if (name != null)
        {
            return System.Linq.Enumerable.FirstOrDefault<BaseDeviceSource>(System.Linq.Enumerable.Where<BaseDeviceSource>(this.sources, (BaseDeviceSource x) => x.Name == name));
        }
        return null;
    }

    internal IEnumerable<BaseDeviceSource> GetSources()
    {
        return this.sources;
    }

    internal IEnumerable<T> GetSources<T>() where T : BaseDeviceSource
    {
        return System.Linq.Enumerable.OfType<T>(this.sources);
    }

    public bool IsValidVariable(string name)
    {
        return this.GetVariable(name) != null;
    }

    public bool IsVariableSet(string name)
    {
        BaseDeviceVariable variable = this.GetVariable(name);
        if (variable == null)
        {
            return false;
        }
        // True only when the variable's source exists and reports a connection.
        return variable.VariableSource?.IsConnected == true;
    }

    public string GetVariableValue(string name)
    {
        return this.GetVariable(name)?.VariableValue;
    }

    public object GetVariableActualValue(string name)
    {
        return this.GetVariable(name)?.GetTypedValue(false);
    }

    public void SetVariableValue(string name, string value)
    {
        if (string.IsNullOrEmpty(name))
        {
            throw new Exception("Undefined variable");
        }
        BaseDeviceVariable variable = this.GetVariable(name);
        if (variable != null && variable is VirtualDeviceVariable)
        {
            (variable as VirtualDeviceVariable).SetQueryParameterVariableIfPossible(value);
        }
    }

    public async Task SetVariableAsync(string name, string value)
    {
        await this.SetVariableValueAsync(name, value, false);
    }

    public async Task SetVariableValueAsync(string name, string value, bool runInBackground = false)
    {
        if (string.IsNullOrEmpty(name))
        {
            throw new Exception("Undefined variable");
        }
        BaseDeviceVariable token = this.GetVariable(name);
        if (token != null)
        {
            BaseDeviceSource sourceInternal = token.VariableSource;
            if (runInBackground)
            {
                // With runInBackground the assignment starts on a pool thread; the caller still
                // awaits its completion.
                await Task.Run(() => sourceInternal.SetVariable(token, value));
                return;
            }
            await sourceInternal.SetVariable(token, value);
            return;
        }
        // A name with no variable may still run a scene: "Lounge.Scene" has length 12, minus the 6
        // characters of ".Scene" leaves "Lounge". Anything else, or a scene that does not run,
        // throws.
        if (!name.EndsWith(".Scene") || !this.AppManager.TryRunScene(name.Substring(0, name.Length - 6)))
        {
            throw new Exception(string.Format("Invalid variable {0}", name));
        }
    }

    public CancellationToken StopCancellationToken
    {
        get { return this.taskDisposeCancellationToken; }
    }

    private void SetCancellationToken(CancellationToken token)
    {
        this.taskDisposeCancellationToken = token;
    }

    /// <summary>
    /// async void: the outer catch keeps any exception from reaching the synchronization context. A
    /// second call while running does nothing.
    /// </summary>
    public async void StartRunLoop()
    {
        try
        {
            if (this.IsRunning())
            {
                return;
            }
            // Cancels and disposes the previous token source before a new one is created, so old
            // loops stop.
            this.Shutdown();
            this.SetRunning(true);
            this.taskDisposeCancellationTokenSource = new CancellationTokenSource();
            this.SetCancellationToken(this.taskDisposeCancellationTokenSource.Token);
            CancellationToken token = this.StopCancellationToken;
            // Address refresh failure is ignored; startup continues with whatever addresses are
            // known.
            try
            {
                await NetworkInformation.RefreshHostAddressList();
            }
            catch
            {
            }
            this.AppManager.CheckFtp(token);
            this.StartHttpServerIfNeeded(token);
            foreach (BaseDeviceSource device in this.sources)
            {
                // A source that fails to start is reported; the others still start.
                try
                {
                    device.Start(token);
                }
                catch (Exception ex)
                {
                    this.DisplayToast(ex.Message);
                }
            }
            this.StartCameraStreams();
            try
            {
                // UPnP search starts one second after the other services; a cancel during the
                // delay skips it.
                await Task.Delay(1000, token);
                TaskExtensions.Observe(Task.Run(() => this.SearchUpnpDevices(token), token));
            }
            catch
            {
            }
        }
        catch
        {
        }
    }

    public async Task RestartAsync()
    {
        // Shutdown runs before stopping devices so running loops see cancellation first.
        this.Shutdown();
        await this.StopDevicesAsync(true);
        this.StartRunLoop();
    }

    public void Shutdown()
    {
        // Clearing both started flags lets StartServices start discovery and events again on the
        // next run.
        this.SetRunning(false);
        this.listenersStarted = false;
        if (taskDisposeCancellationTokenSource != null)
        {
            if (!taskDisposeCancellationTokenSource.IsCancellationRequested)
            {
                taskDisposeCancellationTokenSource.Cancel();
            }
            taskDisposeCancellationTokenSource.Dispose();
            taskDisposeCancellationTokenSource = null;
        }
        this.mediaPingersStarted = false;
    }

    /// <summary>
    /// Gives all devices 5000 ms together; a timeout is swallowed and a toast is shown only for
    /// devices still running, and only when waitToComplete is true.
    /// </summary>
    public async Task StopDevicesAsync(bool waitToComplete)
    {
        Tuple<string, Task>[] tuple = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(this.sources, (BaseDeviceSource x) => new Tuple<string, Task>(x.Data.DisplayName, x.StopAndWaitForCompleteStop())));
        try
        {
            await TaskExtensions.WithTimeout(Task.WhenAll(System.Linq.Enumerable.Select(tuple, (Tuple<string, Task> t) => t.Item2)), 5000);
        }
        catch
        {
        }
        Tuple<string, Task>[] array = tuple;
        foreach (var tuple2 in array)
        {
            if (!tuple2.Item2.IsCompleted && waitToComplete)
            {
                this.DisplayToast("Failed to stop '" + tuple2.Item1 + "'");
            }
        }
    }

    public bool HasActiveDevice()
    {
        // Where followed by Any returns true as soon as one source is active.
        return System.Linq.Enumerable.Any(System.Linq.Enumerable.Where(this.sources, (BaseDeviceSource x) => x.IsRunning));
    }

    public async Task WaitForDevicesAsync()
    {
        foreach (BaseDeviceSource device in this.sources)
        {
            if (device.IsRunning)
            {
                await device.WaitForConnectTask();
            }
        }
    }

    /// <summary>
    /// Lock-free add: retries the compare-exchange until no other thread changed the delegate in
    /// between.
    /// </summary>
    public void AddChanged(EventHandler eventHandler)
    {
        EventHandler eventHandler2 = ChangedHandler;
        EventHandler eventHandler3;
        do
        {
            eventHandler3 = eventHandler2;
            EventHandler value = (EventHandler)Delegate.Combine(eventHandler3, eventHandler);
            eventHandler2 = Interlocked.CompareExchange(ref ChangedHandler, value, eventHandler3);
        }
        while (eventHandler2 != eventHandler3);
    }

    public void RemoveChanged(EventHandler eventHandler)
    {
        EventHandler eventHandler2 = ChangedHandler;
        EventHandler eventHandler3;
        do
        {
            eventHandler3 = eventHandler2;
            EventHandler value = (EventHandler)Delegate.Remove(eventHandler3, eventHandler);
            eventHandler2 = Interlocked.CompareExchange(ref ChangedHandler, value, eventHandler3);
        }
        while (eventHandler2 != eventHandler3);
    }

    /// <summary>
    /// Copies the delegate first so a concurrent remove cannot null it between the check and the
    /// call.
    /// </summary>
    internal void OnDeviceSettingsChanged(EventArgs e)
    {
        EventHandler changedHandler = ChangedHandler;
        if (changedHandler != null)
        {
            changedHandler(this, e);
        }
    }

    public void DisplayToast(string errorMessage)
    {
        this.AppManager.AppScriptWrapper.ShowToast(errorMessage);
    }

    public void AddDialogRequested(EventHandler<DialogRequestEventArgs> eventHandler)
    {
        EventHandler<DialogRequestEventArgs> eventHandler2 = DialogRequestedHandler;
        EventHandler<DialogRequestEventArgs> eventHandler3;
        do
        {
            eventHandler3 = eventHandler2;
            EventHandler<DialogRequestEventArgs> value = (EventHandler<DialogRequestEventArgs>)Delegate.Combine(eventHandler3, eventHandler);
            eventHandler2 = Interlocked.CompareExchange(ref DialogRequestedHandler, value, eventHandler3);
        }
        while (eventHandler2 != eventHandler3);
    }

    public void RemoveDialogRequested(EventHandler<DialogRequestEventArgs> eventHandler)
    {
        EventHandler<DialogRequestEventArgs> eventHandler2 = DialogRequestedHandler;
        EventHandler<DialogRequestEventArgs> eventHandler3;
        do
        {
            eventHandler3 = eventHandler2;
            EventHandler<DialogRequestEventArgs> value = (EventHandler<DialogRequestEventArgs>)Delegate.Remove(eventHandler3, eventHandler);
            eventHandler2 = Interlocked.CompareExchange(ref DialogRequestedHandler, value, eventHandler3);
        }
        while (eventHandler2 != eventHandler3);
    }

    internal void OnDialogRequested(DialogRequestEventArgs args)
    {
        EventHandler<DialogRequestEventArgs> eventHandler = DialogRequestedHandler;
        if (eventHandler != null)
        {
            eventHandler(this, args);
        }
    }

    /// <summary>
    /// The returned task completes only when a dialog handler sets the completion source; with no
    /// handler attached it never completes.
    /// </summary>
    public Task<bool?> DisplayAlert(string title, string message, string acceptText, string cancelText)
    {
        DialogRequestEventArgs request = new DialogRequestEventArgs();
        request.Title = title;
        request.Message = message;
        request.AcceptText = acceptText;
        request.CancelText = cancelText;
        this.OnDialogRequested(request);
        return request.CompletionSource.Task;
    }

    /// <summary>
    /// Raised when a source needs the user to sign in (OAuth or user name and password); the
    /// handler completes args.Result.
    /// </summary>
    public event EventHandler<AuthorizationRequestedEventArgs> AuthorizationRequested;

    public void OnAuthorizationRequested(AuthorizationRequestedEventArgs args)
    {
        this.AuthorizationRequested?.Invoke(this, args);
    }

    public void StartHttpServerIfNeeded(CancellationToken token)
    {
        this.StartServices(token);
    }

    // Implemented in DeviceService.Media.cs (media, cameras and discovery).
    partial void ResetMediaState();

    partial void StartServices(CancellationToken token);

    partial void StartCameraStreams();

    partial void SearchUpnpDevices(CancellationToken token);

    private void OnScriptAlert(string message)
    {
        this.ShowAlert(message);
    }

    private bool? OnScriptConfirm(string message)
    {
        return this.ConfirmDialog(message);
    }
}
}
