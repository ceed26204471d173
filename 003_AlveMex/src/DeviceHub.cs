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

internal sealed class DeviceHub
{
    private const MobileOS AppendSortedPlatform = (MobileOS)6;

    private List<ApplicationContext> sources;

    private Dictionary<string, VariableReference> refDic;

    private long seqCounter;

    private bool isReady;

    private bool isRunning;

    private static DeviceHub instance;

    private MobileOS mobileOS;

    private readonly IAppManager appManager;

    private Logger2 logger;

    private CancellationToken taskDisposeCancellationToken;

    private CancellationTokenSource taskDisposeCancellationTokenSource;

    private bool listenersStarted;

    private bool mediaPingersStarted;

    private EventHandler ChangedHandler;

    private EventHandler<EditorSession> StatusChangedHandler;

    private EventHandler<DialogRequestEventArgs> DialogRequestedHandler;

    private static readonly object SyncRootSeq = new object();

    private static readonly object SyncRootDic = new object();

    /// <summary>
    /// Each new hub replaces the static instance, so GetInstance always returns the latest one.
    /// </summary>
    public DeviceHub(IAppManager appMngr)
    {
        DeviceHub.SetInstance(this);
        this.appManager = appMngr;
        this.SetPlatform(this.GetAppManager().Platform);
        this.sources = new List<ApplicationContext>();
        this.refDic = new Dictionary<string, VariableReference>();
        this.GetAppScriptWrapper().SetDeviceHub(this);
        this.logger = new Logger2();
    }

