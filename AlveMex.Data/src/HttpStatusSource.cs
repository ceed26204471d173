/*
 * Where an HTTP status comes from, with None as 0 and so the default.
 */
namespace AlveMex.Data
{
    public enum HttpStatusSource
    {
        None,
        StatusRequest,
        VariableRequest,
    }
}
