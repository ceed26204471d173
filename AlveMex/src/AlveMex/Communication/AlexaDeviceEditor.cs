/*
 * Sets up the device editor for voice-command entries. The constructor fills in a default icon,
 * capability and tile template. The form shows only the Id and Icon fields, with Id labeled as the
 * voice command. Before the base save runs, saving rejects an empty command and copies the command
 * into the display name when that is blank.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.AutoGen;
using AlveMex.Data;

namespace AlveMex.Communication
{
    class AlexaDeviceEditor : DeviceEditorForSource
    {
        public override string Title => "Device";

        public AlexaDeviceEditor(AlveMex.Data.BaseDeviceSource sourceData, Device device) : base(sourceData, device)
        {
            // Each default applies only to a blank field, so reopening an existing device keeps
            // its stored values.
            if (string.IsNullOrEmpty(device.Icon))
            {
                device.Icon = FontSymbol.Action_3.ToString();
            }

            if (string.IsNullOrEmpty(device.Capabilities))
            {
                device.Capabilities = nameof(DeviceTypeEnum.Scene);
            }

            if (string.IsNullOrEmpty(device.TileTemplate))
            {
                // With Scene this yields "SceneTile.xaml", matching the Scene capability set
                // above.
                device.TileTemplate = $"{DeviceTypeEnum.Scene.ToString()}Tile.xaml";
            }
        }

        public override bool IsVisible(string propertyName, bool visible)
        {
            // Every other property is hidden whatever visible flag is passed in.
            if (propertyName == nameof(Device.Id) || propertyName == nameof(Device.Icon))
            {
                return true;
            }

            return false;
        }

        public override string GetLabel(string propertyName, string defaultLabel)
        {
            if (propertyName == nameof(Device.Id))
            {
                return "Voice Command";
            }
            else
            {
                return base.GetLabel(propertyName, defaultLabel);
            }
        }

        public override Task PrepareSave(CancellationToken cancellationToken)
        {
            if (string.IsNullOrEmpty(DeviceData.Id))
            {
                throw new Exception("Voice Command cannot be empty. Please enter a command you'd like to send Alexa.");
            }

            // A blank display name falls back to the command text, so the device list still shows
            // a readable name.
            if (string.IsNullOrEmpty(DeviceData.DisplayName))
            {
                DeviceData.DisplayName = DeviceData.Id;
            }

            return base.PrepareSave(cancellationToken);
        }
    }
}
