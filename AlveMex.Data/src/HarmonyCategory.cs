/*
 * Two categories, with activity as 0 and so the default.
 */
namespace AlveMex.Data
{
    public enum HarmonyCategory
    {
        activity,
        device,
    }
}
