using AlveMex.Data;

namespace AlveMex.Communication
{
/// <summary>
/// The script console: forwards log messages to the app manager.
/// </summary>
internal sealed class JSConsole
{
    public JSConsole()
    {
    }

    public void log(string message)
    {
        // Messages are dropped on every platform except Android.
        if (DeviceService.Current.Platform == MobileOS.Android)
        {
            DeviceService.Current.AppManager.LogMessage(message);
        }
    }
}
}
