/*
 * Builds the Lutron telnet variables behind scene, level and switch devices from the Device.Id
 * written by LutronTelnetDeviceEditor. Scenes send a DEVICE command with integration and component
 * numbers. Levels and switches query OUTPUT action 1.
 */
using AlveMex.Data;
using DeviceData = AlveMex.Data.Device;
using BaseDeviceVariableData = AlveMex.Data.BaseDeviceVariable;
using LutronTelnetVariableData = AlveMex.Data.LutronTelnetVariable;
using RemappedVariableData = AlveMex.Data.RemappedVariable;
using ScaledVariableData = AlveMex.Data.ScaledVariable;

namespace AlveMex.Communication
{
	class LutronTelnetVariableGenerator : BaseVariableGenerator
	{
		protected override BaseDeviceVariableData CreateSceneVariable(DeviceData device)
		{
			string integrationId, componentNumber;
			// Splits a keypad id such as "5:3" into integration id "5" and component number "3".
			ParseDeviceInfo(device.Id, out integrationId, out componentNumber, ':');
			return new LutronTelnetVariableData
			{
				Command = "DEVICE",
				IntegrationID = integrationId,
				ComponentNumber = componentNumber,
				ActionNumber = "3",
				Query = false
			};
		}

		protected override BaseDeviceVariableData CreateLevelVariable(DeviceData device)
		{
			var variable = new LutronTelnetVariableData();
			variable.Command = "OUTPUT";
			variable.IntegrationID = device.Id;
			variable.ActionNumber = "1";
			variable.Query = true;

			// Input and output ranges are both 0–100; only the decimal places change, from 2 to 0.
			return new ScaledVariableData(variable)
			{
				InputLow = 0,
				InputHigh = 100,
				InputDecimalPlaces = 2,
				OutputLow = 0,
				OutputHigh = 100,
				OutputDecimalPlaces = 0
			};
		}

		protected override RemappedVariableData CreateSwitchVariable(DeviceData device)
		{
			var variable = new RemappedVariableData(new LutronTelnetVariableData
			{
				Command = "OUTPUT",
				IntegrationID = device.Id,
				ActionNumber = "1",
				Query = true
			});
			// Only the exact strings "0.00" and "100.00" are mapped; a dimmed reading such as
			// "50.00" matches neither, and DefaultValue is "On".
			variable.DefaultValue = "On";
			variable.AddMapping("0.00", "Off");
			variable.AddMapping("100.00", "On");

			return variable;
		}
	}
}
