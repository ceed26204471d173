/*
 * Four attributes where none comes last with value 3, so the default is desired_door_state rather
 * than none.
 */
namespace AlveMex.Data
{
    public enum MyQDeviceAttribute
    {
        desired_door_state,
        door_state,
        light_state,
        none,
    }
}
