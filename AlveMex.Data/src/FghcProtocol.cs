/*
 * A protocol choice where HTTP is 0 and so the default value.
 */
namespace AlveMex.Data
{
    public enum FghcProtocol
    {
        HTTP,
        HTTPS,
    }
}
