/// <summary>
/// Holds a key, value and label that never change after construction. The constructor takes them in
/// key, value, label order and stores each through a private setter.
/// </summary>
internal sealed class NameTriple
{
	private string label;
	private string key;
	private string value;

	public NameTriple(string key, string value, string label)
	{
		this.SetLabel(label);
		this.SetKey(key);
		this.SetValue(value);
	}

	public string GetLabel()
	{
		return label;
	}
	private void SetLabel(string value)
	{
		label = value;
	}
	public string GetKey()
	{
		return key;
	}
	private void SetKey(string value)
	{
		key = value;
	}
	public string GetValue()
	{
		return value;
	}
	private void SetValue(string value)
	{
		this.value = value;
	}
}
