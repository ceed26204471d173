/*
 * Two search options kept as display strings rather than as an enum.
 */
namespace AlveMex.Data
{
    public static class IPCameraSearchOption
    {
        public const string Manual = "From URL";
        public const string Find = "From IP Address";
    }
}
