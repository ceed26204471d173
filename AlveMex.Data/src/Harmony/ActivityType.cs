namespace Harmony
{
    /// <summary>
    /// This enum is declared in namespace Harmony, not AlveMex.Data. WatchTV, with value 0, is
    /// the default.
    /// </summary>
    public enum ActivityType
    {
        WatchTV,
        WatchMovie,
        PlayMusic,
        PlayGame,
        SkypeCall,
        WatchGTV,
        Generic,
        WatchRoku,
        WatchAppleTV,
        PCTV,
        WatchSmartTV,
        WatchFireTV,
        PlaySonos,
        PlayHeos,
    }
}
