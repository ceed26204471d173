/*
 * Enumerates the action kinds: setting variables, refreshing, delaying, opening targets and page
 * navigation.
 */
namespace AlveMex.Communication
{
    internal enum VariableActionType
    {
        SetVariable,
        RefreshDevice,
        Delay,
        OpenAlexaVoiceService,
        OpenUri,
        PushPage,
        PopPage,
        PopToRoot
    }
}
