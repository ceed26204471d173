/*
 * Read-only description and logo strings for one source type.
 */
namespace AlveMex.Data
{
    public interface ISourceInfo
    {
        string Description { get; }

        string Logo { get; }
    }
}
