using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Data;

internal sealed class VirtualDeviceSource : ApplicationContext
{
    public VirtualDeviceSource(InternalSource source)
        : base(source, new SourceOptions())
    {
    }

    protected override bool ChildNeedsUpdates => true;

    public VirtualDevice GetVirtualDevice()
    {
        return base.Device as VirtualDevice;
    }

    /// <summary>
    /// This context is never treated as a duplicate of another.
    /// </summary>
    public override bool IsDuplicateOf(ApplicationContext other)
    {
        return false;
    }

    protected override bool IsCacheable => true;

    public override bool IsReadOnly => false;

    /// <summary>
    /// Each definition kind maps to its own live variable. The first matching type test wins, so a
    /// derived kind must be tested before its base. Any other kind throws NotImplementedException.
    /// </summary>
    internal override VariableBase CreateVariable(BaseDeviceVariable variable)
    {
        if (variable is ScaledVariable)
            return new ScaledVariableAdapter(variable as ScaledVariable);
        if (variable is RemappedVariable)
            return new RemappedVariableAdapter(variable as RemappedVariable);
        if (variable is LocalVariable)
            return new LocalVariableAdapter(variable as LocalVariable);
        if (variable is DevicePropertyVariable)
            return new DevicePropertyVariableAdapter(variable as DevicePropertyVariable);
        if (variable is ScenePropertyVariable)
            return new ScenePropertyBinding(variable as ScenePropertyVariable);
        if (variable is MPSupportedMediaCommandsVariable)
            return new MediaCommandSupport(variable as MPSupportedMediaCommandsVariable);
        if (variable is AttributeStateVariable)
            return new AttributeStateVariableAdapter(variable as AttributeStateVariable);
        if (variable is SmartThingsLegacyMusicPlaybackVariable)
            return new SmartThingsLegacyMusicPlaybackVariableAdapter(variable as SmartThingsLegacyMusicPlaybackVariable);
        if (variable is RemainingTimeVariable)
            return new RemainingTimeTracker(variable as RemainingTimeVariable);

        throw new NotImplementedException("Internal variable not implemented");
    }

    public override int GetPriority()
    {
        return 0;
    }

    public override void InitIndexes()
    {
    }

    protected override Task DisposeVariablesAsync(CancellationToken cancel)
    {
        // Start the refresh of all remaining time variables.
        RemainingTimeTracker[] remainingTimeVars = GetVariables()?.OfType<RemainingTimeTracker>()?.ToArray();

        // The null-conditional chain can yield null, so it is checked before the loop. An empty
        // set starts nothing.
        if (remainingTimeVars != null && remainingTimeVars.Length > 0)
        {
            foreach (var remainingTimeVar in remainingTimeVars)
            {
                remainingTimeVar.StartRefresh(cancel);
            }
        }

        // The returned task is already complete. Nothing here awaits the refreshes.
        return Task.FromResult(0);
    }

    protected override async Task BindVariableAsync(VariableBase internalVariable, string index, CancellationToken cancel)
    {
        // The variable must be a RemoteCommandBase, and the index is passed on as the command
        // argument.
        await (internalVariable as RemoteCommandBase).ExecuteAsync(index);
    }
}
