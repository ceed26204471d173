/*
 * HTTP verbs as an enum, a separate type from the System.Net.Http.HttpMethod class, with GET as
 * the default.
 */
namespace AlveMex.Data
{
    public enum HttpMethod
    {
        GET,
        HEAD,
        POST,
        PUT,
        DELETE,
        OPTIONS,
    }
}
