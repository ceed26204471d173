/// <summary>
/// Holds a host name, user name, password and an ActionKind2 session in mutable fields, each read
/// by a parameterless method and set by a same-named one-argument overload, without validation.
/// </summary>
internal sealed class ActionEntry
{
	private string hostname;
	private string username;
	private string password;
	private ActionKind2 session;

	public ActionEntry()
	{ }

	public string Host()
	{
		return hostname;
	}

	public void Host (string value)
	{
		hostname = value;
	}

	public string Username()
	{
		return username;
	}

	public void Username(string value)
	{
		username = value;
	}

	public void Password (string value)
	{
		password = value;
	}

	public string Password()
	{
		return password;
	}

	public ActionKind2 Session()
	{
		return session;
	}

	public void Session (ActionKind2 value)
	{
		session = value;
	}
}
