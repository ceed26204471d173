using AlveMex.AutoGen;
using AlveMex.Communication;
using AlveMex.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BaseDeviceSource = AlveMex.Communication.BaseDeviceSource;

namespace AlveMex.App
{
    /// <summary>
    /// The sources added by AutomaticallyAddDevices, the device objects each one reported (same
    /// order) and the collected error messages (empty when every source connected).
    /// </summary>
    internal class AddSourcesResult
    {
        public AddSourcesResult(IReadOnlyList<BaseDeviceSource> newSources, IReadOnlyList<IEnumerable<Device>> newDevices, string error)
        {
            NewSources = newSources;
            NewDevices = newDevices;
            Error = error;
        }

        public IReadOnlyList<BaseDeviceSource> NewSources { get; }

        public IReadOnlyList<IEnumerable<Device>> NewDevices { get; }

        public string Error { get; }
    }

    /// <summary>
    /// Turns discovered or edited device sources into connected sources that are registered with
    /// the comm service (the flow of the former DeviceLoader).
    /// </summary>
    internal static class DeviceManager
    {
        /// <summary>
        /// Makes a plugin source from plugin code: its settings are edited, then the code is saved
        /// as Scripts/&lt;name&gt;.plugin and the source is added. Returns null when not saved.
        /// </summary>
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

            plugin.Name = NameGenerator.GenerateDeviceSourceName(name);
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

            var result = await AppManagerBase.Current.ShowEditor(
                new BaseSourceEditor(editor),
                new EditorOptions
                {
                    IsNameEntryVisible = false,
                    IsDeleteButtonVisible = false
                });

            var okay = result == EditorResult.Save;

            if (okay)
            {
                var folder = ((IAppManager)AppManagerBase.Current).GetProjectPath();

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

        /// <summary>
        /// Sources of a kind with a discovery service are searched; any other kind is entered in
        /// the source editor. Returns null when cancelled or when the editor was left unsaved.
        /// </summary>
        public static async Task<AddSourcesResult> AutomaticallyAddDevices(ISourceInfo source, CancellationToken token)
        {
            var results = new List<BaseDeviceSource>();
            var discoveryService = SourceFactory.Create(source);

            if (discoveryService != null)
            {
                // Discovery runs on a worker thread, and cancellation is checked after it
                // returns, so a cancelled search yields null rather than partial results.
                var sources = await Task.Run(async () => await discoveryService.GetAvailableSources(token));

                if (token.IsCancellationRequested)
                {
                    return null;
                }

                if (sources != null)
                {
                    var names = new List<Data.BaseDeviceSource>();

                    foreach (var ds in sources)
                    {
                        // Each discovered source gets a name that is unique among the existing
                        // sources and the others of this search.
                        ds.Name = NameGenerator.GenerateDeviceSourceName(ds.DisplayName, names);
                        names.Add(ds);
                        results.Add(DeviceFactory.Create(ds));
                    }
                }
            }
            else if (source is Data.BaseDeviceSource src)
            {
                // The editor works on a copy, so cancelling the editor leaves the original
                // source untouched.
                var copy = src.ShallowCopy();
                copy.Name = NameGenerator.GenerateDeviceSourceName(copy.DisplayName);
                copy.Devices = new ExtendedObservableCollection<Device>();

                var item = DeviceFactory.Create(copy);
                var editorResult = await AppManagerBase.Current.ShowEditor(
                    new BaseSourceEditor(item),
                    new EditorOptions
                    {
                        IsNameEntryVisible = false,
                        IsDeleteButtonVisible = false
                    });

                if (editorResult != EditorResult.Save)
                {
                    item.Dispose();
                    return null;
                }

                results.Add(item);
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

            // Connecting and merging run off the calling thread; only the registration with the
            // comm service happens here.
            var result = await Task.Run(() => UpdateDevicesAsync(results, token));

            foreach (var newSource in result.NewSources)
            {
                App.CommService.AddNewDevice(newSource);
            }

            return result;
        }

        /// <summary>
        /// Each source is connected and its device objects are read and merged, one at a time.
        /// A source that fails is still added (with no devices) and its error is collected.
        /// </summary>
        private static async Task<AddSourcesResult> UpdateDevicesAsync(List<BaseDeviceSource> sources, CancellationToken token)
        {
            var errors = new StringBuilder();
            var groups = new List<IEnumerable<Device>>();
            var added = new List<BaseDeviceSource>();

            foreach (var source in sources)
            {
                if (token.IsCancellationRequested)
                {
                    // On cancellation the partial result is returned without any error text.
                    return new AddSourcesResult(added, groups, string.Empty);
                }

                if (AppManagerBase.Current.SupportsDeviceObjects && source.CanSyncDeviceObjects)
                {
                    try
                    {
                        await source.AuthorizeAndConnect(token);

                        var items = await source.GetAllDeviceObjects(token);
                        var existingSources = Devices.Current.Sources.Concat(added.Select(x => x.Data));
                        var syncResult = source.MergeDeviceObjects(items, existingSources);

                        groups.Add(syncResult.NewDevices);
                    }
                    catch (Exception ex)
                    {
                        errors.AppendLine(ex.Message);
                        groups.Add(new Device[0]);
                    }
                    finally
                    {
                        // Every source is disconnected after its merge; it starts later.
                        await source.TryDisconnect();
                    }
                }
                else
                {
                    groups.Add(source.Data.Devices?.ToArray() ?? new Device[0]);
                }

                added.Add(source);
            }

            return new AddSourcesResult(added, groups, errors.ToString());
        }
    }
}
