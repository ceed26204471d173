/*
 * Three join kinds numbered 0 to 2, with Digital as the default.
 */
namespace AlveMex.Data
{
    public enum CrestronJoinType
    {
        Digital,
        Analog,
        Serial,
    }
}
