namespace Xamarin.Forms.Extended
{
    public static class FontIconFlag
    {
        /// <summary>
        /// Shared constant, so every user compares against the same text.
        /// </summary>
        public const string Value = "FontIcon:";
    }
}
