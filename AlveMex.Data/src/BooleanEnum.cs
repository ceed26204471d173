/*
 * An enum form of true and false in which True is 0, so default(BooleanEnum) is True, unlike bool.
 */
namespace AlveMex.Data
{
    public enum BooleanEnum
    {
        True,
        False,
    }
}
