using AlveMex.AutoGen;
using AlveMex.Communication;
using AlveMex.Data;
using System;
using System.Collections.Generic;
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
    internal static partial class DeviceManager
    {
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
