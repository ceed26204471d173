using System.Threading.Tasks;
using AlveMex.Data;

namespace AlveMex.Communication
{
/// <summary>
/// Base for commands that send a state string to a device; the handler is set after construction
/// through the setter overload.
/// </summary>
internal abstract class IInternalVariable : BaseDeviceVariable
{
	BaseDeviceSource _handler;
	public BaseDeviceSource Handler { get => _handler; set => _handler = value; }

	public IInternalVariable(AlveMex.Data.BaseDeviceVariable v) : base(v) { }

	public abstract Task SetVariableFromView(string state);
}
}
