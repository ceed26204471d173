using AlveMex.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
/// <summary>
/// Layer-B rest of the comm service (members of the first commit's DeviceHub.cs): members whose
/// types exist in no file (CallSource, CanWaitForUpdate, UpnpBrowser/BrowseEntry, EditorSession,
/// ServiceDiscovery's GDiscovery, the legacy camera sources). Nothing in the build calls them; kept
/// out of the build. The camera lookup and the camera start are built in DeviceService.Cameras.cs.
/// </summary>
internal sealed partial class DeviceService
{
    public TimeSpan GetVariableTimeout(string name)
    {
        BaseDeviceVariable variable = this.GetVariable(name);
        IInternalVariable command = variable as IInternalVariable;
        BaseDeviceSource source;
        if (command == null)
        {
            source = variable?.VariableSource;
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

    public async Task WaitForVariableAsync(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            throw new Exception("Undefined variable");
        }
        BaseDeviceVariable variable = this.GetVariable(name);
        if (variable == null)
        {
            return;
        }
        BaseDeviceSource source = variable.VariableSource;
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

    partial void FindBrowseEntry(string id, ref IMediaServer result)
    {
        // UPnP browse entries are searched only after every device source, so a device item wins
        // when ids collide.
        foreach (BrowseEntry entry in UpnpBrowser.GetEntries())
        {
            if (entry.Id == id)
            {
                result = entry;
                return;
            }
        }
    }

    partial void MarkBrowseEntriesUnavailable()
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
    }

    partial void ClearBrowseEntries()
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
    }

    partial void StartServiceDiscovery(CancellationToken token)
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
    }

    private EventHandler<EditorSession> StatusChangedHandler;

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

    partial void RestartServiceDiscovery()
    {
        try
        {
            ServiceDiscovery.Restart();
        }
        catch
        {
        }
    }

    /// <summary>
    /// Camera variables of sources that have no runtime class here (Vera cameras, camera
    /// accounts, Nest, Netatmo homes, web/access/MJPEG cameras).
    /// </summary>
    private IImageSource ResolveLegacySource(BaseDeviceVariable token)
    {
            if (token is VeraVariableInfo)
            {
                VeraSource veraSource = token.VariableSource as VeraSource;
                VeraVariableInfo veraVariable = token as VeraVariableInfo;
                return veraSource.GetCamera(veraVariable.GetDeviceId());
            }
            if (token is CameraAccountVariable)
            {
                CameraAccountSource accountSource = token.VariableSource as CameraAccountSource;
                CameraAccountVariable accountVariable = token as CameraAccountVariable;
                return accountSource.GetCamera(accountVariable.GetCameraId());
            }
            if (token is ControlItem)
            {
                NexusSession session = token.VariableSource as NexusSession;
                ControlItem controlItem = token as ControlItem;
                return session.GetCamera(controlItem.GetCameraId()) as NexusCameraSource;
            }
            if (token is CameraHomeVariable)
            {
                CameraHomeSource homeSource = token.VariableSource as CameraHomeSource;
                CameraHomeVariable homeVariable = token as CameraHomeVariable;
                return homeSource.GetCamera(homeVariable.GetCameraId());
            }
            if (token is WebCameraVariable)
            {
                return token.VariableSource as WebCameraSource;
            }
            if (token is AccessCameraVariable)
            {
                return token.VariableSource as AccessCameraSource;
            }
            if (token is MjpegVariable)
            {
                return token.VariableSource as MjpegSource;
            }
            if (token is CameraVariableAdapter)
            {
                return token.VariableSource as CameraSource;
            }
            if (token is StreamVariable)
            {
                return token.VariableSource as StreamSource;
            }
            if (token is DoorbirdVariableAccessor)
            {
                return token.VariableSource as DoorbirdSource;
            }
        return null;
    }
}
}