    public AppWrapperBase GetAppScriptWrapper()
    {
        return this.GetAppManager().AppScriptWrapper;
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

    public static DeviceHub GetInstance()
    {
        return DeviceHub.instance;
    }

    private static void SetInstance(DeviceHub hub)
    {
        DeviceHub.instance = hub;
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
        return this.RequestDialog("", message, "OK", "Cancel").Result;
    }

    /// <summary>
    /// Blocks like ConfirmDialog; the dialog offers only "OK".
    /// </summary>
    internal void ShowAlert(string message)
    {
        TaskExtensions.WaitAndUnwrap(this.RequestDialog("", message, null, "OK"));
    }

    internal void RunScript(string script, IDictionary<string, object> variables)
    {
        try
        {
            // CatchClrExceptions lets scripts catch exceptions thrown by host objects.
            Engine engine = new Engine(options => options.CatchClrExceptions());
            engine.SetValue("App", (object)this.GetAppScriptWrapper());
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
            DeviceHub.GetInstance().ShowToast(e.Message);
        }
    }

    public void Log(string message)
    {
        this.logger.Log(message);
    }

    public void Subscribe(string name, ChangeHandler handler)
    {
        if (name != null)
        {
            this.GetReference(name).AddHandler(handler);
        }
    }

    public void DetachLink(long id, string name)
    {
        if (name != null)
        {
            this.GetReference(name).RemoveLink(id);
        }
    }

    public void AttachLink(long id, string name)
    {
        if (name != null)
        {
            this.GetReference(name).AddLink(id);
        }
    }

    /// <summary>
    /// Ids start at 1 after each reset because ResetState sets the counter to 0.
    /// </summary>
    public long NextVariableId()
    {
        lock (DeviceHub.SyncRootSeq)
        {
            this.seqCounter++;
            return this.seqCounter;
        }
    }

    public void Unsubscribe(string name, ChangeHandler handler)
    {
        if (name != null)
        {
            this.GetReference(name).RemoveHandler(handler);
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
        return this.FindVariable(name)?.IsTrue() ?? false;
    }

    public bool IsVariableEnabled(string name)
    {
        return this.FindVariable(name)?.IsEnabled() ?? false;
    }

    internal VariableBase FindVariable(string name)
    {
        VariableReference item;
        if (name != null && this.refDic.TryGetValue(name, out item))
        {
            return item.GetValue();
        }
        return null;
    }

    internal bool IsSourceVariable(string name)
    {
        return this.FindVariable(name) is DeviceVariable;
    }

    public MobileOS GetPlatform()
    {
        return this.mobileOS;
    }

    private void SetPlatform(MobileOS os)
    {
        this.mobileOS = os;
    }

    internal IAppManager GetAppManager()
    {
        return this.appManager;
    }

    public void AddDevice(ApplicationContext s)
    {
        this.RegisterDevice(s);
        // On platform value 6 the source is appended and then moved into place; on all others it
        // is inserted directly at its sorted position.
        if (this.GetPlatform() == AppendSortedPlatform)
        {
            System.Collections.Generic.CollectionExtensions.AddAndMoveIntoSortedPosition<BaseDeviceSource>(Devices.Current.Sources, s.Source);
            return;
        }
        System.Collections.Generic.CollectionExtensions.InsertIntoSortedPosition<BaseDeviceSource>(Devices.Current.Sources, s.Source);
    }

    public void RegisterDevice(ApplicationContext s)
    {
        ((BindableBase)s.Source).PropertyChanged += new PropertyChangedEventHandler(this.OnSourcePropertyChanged);
        this.sources.Add(s);
        this.CreateVariables(s);
    }

    private void CreateVariables(ApplicationContext s)
    {
        BaseDeviceSource source = s.Source;
        // The system source must already be registered; ResetState adds it first, before any
        // device is created.
        SystemSource systemSource = System.Linq.Enumerable.FirstOrDefault<ApplicationContext>(System.Linq.Enumerable.Where<ApplicationContext>(this.sources, (ApplicationContext x) => x is SystemSource)) as SystemSource;
        s.SetVariableList(new List<VariableBase>());
        foreach (BaseDeviceVariable variable in source.Variables)
        {
            this.AddVariable(s, variable);
        }
        if (DeviceHub.IsDeviceObjectsSupported() && s.Source.Devices != null)
        {
            IEnumerable<BaseDeviceVariable> deviceVariables = s.GetVariables();
            IEnumerable<InternalVariable> allInternalVariables = System.Linq.Enumerable.OfType<InternalVariable>(deviceVariables);
            // Except also removes duplicate entries, so each normal variable is added at most
            // once.
            IEnumerable<BaseDeviceVariable> normalVariables = System.Linq.Enumerable.Except<BaseDeviceVariable>(deviceVariables, allInternalVariables);
            IEnumerable<AttributeStateVariable> attributeStateVariables = System.Linq.Enumerable.OfType<AttributeStateVariable>(allInternalVariables);
            IEnumerable<InternalVariable> attributeVariables = System.Linq.Enumerable.Except<InternalVariable>(allInternalVariables, attributeStateVariables);
            foreach (BaseDeviceVariable normalVariable in normalVariables)
            {
                this.AddVariable(s, normalVariable);
            }
            foreach (InternalVariable attributeVariable in attributeVariables)
            {
                (this.AddVariable(systemSource, attributeVariable) as RemoteCommandBase).Handler = s;
            }
            foreach (AttributeStateVariable availabilityVariable in attributeStateVariables)
            {
                (this.AddVariable(systemSource, availabilityVariable) as RemoteCommandBase).Handler = s;
            }
        }
        // Access sources get an extra "<Id>.Access" variable, empty at start, in the system
        // source.
        if (s is AccessCameraSource || s is AccessSource)
        {
            (this.AddVariable(systemSource, new LocalVariable(s.Id + ".Access", "")) as RemoteCommandBase).Handler = s;
        }
        // A failing first update shows a toast and does not undo the variables already added.
        try
        {
            s.UpdateValue();
        }
        catch (Exception e)
        {
            this.ShowToast(e.Message);
        }
    }

    internal void RemoveMissingGroupDevices(IEnumerable<Device> devices)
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

    public void ReplaceDevice(ApplicationContext s)
    {
        this.RemoveVariables(s);
        this.CreateVariables(s);
    }

    /// <summary>
    /// Variables are cleared before the source is dropped so the system source can still be
    /// searched for its handler variables.
    /// </summary>
    public void RemoveDevice(ApplicationContext s)
    {
        this.RemoveVariables(s);
        ((BindableBase)s.Source).PropertyChanged -= new PropertyChangedEventHandler(this.OnSourcePropertyChanged);
        this.sources.Remove(s);
        Devices.Current.Sources.Remove(s.Source);
        FileNames.Remove(s.Id);
        s.Dispose();
    }

    private void RemoveVariables(ApplicationContext s)
    {
        SystemSource systemSource = System.Linq.Enumerable.FirstOrDefault<ApplicationContext>(System.Linq.Enumerable.Where<ApplicationContext>(this.sources, (ApplicationContext x) => x is SystemSource)) as SystemSource;
        this.ClearVariables(s, s.GetVariableList());
        // Attribute, availability and access variables of this device live in the system source
        // with Handler set to it; they must be cleared there too. Materialised with ToArray before
        // ClearVariables edits the list.
        RemoteCommandBase[] array = System.Linq.Enumerable.ToArray<RemoteCommandBase>(from v in System.Linq.Enumerable.OfType<RemoteCommandBase>(systemSource.GetVariableList())
                                                                                      where v.Handler == s
                                                                                      select v);
        this.ClearVariables(systemSource, array);
    }

    private void ClearVariables(ApplicationContext s, IEnumerable<VariableBase> tokenList)
    {
        // Copies first because the loop removes tokens from the same list it may have been given.
        IEnumerable<VariableBase> enumerable = System.Linq.Enumerable.ToArray(tokenList);
        foreach (VariableBase token in enumerable)
        {
            VariableReference item;
            if (token.GetName() != null && this.refDic.TryGetValue(token.GetName(), out item))
            {
                // The reference is kept and only emptied, so subscribers and links on the name
                // survive a ReplaceDevice and pick up the new variable.
                item.SetValue(null);
            }
            s.GetVariableList().Remove(token);
            token.Dispose();
        }
    }

    public VariableBase AddVariable(ApplicationContext s, BaseDeviceVariable v)
    {
        VariableBase value = s.CreateVariable(v);
        value.SetParentSource(s);
        s.GetVariableList().Add(value);
        if (value.GetName() != null)
        {
            // GetReference creates the reference if a subscriber asked for the name first, so
            // handlers attached before the variable existed start seeing it here.
            VariableReference removeRef = this.GetReference(value.GetName());
            removeRef.SetValue(value);
            // Each referenced variable's reference is pointed at this one, so reading the
            // referenced name follows through to this variable.
            foreach (VariableBase item in value.GetReferences())
            {
                this.GetReference(item.GetName()).AssignValue(removeRef);
            }
        }
        return value;
    }

    /// <summary>
    /// Reads and adds under SyncRootDic so two threads asking for a new name share one reference.
    /// FindVariable and ClearVariables read refDic without this lock.
    /// </summary>
    private VariableReference GetReference(string name)
    {
        lock (DeviceHub.SyncRootDic)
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
        BaseDeviceSource baseDeviceSource = sender as BaseDeviceSource;
        // Changes are ignored while the source is being edited or once it is no longer listed.
        if (Devices.Current.Sources.Contains(baseDeviceSource) && !baseDeviceSource.Editing)
        {
            this.OnSourcesChanged(EventArgs.Empty);
        }
    }

    public void TouchVariable(string elementId, string deviceVariableName)
    {
        this.FindResolvedVariable(elementId);
    }

    /// <summary>
    /// Maps a device variable to the id its source uses for the element, e.g. an IscpClient named
    /// "Amp" with device id 2 gives "Amp.Zone2". Returns null for null arguments, a non-device
    /// variable or an unlisted source type.
    /// </summary>
    private string GetPrimaryElementContext(string elementId, string deviceVariableName)
    {
        if (elementId == null || deviceVariableName == null)
        {
            return null;
        }
        DeviceVariable variable = this.FindResolvedVariable(deviceVariableName) as DeviceVariable;
        if (variable != null)
        {
            Device device = variable.GetDefinition().Device;
            BaseDeviceSource source = ((RemoteCommandBase)variable).Handler.Source;
            if (source is YamahaMusicCast)
            {
                string value = "Main";
                // Ids outside 1 to 4 keep the default "Main".
                switch (device.GetIdAsInt())
                {
                    case 1:
                        value = "Main";
                        break;
                    case 2:
                        value = "Zone2";
                        break;
                    case 3:
                        value = "Zone3";
                        break;
                    case 4:
                        value = "Zone4";
                        break;
                }
                return source.Name + "." + value;
            }
            if (source is YamahaReceiver)
            {
                string value2 = "Main";
                switch (device.GetIdAsInt())
                {
                    case 1:
                        value2 = "Main";
                        break;
                    case 2:
                        value2 = "Zone2";
                        break;
                    case 3:
                        value2 = "Zone3";
                        break;
                    case 4:
                        value2 = "Zone4";
                        break;
                }
                return source.Name + "." + value2;
            }
            if (source is IscpClient)
            {
                return source.Name + ".Zone" + device.GetIdAsInt();
            }
            if (source is HeosClient)
            {
                return source.Name + ":" + device.Id;
            }
            if (source is DMReceiver)
            {
                string value3 = "1";
                // Ids outside 1 to 3 keep the default "1".
                switch (device.GetIdAsInt())
                {
                    case 1:
                        value3 = "1";
                        break;
                    case 2:
                        value3 = "2";
                        break;
                    case 3:
                        value3 = "3";
                        break;
                }
                return source.Name + "." + value3;
            }
            if (source is ArloClient || source is NetatmoClient)
            {
                return source.Name + "." + device.Id;
            }
            if (source is VeraController)
            {
                return source.Name + ".Camera" + device.Id;
            }
            if (source is DoorBird)
            {
                return source.Name;
            }
            if (source is SmartThingsHub)
            {
                // An id without '|' gets "|main" appended, e.g. "abc" becomes "abc|main"; an id
                // already holding '|' is used as is.
                if (device.Id.IndexOf('|') == -1)
                {
                    return device.Id + "|main";
                }
                return device.Id;
            }
            if (source is NestClient || source is Sonos || source is UpnpRootDevice || source is AlveMex.Data.GoogleCast)
            {
                return device.Id;
            }
            if (source is HomeAssistant)
            {
                return source.Name + "." + device.Id;
            }
        }
        return null;
    }

    /// <summary>
    /// Follows virtual bindings to the variable they select, recursively; a binding with no
    /// selection resolves to itself. A chain of bindings that loops back never ends.
    /// </summary>
    internal VariableBase FindResolvedVariable(string name)
    {
        VariableBase token = this.FindVariable(name);
        if (token != null)
        {
            if (token is VirtualDeviceBinding)
            {
                string referenceName = ((VirtualDeviceBinding)token).GetSelectedValue();
                if (!string.IsNullOrEmpty(referenceName))
                {
                    return this.FindResolvedVariable(referenceName);
                }
            }
            return token;
        }
        return null;
    }

    public IActionContext FindNamedItem(string id, bool createGroupVariable, string elementName)
    {
        // With device objects the id is replaced by the resolved element id, which may be null;
        // then no source or entry with an id matches unless its id is null.
        if (DeviceHub.IsDeviceObjectsSupported() && !createGroupVariable)
        {
            id = this.GetPrimaryElementContext(id, elementName);
        }
        foreach (ApplicationContext sourceX in this.sources)
        {
            IEnumerable<IActionContext> sourceList = sourceX.GetSources();
            if (sourceList != null)
            {
                foreach (IActionContext item2 in sourceList)
                {
                    if (item2.Id == id)
                    {
                        return item2;
                    }
                }
            }
        }
        // UPnP browse entries are searched only after every device source, so a device item wins
        // when ids collide.
        foreach (BrowseEntry entry in UpnpBrowser.GetEntries())
        {
            if (entry.Id == id)
            {
                return entry;
            }
        }
        return null;
    }

    public IMediaServer FindNamedSource(string id, string elementName)
    {
        if (DeviceHub.IsDeviceObjectsSupported())
        {
            id = this.GetPrimaryElementContext(id, elementName);
        }
        foreach (ApplicationContext sourceX in this.sources)
        {
            IEnumerable<IMediaServer> sourceList = sourceX.GetMediaServers();
            if (sourceList != null)
            {
                foreach (IMediaServer item2 in sourceList)
                {
                    if (item2.Id == id)
                    {
                        return item2;
                    }
                }
            }
        }
        return null;
    }

    public void ResetState()
    {
        foreach (BrowseEntry entry in UpnpBrowser.GetEntries())
        {
            // Close failures are ignored so one bad entry cannot stop the reset.
            try
            {
                entry.Close();
            }
            catch
            {
            }
        }
        UpnpBrowser.Clear();
        EventRegistry.Clear();
        UpnpDeviceCache.Clear();
        foreach (ApplicationContext device in this.sources)
        {
            if (device.GetVariableList() != null)
            {
                foreach (VariableBase variable in device.GetVariableList())
                {
                    variable.Dispose();
                }
                device.GetVariableList().Clear();
            }
            device.Dispose();
        }
        this.sources.Clear();
        // Dropping all references also drops every subscriber and link; callers must subscribe
        // again after a reset.
        this.refDic.Clear();
        this.seqCounter = 0L;
        // The system source is rebuilt first so CreateVariables of every later device can find it.
        InternalSource internalSource = new InternalSource { Name = "SystemVariables" };
        SystemSource systemSource = new SystemSource(internalSource);
        ((BindableBase)internalSource).PropertyChanged += new PropertyChangedEventHandler(this.OnSourcePropertyChanged);
        this.sources.Add(systemSource);
        this.AddVariable(systemSource, new LocalVariable("App.IsIdle", "False"));
        this.AddVariable(systemSource, new LocalVariable("App.Orientation", this.GetAppManager().DisplayOrientation));
        this.AddVariable(systemSource, new LocalVariable("App.Version", Xamarin.Essentials.AppInfo.VersionString));
        this.AddVariable(systemSource, new LocalVariable("CurrentPage.FileName", ""));
        this.AddVariable(systemSource, new LocalVariable("CurrentPage.Title", ""));
        this.AddVariable(systemSource, new LocalVariable("CurrentRoom.Name", "Home"));
        // Ready is set before scene and device variables exist, so readers may see the hub ready
        // while those names are still missing.
        this.SetReady(true);
        foreach (Scene scene in Scenes.Current.Items)
        {
            // Five variables per scene, named "<scene>.<property>", e.g. "Lounge.Icon".
            this.AddVariable(systemSource, new ScenePropertyVariable(scene.Name + "." + "DetailsTemplate", scene, "DetailsTemplate"));
            this.AddVariable(systemSource, new ScenePropertyVariable(scene.Name + "." + "DisplayName", scene, "DisplayName"));
            this.AddVariable(systemSource, new ScenePropertyVariable(scene.Name + "." + "Icon", scene, "Icon"));
            this.AddVariable(systemSource, new ScenePropertyVariable(scene.Name + "." + "Name", scene, "Name"));
            this.AddVariable(systemSource, new ScenePropertyVariable(scene.Name + "." + "TileTemplate", scene, "TileTemplate"));
        }
        // OrderBy on a bool puts false first, so every non-virtual source is registered before the
        // virtual devices; OrderBy is stable, keeping list order inside each group.
        foreach (BaseDeviceSource source in System.Linq.Enumerable.OrderBy<BaseDeviceSource, bool>(Devices.Current.Sources, (BaseDeviceSource x) => x is VirtualDevice))
        {
            this.RegisterDevice(DeviceFactory.Create(source));
        }
    }

    internal static bool IsDeviceObjectsSupported()
    {
        return DeviceHub.GetInstance()?.GetAppManager().SupportsDeviceObjects ?? false;
    }

    internal ApplicationContext FindDeviceByName(string name)
    {
        if (name != null)
        {
            return System.Linq.Enumerable.FirstOrDefault<ApplicationContext>(System.Linq.Enumerable.Where<ApplicationContext>(this.sources, (ApplicationContext x) => x.Id == name));
        }
        return null;
    }

    internal IEnumerable<ApplicationContext> GetDevices()
    {
        return this.sources;
    }

    internal IEnumerable<T> GetDevicesOfType<T>() where T : ApplicationContext
    {
        return System.Linq.Enumerable.OfType<T>(this.sources);
    }

    public bool HasVariable(string name)
    {
        return this.FindVariable(name) != null;
    }

    public bool IsVariableSet(string name)
    {
        VariableBase variable = this.FindVariable(name);
        if (variable == null)
        {
            return false;
        }
        // True only when the variable's source exists and reports a connection.
        return variable.GetSourceInternal()?.IsConnected() == true;
    }

    public TimeSpan GetVariableTimeout(string name)
    {
        VariableBase variable = this.FindVariable(name);
        RemoteCommandBase command = variable as RemoteCommandBase;
        ApplicationContext source;
        if (command == null)
        {
            source = variable?.GetSourceInternal();
        }
        else
        {
            source = command.Handler;
        }
        // Call sources wait 30 s; everything else, including unknown names, waits 15 s.
        if (source is CallSource)
        {
            return TimeSpan.FromSeconds(30d);
        }
        return TimeSpan.FromSeconds(15d);
    }

    public string GetVariableText(string name)
    {
        return this.FindVariable(name)?.GetContent();
    }

    public object GetVariableValue(string name)
    {
        return this.FindVariable(name)?.GetValue(false);
    }

    public async Task WaitForVariableAsync(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            throw new Exception("Undefined variable");
        }
        VariableBase variable = this.FindVariable(name);
        if (variable == null)
        {
            return;
        }
        ApplicationContext source = variable.GetSourceInternal();
        // Missing variables and sources that cannot wait return at once without waiting.
        if (!source.CanWaitForUpdate())
        {
            return;
        }
        TaskCompletionSource<bool> completion = new TaskCompletionSource<bool>();
        // Any change on the source completes the wait, not only a change of this variable;
        // TrySetResult makes repeated events harmless.
        EventHandler handler = (sender, e) => completion.TrySetResult(true);
        source.AddChanged(handler);
        try
        {
            try
            {
                // Throws TimeoutException after 15000 ms (15 s) if the source raises no change;
                // the catch cancels the completion so the handler cannot complete it later, and
                // the exception still reaches the caller.
                await TaskExtensions.WithTimeout2<bool>(completion.Task, 15000);
            }
            catch
            {
                completion.TrySetCanceled();
                throw;
            }
        }
        finally
        {
            // Always detaches the handler, on success, timeout or cancel, so waits do not pile up
            // handlers on the source.
            source.RemoveChanged(handler);
        }
    }

    public void SetVariableValue(string name, string value)
    {
        if (string.IsNullOrEmpty(name))
        {
            throw new Exception("Undefined variable");
        }
        VariableBase variable = this.FindVariable(name);
        if (variable != null && variable is VirtualDeviceBinding)
        {
            (variable as VirtualDeviceBinding).TrySetInitialValue(value);
        }
    }

    public async Task SetVariableAsync(string name, string value)
    {
        await this.InvokeVariableAsync(name, value, false);
    }

    public async Task InvokeVariableAsync(string name, string value, bool runInBackground)
    {
        if (string.IsNullOrEmpty(name))
        {
            throw new Exception("Undefined variable");
        }
        VariableBase token = this.FindVariable(name);
        if (token != null)
        {
            ApplicationContext sourceInternal = token.GetSourceInternal();
            if (runInBackground)
            {
                // With runInBackground the assignment starts on a pool thread; the caller still
                // awaits its completion.
                await Task.Run(() => sourceInternal.Assign(token, value));
                return;
            }
            await sourceInternal.Assign(token, value);
            return;
        }
        // A name with no variable may still run a scene: "Lounge.Scene" has length 12, minus the 6
        // characters of ".Scene" leaves "Lounge". Anything else, or a scene that does not run,
        // throws.
        if (!name.EndsWith(".Scene") || !this.GetAppManager().TryRunScene(name.Substring(0, name.Length - 6)))
        {
            throw new Exception(string.Format("Invalid variable {0}", name));
        }
    }

    public async Task<RecognitionResult> UploadStreamAsync(Stream stream, CancellationToken cancellationToken)
    {
        // Throws when no manual setup source is registered.
        return await System.Linq.Enumerable.First<ManualSetup>(System.Linq.Enumerable.OfType<ManualSetup>(this.sources)).RecognizeAsync(stream, cancellationToken);
    }

    public CancellationToken GetCancellationToken()
    {
        return this.taskDisposeCancellationToken;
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
            CancellationToken token = this.GetCancellationToken();
            // Address refresh failure is ignored; startup continues with whatever addresses are
            // known.
            try
            {
                await LocalAddressProvider.RefreshAsync();
            }
            catch
            {
            }
            this.GetAppManager().CheckFtp(token);
            this.StartServices(token);
            foreach (ApplicationContext device in this.sources)
            {
                device.StartListening(token);
            }
            CameraStreams.Start();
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
        try
        {
            ServiceDiscovery.Restart();
        }
        catch
        {
        }
    }

    /// <summary>
    /// Gives all devices 5000 ms together; a timeout is swallowed and a toast is shown only for
    /// devices still running, and only when waitToComplete is true.
    /// </summary>
    public async Task StopDevicesAsync(bool waitToComplete)
    {
        Tuple<string, Task>[] tuple = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(this.sources, (ApplicationContext x) => new Tuple<string, Task>(x.Source.DisplayName, x.StopAsync())));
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
                this.ShowToast("Failed to stop '" + tuple2.Item1 + "'");
            }
        }
    }

    private IImageSource GetCameraSource(DeviceVariable variable)
    {
        Device device = variable.GetDefinition().Device;
        ApplicationContext source = ((RemoteCommandBase)variable).Handler;
        if (source is CameraSource)
        {
            return source as CameraSource;
        }
        StreamSource streamSource = source as StreamSource;
        if (streamSource != null)
        {
            return streamSource;
        }
        if (source is CameraHubSource)
        {
            return (source as CameraHubSource).GetCamera(device.Id) as IImageSource;
        }
        if (source is DoorbirdSource)
        {
            return source as DoorbirdSource;
        }
        if (source is VeraSource)
        {
            return (source as VeraSource).GetCamera(device.Id);
        }
        if (source is CameraAccountSource)
        {
            return (source as CameraAccountSource).GetCamera(device.Id);
        }
        if (source is NexusSession)
        {
            return (source as NexusSession).GetCamera(device.Id) as NexusCameraSource;
        }
        if (source is CameraHomeSource)
        {
            return (source as CameraHomeSource).GetCamera(device.Id);
        }
        if (source is PluginEditor)
        {
            string url = ((VariableBase)variable).GetContent();
            if (!string.IsNullOrEmpty(url))
            {
                // Content starting with "http", in any case, is read over HTTP; anything else is
                // treated as raw.
                ValueMode mode = (url?.ToLower().StartsWith("http") ?? false) ? ValueMode.Http : ValueMode.Raw;
                return this.CreateImageSource(url, mode);
            }
        }
        return null;
    }

    /// <summary>
    /// Credentials are taken only when the URI carries user info; a string that is not an absolute
    /// URI gives NullImageSource rather than null.
    /// </summary>
    private IImageSource CreateImageSource(string url, ValueMode mode)
    {
        Uri uri;
        if (Uri.TryCreate(url, UriKind.Absolute, out uri))
        {
            NetworkCredential credential = null;
            if (!string.IsNullOrEmpty(uri.UserInfo))
            {
                credential = UrlUtilities.GetCredentials(uri);
            }
            return CameraStreams.Create(StreamAuthentication.None, credential, mode, uri.Scheme);
        }
        return NullImageSource.Instance;
    }

    public IImageSource ResolveSource(string elementName, string deviceVariableName, ValueMode mode)
    {
        // Follows bindings first, so a virtual binding yields its target's camera.
        VariableBase token = this.FindResolvedVariable(deviceVariableName);
        if (token != null)
        {
            if (token is DeviceVariable)
            {
                DeviceVariable variable = token as DeviceVariable;
                if (variable.GetDefinition().Attribute == "Stream")
                {
                    return this.GetCameraSource(variable);
                }
                // A device variable that is not a stream resolves through its linked variable;
                // with no link the name is null and the element name is used instead.
                return this.ResolveSource(elementName, variable.GetLinkedVariable()?.GetName(), mode);
            }
            if (token is VeraVariableInfo)
            {
                VeraSource veraSource = token.GetSourceInternal() as VeraSource;
                VeraVariableInfo veraVariable = token as VeraVariableInfo;
                return veraSource.GetCamera(veraVariable.GetDeviceId());
            }
            if (token is CameraAccountVariable)
            {
                CameraAccountSource accountSource = token.GetSourceInternal() as CameraAccountSource;
                CameraAccountVariable accountVariable = token as CameraAccountVariable;
                return accountSource.GetCamera(accountVariable.GetCameraId());
            }
            if (token is ControlItem)
            {
                NexusSession session = token.GetSourceInternal() as NexusSession;
                ControlItem controlItem = token as ControlItem;
                return session.GetCamera(controlItem.GetCameraId()) as NexusCameraSource;
            }
            if (token is CameraHomeVariable)
            {
                CameraHomeSource homeSource = token.GetSourceInternal() as CameraHomeSource;
                CameraHomeVariable homeVariable = token as CameraHomeVariable;
                return homeSource.GetCamera(homeVariable.GetCameraId());
            }
            if (token is WebCameraVariable)
            {
                return token.GetSourceInternal() as WebCameraSource;
            }
            if (token is AccessCameraVariable)
            {
                return token.GetSourceInternal() as AccessCameraSource;
            }
            if (token is MjpegVariable)
            {
                return token.GetSourceInternal() as MjpegSource;
            }
            if (token is CameraVariableAdapter)
            {
                return token.GetSourceInternal() as CameraSource;
            }
            if (token is StreamVariable)
            {
                return token.GetSourceInternal() as StreamSource;
            }
            if (token is DoorbirdVariableAccessor)
            {
                return token.GetSourceInternal() as DoorbirdSource;
            }
            // Any other known variable forces Local mode for the element-name fallback below; a
            // virtual binding keeps the caller's mode.
            if (!(token is VirtualDeviceBinding))
            {
                mode = ValueMode.Local;
            }
        }
        // The element name is tried first as a device id, then as an absolute URL.
        if (!string.IsNullOrEmpty(elementName))
        {
            CameraSource cameraSource = this.FindDeviceByName(elementName) as CameraSource;
            if (cameraSource != null)
            {
                return cameraSource;
            }
            return this.CreateImageSource(elementName, mode);
        }
        return null;
    }

    public bool HasActiveDevice()
    {
        // Where followed by Any returns true as soon as one source is active.
        return System.Linq.Enumerable.Any(System.Linq.Enumerable.Where(this.sources, (ApplicationContext x) => x.IsActive()));
    }

    public async Task WaitForDevicesAsync()
    {
        foreach (ApplicationContext device in this.sources)
        {
            if (device.IsActive())
            {
                await device.WaitUntilReadyAsync();
            }
        }
    }

    /// <summary>
    /// Each service starts at most once per run, and only when a source of the matching type is
    /// registered. A discovery start failure leaves its flag false so a later call retries.
    /// </summary>
    public void StartServices(CancellationToken token)
    {
        if (!this.mediaPingersStarted)
        {
            if (System.Linq.Enumerable.Any(System.Linq.Enumerable.OfType<MdnsDeviceSource>(this.sources)) || System.Linq.Enumerable.Any(System.Linq.Enumerable.OfType<ZeroconfDeviceSource>(this.sources)))
            {
                try
                {
                    ServiceDiscovery.Start(token);
                    this.mediaPingersStarted = true;
                }
                catch
                {
                }
            }
        }
        if (!this.listenersStarted && System.Linq.Enumerable.Any(System.Linq.Enumerable.OfType<EventDrivenSource>(this.sources)))
        {
            EventRegistry.Start(token);
            this.listenersStarted = true;
        }
    }

    /// <summary>
    /// Marks every known entry unavailable before searching, so entries not answering again stay
    /// unavailable. The search runs for 60, with cancellation and errors ignored.
    /// </summary>
    private async void SearchUpnpDevices(CancellationToken token)
    {
        try
        {
            foreach (BrowseEntry entry in UpnpBrowser.GetEntries())
            {
                entry.SetAvailable(false);
            }
        }
        catch
        {
        }
        SsdpListener listener = new SsdpListener();
        SsdpSearch search = new SsdpSearch("upnp:rootdevice");
        try
        {
            UpnpDeviceCache.Reset();
            listener.Start(token);
            await search.SearchAsync(token, 60);
        }
        catch (TaskCanceledException)
        {
        }
        catch
        {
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
    internal void OnSourcesChanged(EventArgs e)
    {
        EventHandler changedHandler = ChangedHandler;
        if (changedHandler != null)
        {
            changedHandler(this, e);
        }
    }

    public void AddStatusChanged(EventHandler<EditorSession> eventHandler)
    {
        EventHandler<EditorSession> eventHandler2 = StatusChangedHandler;
        EventHandler<EditorSession> eventHandler3;
        do
        {
            eventHandler3 = eventHandler2;
            EventHandler<EditorSession> value = (EventHandler<EditorSession>)Delegate.Combine(eventHandler3, eventHandler);
            eventHandler2 = Interlocked.CompareExchange(ref StatusChangedHandler, value, eventHandler3);
        }
        while (eventHandler2 != eventHandler3);
    }

    public void RemoveStatusChanged(EventHandler<EditorSession> eventHandler)
    {
        EventHandler<EditorSession> eventHandler2 = StatusChangedHandler;
        EventHandler<EditorSession> eventHandler3;
        do
        {
            eventHandler3 = eventHandler2;
            EventHandler<EditorSession> value = (EventHandler<EditorSession>)Delegate.Remove(eventHandler3, eventHandler);
            eventHandler2 = Interlocked.CompareExchange(ref StatusChangedHandler, value, eventHandler3);
        }
        while (eventHandler2 != eventHandler3);
    }

    internal void OnStatusChanged(EditorSession args)
    {
        EventHandler<EditorSession> eventHandler = StatusChangedHandler;
        if (eventHandler != null)
        {
            eventHandler(this, args);
        }
    }

    public void ShowToast(string errorMessage)
    {
        this.GetAppManager().AppScriptWrapper.ShowToast(errorMessage);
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
    public Task<bool?> RequestDialog(string title, string message, string acceptText, string cancelText)
    {
        DialogRequestEventArgs request = new DialogRequestEventArgs();
        request.SetTitle(title);
        request.SetMessage(message);
        request.SetAcceptText(acceptText);
        request.SetCancelText(cancelText);
        this.OnDialogRequested(request);
        return request.GetCompletionSource().Task;
    }

    private void OnScriptAlert(string message)
    {
        this.ShowAlert(message);
    }

    private bool? OnScriptConfirm(string message)
    {
        return this.ConfirmDialog(message);
    }
}
