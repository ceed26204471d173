using System;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
/// <summary>
/// Activates a scene by calling the turn_on service.
/// </summary>
sealed class HASceneEntity : HAEntity
{
    public HASceneEntity(String name) : base(name)
    {
    }

    public override async Task SetVariableFromView(HomeAssistantVariable entity, String value, CancellationToken cancellationToken)
    {
        // Only the "scene" attribute is handled; the value argument is ignored.
        if (entity.Attribute == "scene")
        {
            await this.CallService("turn_on", cancellationToken);
            return;
        }
        // Any other attribute throws rather than being silently ignored.
        throw new NotSupportedException();
    }
}
}
