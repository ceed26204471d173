/*
 * A three-way visibility setting in which Inherit, being 0, is what an unset field holds.
 */
namespace AlveMex.Data
{
    public enum BarVisible
    {
        Inherit,
        True,
        False,
    }
}
