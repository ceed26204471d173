/// <summary>
/// An action handler that only passes its id to the base constructor.
/// </summary>
internal sealed class IdentifiedVariable : ActionHandlerBase
{
    public IdentifiedVariable(string id) : base(id)
    {
    }
}
