/*
 * Four attribute names, of which on is 0, and ToString() gives the lowercase spelling.
 */
namespace AlveMex.Data
{
    public enum HarmonyAttribute
    {
        on,
        function,
        state,
        supported_functions,
    }
}
