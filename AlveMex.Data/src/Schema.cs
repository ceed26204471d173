namespace AlveMex.Data
{
    /// <summary>
    /// The XML namespace of pages and controls; the page loader picks the page class by it.
    /// </summary>
    public static class Schema
    {
        public const string Namespace = Namespaces.AlveMexXaml;
    }
}
