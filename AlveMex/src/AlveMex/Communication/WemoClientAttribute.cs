/*
 * Two lowercase attribute members, binary_state and brightness; binary_state is the default.
 */
namespace AlveMex.Communication
{
    internal enum WemoClientAttribute
    {
        binary_state,
        brightness
    }
}
