/// <summary>
/// Immutable triple of name, key and control strings; ValuePath builds a dotted path from the
/// control, so control "volume" gives "ui.volume.value".
/// </summary>
internal sealed class ControlBinding
{
	private readonly string name;
	private readonly string key;
	private readonly string control;

	public ControlBinding (string name, string key, string control)
	{
		this.name = name;
		this.key = key;
		this.control = control;
	}

	public string Name () => name;

	public string Key () => key;

	public string Control () => control;

	public string ValuePath () => "ui." + Control () + ".value";
}
