/*
 * Edits a source that already exists. The source is stopped before a save or delete; a save
 * validates the connection when needed, updates device group references and writes the device and
 * room files, and closing the editor restarts the source. The presenter arrives through
 * OnPresented and is dropped in OnClose.
 */
namespace AlveMex.Communication
{
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Data;

    internal class ExistingSourceEditor : BaseSourceEditor
    {
        public string OriginalName { get; private set; }
        public Device[] OriginalDevices { get; }
        public override bool AlertIfChangesOnBack => true;

        public ExistingSourceEditor(BaseDeviceSource source)
            : base(source)
        {
            OriginalName = source.Name;
            // ToArray takes a copy, so later edits to SourceData.Devices leave this snapshot
            // unchanged; it stays null if the source had no device list.
            OriginalDevices = SourceData.Devices?.ToArray();
        }

        public override async Task Delete(CancellationToken cancellationToken)
        {
            // Stopping is awaited without the token; cancellation is checked only after it, and
            // once removal begins the remaining steps run to the end.
            await Source.StopAndWaitForCompleteStop();
            cancellationToken.ThrowIfCancellationRequested();
            DeviceService.Current.RemoveDeviceReferencesFromGroups(SourceData.Devices);
            DeviceService.Current.RemoveSource(Source);
            DeviceService.Current.AppManager.SaveDevicesFileForNormal();
            DeviceService.Current.AppManager.SaveRoomsFileForNormal();
        }

        public override async Task PrepareSave(CancellationToken cancellationToken)
        {
            await Source.StopAndWaitForCompleteStop();
        }

        public override async Task<bool> Save(CancellationToken cancellationToken)
        {
            await SaveTask(cancellationToken);
            return true;
        }

        protected virtual async Task ValidateConnection(CancellationToken cancellationToken)
        {
            // On iOS every save validates; elsewhere validation is skipped when only DisplayName
            // or Devices changed and the source is still connected. That branch reads Presenter,
            // so OnPresented must have run first.
            if (DeviceService.Current.Platform == MobileOS.iOS)
            {
                await Source.Validate(cancellationToken);
            }
            else if (Presenter.GetPropertiesChanged().Except(new[] { "DisplayName", "Devices" }).ToArray().Any() || !Source.IsConnected)
            {
                await Source.Validate(cancellationToken);
            }
        }

        protected IEditorPresenter Presenter { get; private set; }

        public override void OnPresented(IEditorPresenter presenter)
        {
            Presenter = presenter;
        }

        /// <summary>
        /// Restarts the stopped source after a save, or after a cancel that follows a failed save
        /// (the source is then disconnected), except on iOS; a deleted source stays stopped.
        /// Because this is async void, the caller cannot observe errors from Restart.
        /// </summary>
        public override async void OnClose(EditorResult result)
        {
            Presenter = null;
            if (result != EditorResult.Delete && (result != EditorResult.None || !Source.IsConnected) && !Source.IsRunning &&
                DeviceService.Current.Platform != MobileOS.iOS)
                await Source.Restart(DeviceService.Current.StopCancellationToken);
        }

        public async Task SaveTask(CancellationToken cancellationToken)
        {
            // Validation runs on the thread pool, and any exception from it leaves SaveTask before
            // anything is removed or saved.
            await Task.Run(async () =>
            {
                await ValidateConnection(cancellationToken);
            });

            cancellationToken.ThrowIfCancellationRequested();
            var removedDevices = new System.Collections.Generic.List<Device>();
            // Devices present before editing but missing now count as removed; e.g. original [A,
            // B] and current [B] removes A's group references.
            if (OriginalDevices != null)
            {
                foreach (var original in OriginalDevices)
                {
                    if (!SourceData.Devices.Contains(original))
                    {
                        removedDevices.Add(original);
                    }
                }
            }

            DeviceService.Current.RemoveDeviceReferencesFromGroups(removedDevices);
            DeviceService.Current.ReloadSourceVariables(Source);
            DeviceService.Current.AppManager.SaveDevicesFileForNormal();
            DeviceService.Current.AppManager.SaveRoomsFileForNormal();
        }

        public override bool IsVisible(string propertyName, bool visible)
        {
            return base.IsVisible(propertyName, visible);
        }
    }
}
