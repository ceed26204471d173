using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Data;
using AlveMex.AutoGen;
using AlveMex.Settings;

namespace AlveMex.App;

/// <summary>
/// The sources added by AutomaticallyAddDevices, the device objects each one that connected
/// reported (same order) and the collected error messages (empty when every source connected).
/// </summary>
internal class AddSourcesResult
{
    public AddSourcesResult(IReadOnlyList<Communication.BaseDeviceSource> newSources, IReadOnlyList<IEnumerable<Device>> newDevices)
    {
        NewSources = newSources;
        NewDevices = newDevices;
    }

    public IReadOnlyList<Communication.BaseDeviceSource> NewSources { get; }

    public IReadOnlyList<IEnumerable<Device>> NewDevices { get; }

    public string Error { get; private set; } = string.Empty;

    internal void SetErrors(string error)
    {
        Error = error;
    }
}

/// <summary>
/// Imports plugin scripts and turns discovered or edited device sources into connected devices that
/// are registered with the device hub.
/// </summary>
static class DeviceManager
{
    public static async Task<Data.Plugin> ImportPluginAsync(string json)
    {
        var plugin = new Data.Plugin();
        var editor = new Communication.Plugin(plugin, json);

        editor.ValidateEngine();

        var name = editor.GetPluginName();

        if (string.IsNullOrEmpty(name))
        {
            name = "Plugin";
        }

        plugin.Name = NameGenerator.Generate(name, (x) => !Devices.Current.Sources.Any(y => y.Name == x));
        plugin.DisplayName = name;
        plugin.FileName = Path.GetFileName(name + ".plugin");
        plugin.Settings = new ObservableCollection<PluginSetting>();

        var items = editor.GetDefaultSettings();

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

        var dse = new Communication.BaseSourceEditor(editor);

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
            var folder = Communication.DeviceService.Current.AppManager.GetProjectPath();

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
                Directory.CreateDirectory(Path.GetDirectoryName(plugins));
                File.WriteAllText(plugins, json);
            }

            App.CommService.AddNewDevice(editor);

            return plugin;
        }

        return null;
    }

    internal static async Task<AddSourcesResult> AutomaticallyAddDevices(ISourceInfo source, CancellationToken token)
    {
        var results = new List<Communication.BaseDeviceSource>();

        var provider = Communication.SourceFactory.Create(source);

        if (provider is object)
        {
            // Discovery runs on a worker thread, and cancellation is checked after it returns, so
            // a cancelled refresh yields null rather than partial results.
            var sources = await Task.Run(async () => await provider.GetAvailableSources(token));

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
                    ds.Name = NameGenerator.GenerateDeviceSourceName(ds.DisplayName, sources.Where(x => x != ds));

                    results.Add(Communication.DeviceFactory.Create(ds));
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

            copy.Name = NameGenerator.GenerateDeviceSourceName(copy.DisplayName, (IEnumerable<BaseDeviceSource>)null);

            DeviceSettings.ClearForDevice(copy.Name);

            var item = Communication.DeviceFactory.Create(copy);

            try
            {
                var okay = false;

                if (item.UseOAuthEditorForNewDevices)
                {
                    await item.PrepareAuthorization(token);

                    var session = item.CreateAuthorizationRequestedEventArgs();

                    App.CommService.OnAuthorizationRequested(session);

                    okay = await session.Result.Task;
                }
                else
                {
                    var editor = new Communication.BaseSourceEditor(item);

                    var isGroup = item is Communication.VirtualDevice || item is Communication.Plugin;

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
                await item.TryDisconnect();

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
                await item.TryDisconnect();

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

        // When every source failed nothing is registered, so nothing is saved, and the error is
        // shown.
        if (!update.NewDevices.Any() && !string.IsNullOrEmpty(update.Error))
        {
            foreach (var device in update.NewSources)
            {
                device.Dispose();
            }

            throw new Exception(update.Error);
        }

        foreach (var device in update.NewSources)
        {
            App.CommService.AddNewDevice(device);
        }

        return update;
    }

    private static async Task<AddSourcesResult> UpdateDevicesAsync(List<Communication.BaseDeviceSource> devices, CancellationToken token)
    {
        var errors = new StringBuilder();
        var groups = new List<IEnumerable<Device>>();
        var added = new List<Communication.BaseDeviceSource>();
        var result = new AddSourcesResult(added, groups);

        // Devices are processed one at a time in order, and each finished one is appended to
        // added, so later devices can see the sources of earlier ones when their group is built.
        foreach (var device in devices)
        {
            if (token.IsCancellationRequested)
            {
                // On cancellation the partial result is returned without any error text being set.
                return result;
            }

            if (AppManagerBase.Current.SupportsDeviceObjects)
            {
                try
                {
                    try
                    {
                        await device.AuthorizeAndConnect(token);

                        IEnumerable<Device> items;

                        if (device.CanSyncDeviceObjects)
                        {
                            items = await device.GetAllDeviceObjects(token);
                        }
                        else if (device.Data.Devices is object)
                        {
                            items = device.Data.Devices;
                        }
                        else
                        {
                            items = new Device[0];
                        }

                        // A device matches an existing one only when both have the same runtime
                        // type and CanMerge holds.
                        var existing = App.CommService.GetSources()
                            .Where(x => x.GetType().Equals(device.GetType()) && x.CanMerge(device))
                            .FirstOrDefault();

                        // The replacement takes over the existing device's name, file and device
                        // list, so the user keeps the same identity after a refresh.
                        if (existing is object)
                        {
                            // The existing device is stopped before it leaves the hub, and the
                            // file is renamed only after the removal.
                            await existing.StopAndWaitForCompleteStop();

                            var name = existing.Name;
                            var current = existing.Data.Devices;

                            App.CommService.RemoveSource(existing);

                            DeviceSettings.CopyDeviceSettingsForNameChange(device.Name, name);

                            device.Data.Name = name;
                            device.Data.Devices = current;
                        }
                        else
                        {
                            // A new device starts with an empty list, which MergeDeviceObjects then
                            // fills.
                            device.Data.Devices = new ExtendedObservableCollection<Device>();
                        }

                        var sources = Devices.Current.Sources.Concat(added.Select(x => x.Data));

                        var group = device.MergeDeviceObjects(items, sources);

                        groups.Add(group.NewDevices);
                    }
                    catch (Exception ex)
                    {
                        // After a failure the source gets an empty device list if it has none, so
                        // later code can enumerate it. The error message is collected and the loop
                        // goes on with the next device.
                        if (device.Data.Devices is null)
                        {
                            device.Data.Devices = new ExtendedObservableCollection<Device>();
                        }

                        errors.AppendLine(ex.Message);
                    }
                }
                finally
                {
                    // Every device is disconnected after its merge, whether it succeeded or
                    // failed.
                    await device.TryDisconnect();
                }
            }

            // Devices are added even when connecting failed or device objects are unsupported, so
            // every device is still registered (unless every one failed, see above).
            added.Add(device);
        }

        // The errors are joined one per line. The string is empty when every device succeeded.
        result.SetErrors(errors.ToString());

        return result;
    }
}
