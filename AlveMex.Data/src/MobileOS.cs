/*
 * Platform names numbered 0 to 12, where Unknown is 0, so an unset value reads as Unknown.
 */
namespace AlveMex.Data
{
    public enum MobileOS
    {
        Unknown,
        Android,
        iOS,
        Windows,
        WindowsPhone,
        Windows8,
        Windows10,
        AndroidTV,
        FireTV,
        tvOS,
        macOS,
        MacCatalyst,
        watchOS,
    }
}
