/*
 * Names MyQ device attributes; none is last, so default is desired_door_state.
 */
namespace AlveMex.Communication
{
    internal enum MyQDeviceAttribute
    {
        desired_door_state,
        door_state,
        light_state,
        none,
    }
}
