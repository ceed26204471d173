namespace AlveMex.Controls;

/// <summary>
/// Boxed values shared by the property metadata of the pages, so each default is boxed once.
/// </summary>
internal static class PageSharedInstances
{
    internal static readonly object BoxedTrue = true;
    internal static readonly object BoxedFalse = false;
}
