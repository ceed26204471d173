namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// This enum specifies how
    /// text that is too large to fit in the requested layout bounds may be broken into multiple lines.
    /// </summary>
    public enum TextWrapping
    {
        /// <summary>
        /// No line breaks are inserted.
        /// </summary>
        NoWrap,
        /// <summary>
        /// Line breaks can be inserted between words.
        /// </summary>
        Wrap,
    }
}
