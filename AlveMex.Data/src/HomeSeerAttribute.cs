/*
 * Attribute names kept as string constants, where nameof makes each value equal its field name, so
 * label holds "label".
 */
namespace AlveMex.Data
{
    public static class HomeSeerAttribute
    {
        public const string label = nameof(label);
        public const string last_change = nameof(last_change);
        public const string value = nameof(value);
    }
}
