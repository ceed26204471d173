/*
 * Gives a newly created device default values for a single switch-capable light on join 1.
 * Existing devices are left untouched, and all other editing behaviour comes from the base editor.
 */
using System.Linq;
using AlveMex.Data;

namespace AlveMex.Communication
{
    class CrestronDeviceEditor : DefaultDeviceEditor
    {
        public CrestronDeviceEditor(BaseDeviceSource source, Device device)
            : base(source, device)
        {
            if (this.IsNewDevice)
            {
                device.Name = "MyDigitalJoin1";
                device.DisplayName = "My Digital Join #1";
                device.Id = "1";
                // Capabilities is a carriage-return-separated list, so joining this one-element
                // array stores just "Switch".
                device.Capabilities = string.Join("\r", new string[] { "Switch" });
                device.TileTemplate = "LightTile.xaml";
                device.DetailsTemplate = "LightDetails.xaml";
                device.DeviceTypeEnum = DeviceTypeEnum.Light;
                device.Icon = "light.png";
            }
        }
    }
}
