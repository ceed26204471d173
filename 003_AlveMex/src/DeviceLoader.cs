using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Data;
using AlveMex.App;

/// <summary>
/// Imports plugin scripts and turns discovered or edited device sources into connected devices that
/// are registered with the device hub.
/// </summary>
static class DeviceLoader
{
    public static async Task<Plugin> ImportPluginAsync(string json)
    {
        var plugin = new Plugin();
        var editor = new PluginEditor(plugin, json);

        editor.SetupPlugin();

        var name = editor.GetPluginName();

        if (string.IsNullOrEmpty(name))
        {
            name = "Plugin";
        }

        plugin.Name = KeyNormalizer.MakeUnique(name, (x) => !Devices.Current.Sources.Any(y => y.Name == x));
        plugin.DisplayName = name;
        plugin.FileName = Path.GetFileName(name + ".plugin");
        plugin.Settings = new ObservableCollection<PluginSetting>();

        var items = editor.GetPluginSettings();

        if (items is object)
        {
            foreach (var item in items)
            {
                plugin.Settings.Add(
                    new PluginSetting
                    {
                        Name = item.Key,
                        Value = item.Value?.ToString()
                    });
            }
        }

        var dse = new EditorModel(editor, true);

        var result = await AppManagerBase.Current.ShowEditor(
            dse,
            new EditorOptions
            {
                IsNameEntryVisible = false,
                IsDeleteButtonVisible = false
            });

        var okay = result == EditorResult.Save;

        if (okay)
        {
            var folder = DeviceHub.GetInstance().GetAppManager().GetProjectPath();

            var plugins = Path.Combine(
                folder,
                "Scripts", plugin.FileName);

            if (File.Exists(plugins))
            {
                if (await AppManagerBase.Current.DisplayAlert(
                    null,
                    "The file '" + plugin.FileName + "' already exists in the Scripts folder. Would you like to replace it with the new one you've provided?\n\n" +
                    "Plugin instances in the Devices folder can share the same '.plugin' file.",
                    "Yes",
                    "No"
                    ) == true)
                {
                    File.WriteAllText(plugins, json);
                }
            }
            else
            {
                File.WriteAllText(plugins, json);
            }

            App.GetDeviceHub().AddDevice(editor);

            return plugin;
        }

        return null;
    }

    internal static async Task<DeviceUpdateResult> RefreshSourceAsync(ISourceInfo source, CancellationToken token)
    {
        var results = new List<ApplicationContext>();

        var provider = SourceFactory.Create(source);

        if (provider is object)
        {
            // Discovery runs on a worker thread, and cancellation is checked after it returns, so
            // a cancelled refresh yields null rather than partial results.
            var sources = await Task.Run(async () => await provider.DiscoverAsync(token));

            if (token.IsCancellationRequested)
            {
                return null;
            }
            else if (sources is object)
            {
                foreach (var ds in sources)
                {
                    // Each discovered source gets a name that is unique within this batch, derived
                    // from its display name.
                    ds.Name = KeyNormalizer.MakeUnique(ds.DisplayName, sources);

                    results.Add(DeviceFactory.Create(ds));
                }
            }
        }
        else if (source is BaseDeviceSource src)
        {
            src.Devices.Clear();

            if (src is AlexaVoiceService)
            {
                // An Alexa source is seeded with the devices of the first existing Alexa source,
                // so the copy below starts from that device list instead of the empty one.
                var avs = Devices.Current.Sources.OfType<AlexaVoiceService>().FirstOrDefault();

                if (avs is object)
                {
                    src.Devices = new ExtendedObservableCollection<Device>();

                    foreach (var device in avs.Devices)
                    {
                        src.Devices.Add(device);
                    }
                }
            }

            // The editor works on a copy, so cancelling the editor leaves the original source
            // untouched.
            var copy = src.ShallowCopy();

            copy.Name = KeyNormalizer.MakeUnique(copy.DisplayName, (IEnumerable<BaseDeviceSource>)null);

            FileNames.Verify(copy.Name);

            var item = DeviceFactory.Create(copy);

            try
            {
                var okay = false;

                if (item.HasCustomEditor())
                {
                    await item.PrepareEditorAsync(token);

                    var session = item.CreateEditorSession();

                    await App.Current.Manager.ShowEditorSessionAsync(session);

                    okay = await session.GetCompletion().Task;
                }
                else
                {
                    var editor = new EditorModel(item, false);

                    var isGroup = item is EditableItem || item is PluginEditor;

                    var editorResult = await AppManagerBase.Current.ShowEditor(
                        editor,
                        new EditorOptions
                        {
                            IsNameEntryVisible = isGroup,
                            IsDeleteButtonVisible = false
                        });

                    okay = editorResult == EditorResult.Save;
                }

                // The editor may have connected the item, so it is disconnected whether or not the
                // user saved.
                await item.DisconnectAsync();

                if (okay)
                {
                    results.Add(item);
                }
                else
                {
                    item.Dispose();

                    return null;
                }
            }
            catch
            {
                await item.DisconnectAsync();

                item.Dispose();

                throw;
            }
        }
        else
        {
            throw new NotSupportedException();
        }

        // A cancellation during editing discards everything, even a saved item.
        if (token.IsCancellationRequested)
        {
            return null;
        }

        // Connecting and merging run off the calling thread; only the final hub registration
        // happens here.
        var update = await Task.Run(() => UpdateDevicesAsync(results, token));

        foreach (var device in update.GetDevices())
        {
            App.GetDeviceHub().AddDevice(device);
        }

        return update;
    }

