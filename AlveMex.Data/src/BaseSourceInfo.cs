/*
 * Base ISourceInfo whose getter-only description and logo return null unless a subclass overrides
 * them.
 */
namespace AlveMex.Data
{
    public class BaseSourceInfo : ISourceInfo
    {
        public virtual string Description { get; }

        public virtual string Logo { get; }
    }
}
