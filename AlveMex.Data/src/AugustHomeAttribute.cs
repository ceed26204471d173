/*
 * Names three attributes as enum members, and battery is 0, so it is the default value.
 */
namespace AlveMex.Data
{
    public enum AugustHomeAttribute
    {
        battery,
        door_state,
        state,
    }
}
