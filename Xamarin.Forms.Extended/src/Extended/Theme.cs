namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// The app's colours, set by the platform from the project's theme (SetTheme) and read by the
    /// views when they are built.
    /// </summary>
    public static class Theme
    {
        public static bool IsDarkBackground { get; private set; }

        public static Color AccentColor { get; private set; } = Color.FromHex("#FF0078D7");

        public static Color BackgroundColor { get; private set; } = Color.White;

        public static Color ForegroundColor { get; private set; } = Color.Black;

        /// <summary>
        /// The colours are hex strings such as "#FF000000".
        /// </summary>
        public static void SetTheme(bool isDarkBackground, string accentColor, string backgroundColor, string foregroundColor)
        {
            IsDarkBackground = isDarkBackground;
            AccentColor = Color.FromHex(accentColor);
            BackgroundColor = Color.FromHex(backgroundColor);
            ForegroundColor = Color.FromHex(foregroundColor);
        }
    }
}
