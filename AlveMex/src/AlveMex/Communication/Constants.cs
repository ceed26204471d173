/*
 * Defines a carriage return as the shared list separator string.
 */
namespace AlveMex.Communication
{
    internal class Constants
    {
        public const string ListSeparator = "\r";
    }
}