    private static async Task<DeviceUpdateResult> UpdateDevicesAsync(List<ApplicationContext> devices, CancellationToken token)
    {
        var errors = new StringBuilder();
        var groups = new List<IEnumerable<Device>>();
        var added = new List<ApplicationContext>();
        var result = new DeviceUpdateResult(added, groups);

        // Devices are processed one at a time in order, and each finished one is appended to
        // added, so later devices can see the sources of earlier ones when their group is built.
        foreach (var device in devices)
        {
            if (token.IsCancellationRequested)
            {
                // On cancellation the partial result is returned without any error text being set.
                return result;
            }

            if (App.Current.Manager.SupportsDeviceObjects)
            {
                try
                {
                    try
                    {
                        await device.ConnectAsync(token);

                        IEnumerable<Device> items;

                        if (device.CanQueryDevices())
                        {
                            items = await device.GetDevicesAsync(token);
                        }
                        else if (device.HasSourceDevices())
                        {
                            items = device.GetSource().Devices;
                        }
                        else
                        {
                            items = new Device[0];
                        }

                        // A device matches an existing one only when both have the same runtime
                        // type and Matches holds.
                        var existing = App.GetDeviceHub().GetDevices()
                            .Where(x => x.GetType().Equals(device.GetType()) && x.Matches(device))
                            .FirstOrDefault();

                        // The replacement takes over the existing device's name, file and device
                        // list, so the user keeps the same identity after a refresh.
                        if (existing is object)
                        {
                            // The existing device is stopped before it leaves the hub, and the
                            // file is renamed only after the removal.
                            await existing.StopAsync();

                            var name = existing.GetName();
                            var current = existing.GetSource().Devices;

                            App.GetDeviceHub().RemoveDevice(existing);

                            FileNames.Rename(device.GetName(), name);

                            device.GetSource().Name = name;
                            device.GetSource().Devices = current;
                        }
                        else
                        {
                            // A new device starts with an empty list, which CreateGroup then
                            // fills.
                            device.GetSource().Devices = new ExtendedObservableCollection<Device>();
                        }

                        var sources = Devices.Current.Sources.Concat(added.Select(x => x.GetSource()));

                        var group = device.CreateGroup(items, sources);

                        groups.Add(group.GetDevices());
                    }
                    catch (Exception ex)
                    {
                        // After a failure the source gets an empty device list if it has none, so
                        // later code can enumerate it. The error message is collected and the loop
                        // goes on with the next device.
                        if (device.GetSource().Devices is null)
                        {
                            device.GetSource().Devices = new ExtendedObservableCollection<Device>();
                        }

                        errors.AppendLine(ex.Message);
                    }
                }
                finally
                {
                    // Every device is disconnected after its merge, whether it succeeded or
                    // failed.
                    await device.DisconnectAsync();
                }
            }

            // Devices are added even when connecting failed or device objects are unsupported, so
            // every device is still registered.
            added.Add(device);
        }

        // The errors are joined one per line. The string is empty when every device succeeded.
        result.SetErrors(errors.ToString());

        return result;
    }
}
