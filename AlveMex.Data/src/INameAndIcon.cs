/*
 * A display name, an icon string and an IconSource that is itself an INameAndIcon, so icon sources
 * can chain.
 */
namespace AlveMex.Data
{
    public interface INameAndIcon
    {
        string DisplayName { get; }

        string Icon { get; }

        INameAndIcon IconSource { get; }
    }
}
