namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// This enum specifies how
    /// text that is too large to fit in the requested layout bounds should be trimmed.
    /// </summary>
    public enum TextTrimming
    {
        /// <summary>
        /// No trimming is done.  Extra characters will be clipped.
        /// </summary>
        None,
        /// <summary>
        /// Replace extra characters on the character level.
        /// </summary>
        CharacterEllipsis,
        /// <summary>
        /// Replace extra characters on the word level.
        /// </summary>
        WordEllipsis,
    }
}
