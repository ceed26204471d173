/*
 * Edits one device that belongs to a device source. The constructor builds the icon choice list,
 * and the editor then answers per-property queries for labels, visibility and item sources.
 * DisplayName and Icon are always shown, Id is shown only for AlexaVoiceService sources, and every
 * other property is hidden whatever visibility is passed in. Delete removes the device from its
 * source's Devices collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Data;

namespace AlveMex.Communication
{
    class DeviceEditorForSource : DefaultEditor
    {
        public AlveMex.Data.BaseDeviceSource SourceData { get; }

        public Device DeviceData => (Device)this.EditObject;

        public override string Title => "Device";
        public override bool AlertIfChangesOnBack => true;

        public DeviceEditorForSource(AlveMex.Data.BaseDeviceSource sourceData, Device variableData)
            : base(variableData)
        {
            this.SourceData = sourceData;
            // Icon choices are every FontSymbol name. A non-empty current icon that is not among
            // them is inserted first, so the device's existing value stays selectable.
            List<string> iconsAvailable = Enum.GetValues(typeof(FontSymbol)).Cast<FontSymbol>().Select(x => x.ToString()).ToList();
            if (!string.IsNullOrEmpty(variableData.Icon) && !iconsAvailable.Contains(variableData.Icon)) iconsAvailable.Insert(0, variableData.Icon);
            foreach (var s in iconsAvailable)
            {
                this._iconCollection.Add(new CollectionForEditorItem(s, s, s));
            }
        }

        public override Task Delete(CancellationToken cancellationToken)
        {
            SourceData.Devices.Remove(DeviceData);
            // Returns an already completed task because the removal runs synchronously.
            return Task.FromResult(0);
        }

        public override CollectionForEditor GetItemsSource(string propertyName)
        {
            // Only Icon gets a pick list, and null means the property has no item source.
            if (propertyName == nameof(Device.Icon)) return this._iconCollection;
            return null;
        }

        public override string GetLabel(string propertyName, string defaultLabel)
        {
            if (propertyName == nameof(DeviceData.Id))
            {
                // For AlexaVoiceService sources the Id field is labelled as a voice command
                // instead of an identifier.
                if (SourceData is AlexaVoiceService) return "Voice Command";
                return "Id";
            }
            return base.GetLabel(propertyName, defaultLabel);
        }

        public override bool IsVisible(string propertyName, bool visible)
        {
            switch(propertyName)
            {
                case nameof(DeviceData.Id):
                    return SourceData is AlexaVoiceService;
                case nameof(DeviceData.DisplayName):
                    return true;
                case nameof(DeviceData.Icon):
                    return true;
                default:
                    return false;
            }
        }

        private CollectionForEditor _iconCollection = new CollectionForEditor();
    }
}
