/*
 * Plain data holder for one settable integer scale value, with no range checks.
 */
namespace AlveMex.Data
{
    public class AppDisplayScale
    {
        public int Scale { get; set; }
    }
}
