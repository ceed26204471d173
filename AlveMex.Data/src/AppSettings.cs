using System.IO;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Appliction settings.
    /// </summary>
    public class AppSettings
    {
        /// <summary>
        /// Relative file name of the settings file.
        /// </summary>
        public const string FileName = "AppSettings.xml";

        /// <summary>
        /// Gets the current settings.
        /// </summary>
        public static AppSettings Current { get; private set; }

        /// <summary>
        /// Creates new settings.
        /// </summary>
        public static void CreateNew()
        {
            Current = new AppSettings();
        }

        /// <summary>
        /// Resets the current settings.
        /// </summary>
        public static void Reset()
        {
            // After a reset Current stays null until CreateNew, LoadDefault or Load runs again.
            Current = null;
        }

        /// <summary>
        /// The design profile in use.
        /// </summary>
        [XmlElement]
        public DisplayProfile DesignProfile { get; set; }

        /// <summary>
        /// The requested theme. Dark, Light, Default., None.
        /// </summary>
        [XmlElement]
        public string RequestedTheme { get; set; }

        /// <summary>
        /// The settings version.
        /// </summary>
        [XmlElement]
        public string Version { get; set; }
        /// <summary>
        /// Wallpaper.
        /// </summary>
        [XmlElement]
        public string BackgroundImage { get; set; }

        /// <summary>
        /// Deserialize the content of the stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        public static void Load(Stream stream)
        {
            // The stream's root element must be AppSettings, the serializer's default name for
            // this type.
            var serializer = new XmlSerializer(typeof(AppSettings));
            // Current is assigned only after Deserialize returns, so a stream that fails to parse
            // throws and leaves the previous settings in place.
            Current = (AppSettings)serializer.Deserialize(stream);
        }

        /// <summary>
        /// Creates a default settings instance.
        /// </summary>
        public static void LoadDefault()
        {
            // Same result as CreateNew: every setting starts null.
            Current = new AppSettings();
        }
    }
}
