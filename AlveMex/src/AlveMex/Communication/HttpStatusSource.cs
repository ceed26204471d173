/*
 * Records where an HTTP status came from: nowhere, a status request or a variable request.
 */
namespace AlveMex.Communication
{
    internal enum HttpStatusSource
    {
        None,
        StatusRequest,
        VariableRequest,
    }
}
