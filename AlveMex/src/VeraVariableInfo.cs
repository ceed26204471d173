/*
 * Exposes a wrapped VeraControllerVariable's category, device and scene ids, command service and
 * action, and display variable through getters.
 */
using AlveMex.Data;

internal sealed class VeraVariableInfo : VariableBase
{
    public VeraVariableInfo(VeraControllerVariable variable) : base(variable)
    {
    }

    public DeviceCategory GetCategory()
    {
        return this.GetVariable().Category;
    }

    public string GetDeviceId()
    {
        return this.GetVariable().DeviceID;
    }

    public string GetSceneId()
    {
        return this.GetVariable().SceneID;
    }

    public string GetCommandService()
    {
        return this.GetVariable().CommandService;
    }

    public string GetCommandAction()
    {
        return this.GetVariable().CommandAction;
    }

    public string GetDisplayVariable()
    {
        return this.GetVariable().DisplayVariable;
    }

    public VeraControllerVariable GetVariable()
    {
        // Returns null if the wrapped model is not a VeraControllerVariable.
        return this.GetWrappedModel() as VeraControllerVariable;
    }

    /// <summary>
    /// Returns false when the display variable is null or empty.
    /// </summary>
    public override bool HasDisplayVariable()
    {
        if (string.IsNullOrEmpty(this.GetDisplayVariable()))
            return false;
        return true;
    }
}
