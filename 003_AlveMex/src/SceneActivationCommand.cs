using System;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Activates a scene by calling the turn_on service.
/// </summary>
sealed class SceneActivationCommand : ActionHandlerBase
{
    public SceneActivationCommand(String name) : base(name)
    {
    }

    public override async Task ExecuteAsync(HomeAssistantVariableItem entity, String value, CancellationToken cancellationToken)
    {
        // Only the "scene" attribute is handled; the value argument is ignored.
        if (entity.Attribute() == "scene")
        {
            await this.CallServiceAsync("turn_on", cancellationToken);
            return;
        }
        // Any other attribute throws rather than being silently ignored.
        throw new NotSupportedException();
    }
}
