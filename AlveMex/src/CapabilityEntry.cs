/// <summary>
/// Capability name, value and value list.
/// </summary>
internal sealed class CapabilityEntry
{
	#region Fields
	private string name;
	private string value;
	/// <summary>
	/// Held apart from value, and nothing here keeps the two consistent; the array is stored by
	/// reference, so a caller's later changes show through GetValues.
	/// </summary>
	private string[] values;
	#endregion

	#region Methods
	internal string GetName()
	{
		return name;
	}

	internal void SetName(string name)
	{
		this.name = name;
	}

	internal string GetValue()
	{
		return value;
	}

	internal void SetValue(string value)
	{
		this.value = value;
	}

	internal string[] GetValues()
	{
		return values;
	}

	internal void SetValues(string[] values)
	{
		this.values = values;
	}
	#endregion
}
