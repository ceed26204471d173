using AlveMex.Data;

/// <summary>
/// Forwards log messages to the app manager.
/// </summary>
internal sealed class Logger2
{
    public Logger2()
    {
    }

    public void Log(string message)
    {
        // Messages are dropped on every platform except Android.
        if (DeviceHub.GetInstance().GetPlatform() == MobileOS.Android)
        {
            DeviceHub.GetInstance().GetAppManager().LogMessage(message);
        }
    }
}
