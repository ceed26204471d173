/*
 * Edits a Lutron telnet device through a fresh LutronTelnetDevice and, on save, copies the result
 * onto the Device passed in. The component number is shown only for keypads. Save maps the edited
 * type to the Device's name, id, capabilities, type, templates and icon, then hands over to the
 * base editor's save.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using System.Threading;
using AlveMex.Data;

sealed class LutronDeviceEditor : DefaultEditor
{
	private readonly EditorOwner owner;

	private readonly Device source;

	public LutronDeviceEditor (EditorOwner owner, Device source) : base(new LutronTelnetDevice())
	{
		this.owner = owner;
		this.source = source;
	}

	public override string Title => "Device";

	public LutronTelnetDevice EditedDevice () => (LutronTelnetDevice)EditObject;

	public override bool IsVisible (string propertyName, bool readOnly)
	{
		if (propertyName == nameof (LutronTelnetDevice.ComponentNumber))
			return EditedDevice ().Type == LutronTelnetDeviceType.Keypad;

		return base.IsVisible(propertyName, readOnly);
	}

	public override async Task<bool> Save(CancellationToken cancellationToken)
	{
		// Dimmers and switches use the integration ID alone as Id; keypads add the component
		// number, so integration 12 with component 3 gives Id "12:3" and name "Keypad 12:3".
		switch (EditedDevice ().Type) {
		case LutronTelnetDeviceType.Dimmer:
			source.DisplayName = $"Dimmer {EditedDevice ().IntegrationID}";
			source.Id = EditedDevice ().IntegrationID.ToString();
			// Capabilities are separated by a carriage return, so a dimmer gets
			// "Switch\rSwitchLevel".
			source.Capabilities = string.Join ("\r",
			                                   new [] {
				                                   "Switch",
				                                   "SwitchLevel"
			                                   });

			source.DeviceType = DeviceTypeEnum.Light.ToString();
			// Template names join the enum name with a suffix, giving "LightTile.xaml" and
			// "LightDetails.xaml" here.
			source.TileTemplate = DeviceTypeEnum.Light + "Tile.xaml";
			source.DetailsTemplate = DeviceTypeEnum.Light + "Details.xaml";
			source.DeviceTypeEnum = DeviceTypeEnum.Light;
			source.Icon = FontSymbol.lightbulb_on.ToString();
			break;
		case LutronTelnetDeviceType.Switch:
			source.DisplayName = $"Switch {EditedDevice ().IntegrationID}";
			source.Id = EditedDevice ().IntegrationID.ToString();
			source.Capabilities = "Switch";
			source.DeviceType = DeviceTypeEnum.Switch.ToString();
			source.TileTemplate = DeviceTypeEnum.Switch + "Tile.xaml";
			source.DetailsTemplate = DeviceTypeEnum.Switch + "Details.xaml";
			source.DeviceTypeEnum = DeviceTypeEnum.Switch;
			source.Icon = FontSymbol.lightbulb_on.ToString();
			break;
		case LutronTelnetDeviceType.Keypad:
			source.DisplayName = $"Keypad {EditedDevice ().IntegrationID}:{EditedDevice ().ComponentNumber}";
			source.Id = $"{EditedDevice ().IntegrationID}:{EditedDevice ().ComponentNumber}";
			source.Capabilities = "Scene";
			source.DeviceType = DeviceTypeEnum.Scene.ToString();
			source.TileTemplate = DeviceTypeEnum.Scene + "Tile.xaml";
			source.DetailsTemplate = DeviceTypeEnum.Scene + "Details.xaml";
			source.DeviceTypeEnum = DeviceTypeEnum.Scene;
			source.Icon = FontSymbol.gesture_tap_button.ToString();
			break;
		default:
			// An unknown type throws before any field of source is written and before the base
			// save runs.
			throw new NotSupportedException("Unsupported connector type");
		}

		return await base.Save(cancellationToken);
	}
}
