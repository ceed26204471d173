using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Data;

namespace AlveMex.Communication
{
internal sealed class InternalSource : BaseDeviceSource
{
    public InternalSource(AlveMex.Data.InternalSource source)
        : base(source, new DefaultVariableGenerator())
    {
    }

    protected bool ChildNeedsUpdates => true;

    protected override bool CanConnect => true;

    protected override bool CanRunConcurrentSetVariableCalls => true;

    public override bool CanSyncDeviceObjects => false;

    /// <summary>
    /// This context is never treated as a duplicate of another.
    /// </summary>
    public override bool CanMerge(BaseDeviceSource other)
    {
        return false;
    }

    protected bool IsCacheable => true;

    public bool IsReadOnly => false;

    /// <summary>
    /// Each definition kind maps to its own live variable. The first matching type test wins, so a
    /// derived kind must be tested before its base. Any other kind throws NotImplementedException.
    /// </summary>
    internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable variable)
    {
        if (variable is AlveMex.Data.ScaledVariable)
            return new ScaledVariable(variable as AlveMex.Data.ScaledVariable);
        if (variable is AlveMex.Data.RemappedVariable)
            return new RemappedVariable(variable as AlveMex.Data.RemappedVariable);
        if (variable is AlveMex.Data.LocalVariable)
            return new LocalVariable(variable as AlveMex.Data.LocalVariable);
        if (variable is AlveMex.Data.DevicePropertyVariable)
            return new DevicePropertyVariable(variable as AlveMex.Data.DevicePropertyVariable);
        if (variable is AlveMex.Data.ScenePropertyVariable)
            return new ScenePropertyVariable(variable as AlveMex.Data.ScenePropertyVariable);
        if (variable is MPSupportedMediaCommandsVariable)
            return new SupportedMediaCommandsVariable(variable as MPSupportedMediaCommandsVariable);
        if (variable is AlveMex.Data.AttributeStateVariable)
            return new AttributeStateVariable(variable as AlveMex.Data.AttributeStateVariable);
        if (variable is AlveMex.Data.SmartThingsLegacyMusicPlaybackVariable)
            return new SmartThingsLegacyMusicPlaybackVariable(variable as AlveMex.Data.SmartThingsLegacyMusicPlaybackVariable);
        if (variable is AlveMex.Data.RemainingTimeVariable)
            return new RemainingTimeVariable(variable as AlveMex.Data.RemainingTimeVariable);

        throw new NotImplementedException("Internal variable not implemented");
    }

    public int GetPriority()
    {
        return 0;
    }

    public void InitIndexes()
    {
    }

    protected override Task Connect(CancellationToken cancel)
    {
        // Start the refresh of all remaining time variables.
        RemainingTimeVariable[] remainingTimeVars = Variables?.OfType<RemainingTimeVariable>()?.ToArray();

        // The null-conditional chain can yield null, so it is checked before the loop. An empty
        // set starts nothing.
        if (remainingTimeVars != null && remainingTimeVars.Length > 0)
        {
            foreach (var remainingTimeVar in remainingTimeVars)
            {
                remainingTimeVar.Start(cancel);
            }
        }

        // The returned task is already complete. Nothing here awaits the refreshes.
        return Task.FromResult(0);
    }

    protected override async Task SetVariableFromView(BaseDeviceVariable internalVariable, string index, CancellationToken cancel)
    {
        // The variable must be an IInternalVariable, and the index is passed on as the command
        // argument.
        await (internalVariable as IInternalVariable).SetVariableFromView(index);
    }
}
}
