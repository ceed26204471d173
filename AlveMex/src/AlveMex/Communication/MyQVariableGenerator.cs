using System;
using AlveMex.Data;

namespace AlveMex.Communication
{
/// <summary>
/// Chamberlain MyQ variable builder.
/// </summary>
internal sealed class MyQVariableGenerator : BaseVariableGenerator
{
	#region Methods
	/// <summary>
	/// Creates the switch variable.
	/// </summary>
	protected override AlveMex.Data.RemappedVariable CreateSwitchVariable (Device device)
	{
		// The first argument of each mapping is the raw device value and the second is the text
		// shown for it; values with no mapping are left as they are.
		AlveMex.Data.RemappedVariable v = new AlveMex.Data.RemappedVariable (new AlveMex.Data.MyQVariable {
			DeviceID = device.Id,
			Attribute = MyQDeviceAttribute.light_state
		});
		v.AddMapping ("off", "Off");
		v.AddMapping ("on", "On");
		return (v);
	}

	/// <summary>
	/// Creates the door variable.
	/// </summary>
	protected override AlveMex.Data.RemappedVariable CreateDoorVariable (Device device)
	{
		// Door states cover the moving states as well as closed and open, so a door that is still
		// moving still shows a named state.
		AlveMex.Data.RemappedVariable v = new AlveMex.Data.RemappedVariable (new AlveMex.Data.MyQVariable {
			DeviceID = device.Id,
			Attribute = MyQDeviceAttribute.door_state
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
}
