/*
 * Lets a user describe a Lutron telnet device and, on save, turns that description into the fields
 * of a Device record. The fields are display name, id, capabilities, type name, tile and details
 * templates, type enum and icon. Editing works on a fresh LutronTelnetDevice object. The Device
 * passed to the constructor is changed in place only when Save runs, and only then does the base
 * save follow.
 */
using System.Threading.Tasks;
using AlveMex.Data;
using DeviceData = AlveMex.Data.Device;
using LutronTelnetDeviceData = AlveMex.Data.LutronTelnetDevice;
using LutronTelnetDeviceTypeEnum = AlveMex.Data.LutronTelnetDeviceType;
using DeviceTypeEnum = AlveMex.Data.DeviceTypeEnum;
using FontSymbol = AlveMex.Data.FontSymbol;

namespace AlveMex.Communication
{
	class LutronTelnetDeviceEditor : DefaultEditor
	{
		/// <summary>
		/// Device record supplied by the caller; Save overwrites its fields directly rather than
		/// creating a new one.
		/// </summary>
		DeviceData _deviceData;

		public override string Title => "Device";

		public LutronTelnetDeviceData EditObject => (LutronTelnetDeviceData)base.EditObject;
		LutronTelnetClient Source { get; }

		/// <summary>
		/// The base editor gets a new, empty LutronTelnetDevice, so the form starts blank and does
		/// not show the device's current values.
		/// </summary>
		public LutronTelnetDeviceEditor(LutronTelnetClient source, DeviceData device) : base(new LutronTelnetDeviceData())
		{
			this.Source = source;
			this._deviceData = device;
		}

		/// <summary>
		/// ComponentNumber is shown only while the chosen type is Keypad; every other property
		/// falls back to the base rule.
		/// </summary>
		public override bool IsVisible(string propertyName, bool visible)
		{
			if (propertyName == nameof(LutronTelnetDeviceData.ComponentNumber))
			{
				return this.EditObject.Type == LutronTelnetDeviceTypeEnum.Keypad;
			}

			return base.IsVisible(propertyName, visible);
		}

		public override async Task<bool> Save(System.Threading.CancellationToken cancellationToken)
		{
			switch (this.EditObject.Type)
			{
				case LutronTelnetDeviceTypeEnum.Dimmer:
					// Example: IntegrationID 12 gives DisplayName "Dimmer 12" and Id "12".
					_deviceData.DisplayName = string.Format("Dimmer {0}", EditObject.IntegrationID);
					_deviceData.Id = EditObject.IntegrationID.ToString();
					// Capabilities are joined by a carriage return, giving "Switch\rSwitchLevel".
					_deviceData.Capabilities = string.Join("\r", new[]
					{
						"Switch",
						"SwitchLevel"
					});
					_deviceData.DeviceType = nameof(DeviceTypeEnum.Dimmer);
					_deviceData.TileTemplate = nameof(DeviceTypeEnum.Dimmer) + "Tile.xaml";
					_deviceData.DetailsTemplate = nameof(DeviceTypeEnum.Dimmer) + "Details.xaml";
					_deviceData.DeviceTypeEnum = DeviceTypeEnum.Dimmer;
					_deviceData.Icon = FontSymbol.LightLine.ToString();
					break;
				case LutronTelnetDeviceTypeEnum.Switch:
					_deviceData.DisplayName = string.Format("Switch {0}", EditObject.IntegrationID);
					_deviceData.Id = EditObject.IntegrationID.ToString();
					_deviceData.Capabilities = "Switch";
					// A Lutron switch is stored with the Light device type and templates, not a
					// Switch type.
					_deviceData.DeviceType = nameof(DeviceTypeEnum.Light);
					_deviceData.TileTemplate = nameof(DeviceTypeEnum.Light) + "Tile.xaml";
					_deviceData.DetailsTemplate = nameof(DeviceTypeEnum.Light) + "Details.xaml";
					_deviceData.DeviceTypeEnum = DeviceTypeEnum.Light;
					_deviceData.Icon = FontSymbol.LightLine.ToString();
					break;
				case LutronTelnetDeviceTypeEnum.Keypad:
					_deviceData.DisplayName = string.Format("Keypad {0}:{1}", EditObject.IntegrationID, EditObject.ComponentNumber);
					// Keypad ids join integration and component numbers with a colon, e.g. 5 and 3
					// give "5:3"; CreateSceneVariable in LutronTelnetVariableGenerator splits on
					// that colon.
					_deviceData.Id = string.Format("{0}:{1}", EditObject.IntegrationID, EditObject.ComponentNumber);
					_deviceData.Capabilities = "Scene";
					_deviceData.DeviceType = nameof(DeviceTypeEnum.Scene);
					_deviceData.TileTemplate = nameof(DeviceTypeEnum.Scene) + "Tile.xaml";
					_deviceData.DetailsTemplate = nameof(DeviceTypeEnum.Scene) + "Details.xaml";
					_deviceData.DeviceTypeEnum = DeviceTypeEnum.Scene;
					_deviceData.Icon = FontSymbol.Sofa.ToString();
					break;
				default:
					// Any other type throws before base.Save, so nothing is saved.
					throw new System.NotSupportedException("Unsupported connector type");
			}

			return await base.Save(cancellationToken);
		}
	}
}
