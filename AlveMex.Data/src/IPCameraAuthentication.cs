/*
 * An authentication choice where Auto is 0 and so the default.
 */
namespace AlveMex.Data
{
    public enum IPCameraAuthentication
    {
        Auto,
        Basic,
        Digest,
    }
}
