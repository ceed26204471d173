/*
 * Four lowercase category names, of which component is 0 and so the default.
 */
namespace AlveMex.Data
{
    public enum CarrierCategory
    {
        component,
        level,
        system,
        zone,
    }
}
