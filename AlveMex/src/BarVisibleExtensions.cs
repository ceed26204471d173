/*
 * Maps the three-state BarVisible enum to a nullable bool. True and False map directly; NotSet and
 * any other value give null.
 */
using AlveMex.Data;

internal static class BarVisibleExtensions
{
    internal static bool? ToNullableBool(this BarVisible value)
    {
        switch (value)
        {
            case BarVisible.True:
                return true;
            case BarVisible.False:
                return false;
            case BarVisible.NotSet:
            default:
                return null;
        }
    }
}
