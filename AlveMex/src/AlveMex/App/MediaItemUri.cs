using AlveMex.Upnp;

namespace AlveMex.App
{
    /// <summary>
    /// The item a media browser reports as clicked (its SelectedItem): the item's resource URI,
    /// its media type, the variable of its source and the name of the browser, whose cached
    /// image a media element may show.
    /// </summary>
    internal class MediaItemUri
    {
        public MediaItemUri(string value, MediaType mediaType, string source, string mediaBrowserName)
        {
            Value = value;
            MediaType = mediaType;
            Source = source;
            MediaBrowserName = mediaBrowserName;
        }

        public string Value { get; }

        public MediaType MediaType { get; }

        public string Source { get; }

        public string MediaBrowserName { get; }
    }

    /// <summary>
    /// A variable's value passed with the variable's name, so a media element can follow the
    /// variable it came from.
    /// </summary>
    internal class VariableValueWithName
    {
        public VariableValueWithName(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public string Value { get; }
    }
}
