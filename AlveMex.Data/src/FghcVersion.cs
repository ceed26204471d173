/*
 * Three version names numbered 0 to 2, with HC2 as the default.
 */
namespace AlveMex.Data
{
    public enum FghcVersion
    {
        HC2,
        HC3,
        HCL,
    }
}
