/*
 * A protocol choice with HTTP as 0, so an unset value means HTTP.
 */
namespace AlveMex.Data
{
    public enum DoorbirdProtocol
    {
        HTTP,
        HTTPS,
    }
}
