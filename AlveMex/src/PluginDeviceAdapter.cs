using System;
using AlveMex.Data;

/// <summary>
/// Plugin variable adapter.
/// </summary>
internal sealed class PluginDeviceAdapter : VariableBase
{
	#region Constructors
	/// <summary>
	/// Creates a variable instance.
	/// </summary>
	public PluginDeviceAdapter(PluginVariable a) : base(a)
	{
	}
	#endregion

	#region Methods
	/// <summary>
	/// Gets the plugin variable.
	/// </summary>
	public PluginVariable GetPluginVariable()
	{
		// Returns null if the wrapped variable is not a PluginVariable, and the device ID and
		// attribute getters below would then throw.
		return (base.WrappedVariable as PluginVariable);
	}

	/// <summary>
	/// Gets the device ID.
	/// </summary>
	public string GetDeviceId()
	{
		return (GetPluginVariable().DeviceID);
	}

	/// <summary>
	/// Gets the attribute.
	/// </summary>
	public string GetAttribute()
	{
		return (GetPluginVariable().Attribute);
	}

	/// <summary>
	/// Determines whether the variable is available or not.
	/// </summary>
	public override bool IsAvailable()
	{
		// Plugin variables always report themselves available, whatever the device reachability.
		return (true);
	}
	#endregion
}
