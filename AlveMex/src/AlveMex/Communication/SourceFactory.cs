using AlveMex.Data;

namespace AlveMex.Communication
{
    /// <summary>
    /// Gives the discovery service that finds sources of the kind an ISourceInfo describes, or null
    /// when that kind has none (its sources are entered by hand).
    /// </summary>
    internal static class SourceFactory
    {
        public static IDiscoveryService Create(ISourceInfo source)
        {
            return DiscoveryServices.Get(source);
        }
    }
}
