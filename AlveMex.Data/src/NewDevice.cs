/*
 * Pairs a name with a Device; both are freely settable.
 */
namespace AlveMex.Data
{
    public class NewDevice
    {
        public string Name { get; set; }
        public Device Device { get; set; }
    }
}
