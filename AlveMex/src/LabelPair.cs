/// <summary>
/// Holds a mutable label string and value string, each read and set through same-named overloads.
/// </summary>
internal sealed class LabelPair
{
	string _label;
	string _value;

	public LabelPair()
	{
	}

	public string Label()
	{
		return _label;
	}

	public void Label(string value)
	{
		_label = value;
	}

	public string Value()
	{
		return _value;
	}

	public void Value(string value)
	{
		_value = value;
	}
}
