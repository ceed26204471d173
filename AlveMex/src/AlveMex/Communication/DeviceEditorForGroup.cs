/*
 * Backs the editor page for one device inside a group, showing only the display name, the icon
 * and, for one device source, the Id. The constructor fills the icon picker from the FontSymbol
 * names and resolves the underlying device by name into SourceData. SourceData then drives
 * IsVisible and GetLabel. Save only writes the devices file. Delete changes the shared Group by
 * removing this entry and then writes the rooms file, so the removal must come first for it to be
 * persisted.
 */
using FontSymbol = AlveMex.Data.FontSymbol;

namespace AlveMex.Communication
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using Data;

    internal class DeviceEditorForGroup : Data.DefaultEditor
    {
        public override string Title => "Device";

        public Group Group { get; }

        public GroupDevice GroupDevice { get; }

        public AlveMex.Data.BaseDeviceSource SourceData { get; }

        /// <summary>
        /// Casts EditObject, so it throws InvalidCastException when the base editor was given an
        /// IDevice that is not a Device.
        /// </summary>
        public Device DeviceData => (Device)this.EditObject;

        public override bool AlertIfChangesOnBack => true;

        /// <summary>
        /// Built once in the constructor and handed out by GetItemsSource for the Icon property
        /// only.
        /// </summary>
        private CollectionForEditor _iconCollection = new CollectionForEditor();

        /// <summary>
        /// variableData must be non-null because its Icon and Name are read here.
        /// </summary>
        public DeviceEditorForGroup(Group sourceData, GroupDevice groupDevice, IDevice variableData) : base(variableData)
        {
            this.Group = sourceData;
            this.GroupDevice = groupDevice;
            // Each FontSymbol member name becomes one picker entry, in enum order, used as its
            // key, label and value alike.
            var symbols = System.Enum.GetValues(typeof(FontSymbol))
                .Cast<FontSymbol>()
                .Select(x => x.ToString())
                .ToList();
            // A custom icon string not in the enum is put first, so the current value stays
            // selectable and is not lost when editing.
            if (!string.IsNullOrEmpty(variableData.Icon) && !symbols.Contains(variableData.Icon))
            {
                symbols.Insert(0, variableData.Icon);
            }
            foreach (var symbol in symbols)
            {
                this._iconCollection.Add(new CollectionForEditorItem(symbol, symbol, symbol));
            }
            // Only the found device is kept; the second out value is discarded.
            Devices.TryFindDevice(variableData.Name, out var found, out _);
            this.SourceData = found;
        }

        public override System.Threading.Tasks.Task<bool> Save(CancellationToken cancellationToken)
        {
            DeviceService.Current.AppManager.SaveDevicesFileForNormal();
            return System.Threading.Tasks.Task.FromResult(true);
        }

        public override System.Threading.Tasks.Task Delete(CancellationToken cancellationToken)
        {
            this.Group.Devices.Remove(this.GroupDevice);
            DeviceService.Current.AppManager.SaveRoomsFileForNormal();
            return System.Threading.Tasks.Task.FromResult(0);
        }

        /// <summary>
        /// The incoming visible flag is ignored, and every property not listed below is hidden.
        /// </summary>
        public override bool IsVisible(string propertyName, bool visible)
        {
            switch (propertyName)
            {
                case (nameof(AlveMex.Data.Device.Id)):
                    // Id is shown only when the device source is an AlexaVoiceService.
                    return this.SourceData is AlveMex.Data.AlexaVoiceService;
                case (nameof(AlveMex.Data.Device.DisplayName)):
                    return true;
                case (nameof(AlveMex.Data.Device.Icon)):
                    return true;
                default:
                    return false;
            }
        }

        public override CollectionForEditor GetItemsSource(string propertyName)
        {
            if (propertyName == nameof(Device.Icon))
            {
                return this._iconCollection;
            }
            else
            {
                return null;
            }
        }

        public override string GetLabel(string propertyName, string defaultLabel)
        {
            if (propertyName == nameof(Device.Id))
            {
                // Id is labelled "Voice Command" for an AlexaVoiceService source, the same case in
                // which IsVisible shows it.
                return this.SourceData is AlveMex.Data.AlexaVoiceService ? "Voice Command" : "Id";
            }
            return base.GetLabel(propertyName, defaultLabel);
        }
    }
}
