/*
 * Maps the three-state BarVisible setting onto a nullable bool, with null for the unset case.
 */
using AlveMex.Data;

namespace AlveMex.App.Extensions
{
    internal static class BarVisibleExtensions
    {
        internal static bool? ToBoolean(this BarVisible barVisible)
        {
            switch (barVisible)
            {
                case BarVisible.True: return true;
                case BarVisible.False: return false;
                // Any other value, including unnamed enum values, yields null.
                default: return null;
            }
        }
    }
}
