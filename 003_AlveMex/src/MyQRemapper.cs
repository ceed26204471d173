using System;
using AlveMex.Data;

/// <summary>
/// Chamberlain MyQ variable builder.
/// </summary>
internal sealed class MyQRemapper : DeviceVariableBuilder
{
	#region Methods
	/// <summary>
	/// Creates the switch variable.
	/// </summary>
	protected override RemappedVariable CreateColorTemperature (Device device)
	{
		// The first argument of each mapping is the raw device value and the second is the text
		// shown for it; values with no mapping are left as they are.
		RemappedVariable v = new RemappedVariable (new MyQVariable {
			DeviceID = device.Id,
			Attribute = MyQDeviceAttribute.Switch
		});
		v.AddMapping ("off", "Off");
		v.AddMapping ("on", "On");
		return (v);
	}

	/// <summary>
	/// Creates the door variable.
	/// </summary>
	protected override RemappedVariable CreateRobotCleanerPowerMode (Device device)
	{
		// Door states cover the moving states as well as closed and open, so a door that is still
		// moving still shows a named state.
		RemappedVariable v = new RemappedVariable (new MyQVariable {
			DeviceID = device.Id,
			Attribute = MyQDeviceAttribute.Door
		});
		v.AddMapping ("closed", "Closed");
		v.AddMapping ("closing", "Closing");
		v.AddMapping ("opening", "Opening");
		v.AddMapping ("open", "Open");
		v.AddMapping ("unknown", "Unknown");
		return (v);
	}
	#endregion
}
