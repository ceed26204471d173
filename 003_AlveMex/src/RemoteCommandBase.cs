using System.Threading.Tasks;
using AlveMex.Data;

/// <summary>
/// Base for commands that send a state string to a device; the handler is set after construction
/// through the setter overload.
/// </summary>
internal abstract class RemoteCommandBase : VariableBase
{
	ApplicationContext _handler;
	public ApplicationContext Handler() => _handler;
	public void Handler(ApplicationContext handler) => _handler = handler;

	public RemoteCommandBase(InternalVariable v) : base(v) { }

	public abstract Task ExecuteAsync(string state);
}
