/*
 * Selects how an IP camera authenticates: automatically, Basic or Digest.
 */
namespace AlveMex.Communication
{
    internal enum IPCameraAuthentication
    {
        Auto,
        Basic,
        Digest,
    }
}
