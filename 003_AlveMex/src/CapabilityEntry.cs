/// <summary>
/// Capability name, value and value list.
/// </summary>
internal sealed class CapabilityEntry
{
	#region Fields
	private string name;
	private string value;
	/// <summary>
	/// Holds the list of values alongside the single value, and either may be null until set.
	/// </summary>
	private string[] values;
	#endregion

	#region Methods
	internal string GetName()
	{
		return name;
	}

	internal void SetName(string a)
	{
		name = a;
	}

	internal string GetValue()
	{
		return value;
	}

	internal void SetValue(string a)
	{
		value = a;
	}

	internal string[] GetValues()
	{
		return values;
	}

	internal void SetValues(string[] a)
	{
		values = a;
	}
	#endregion
}
