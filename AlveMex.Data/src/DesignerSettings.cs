/*
 * Keeps one process-wide settings instance in Current. Load fills it from an XML stream,
 * LoadDefault and CreateNew build it in code, and Reset clears it. Current stays null until one of
 * these runs. The public properties are XmlElement members that XmlSerializer reads and writes.
 * Both the constructor and Load make sure PublishSettings is never null, so callers can use
 * Current.PublishSettings directly.
 */
using System;
using System.Xml.Serialization;
using System.IO;

namespace AlveMex.Data
{
    public class DesignerSettings
    {
        #region constants
        public const string FileName = "DesignerSettings.xml";
        #endregion

        #region properties
        public static DesignerSettings Current { get; private set; }
        #endregion

        #region methods
        public static void CreateNew()
        {
            Current = new DesignerSettings();
        }

        public static void Reset()
        {
            Current = null;
        }
        #endregion

        #region data properties
        [XmlElement]
        public DisplayProfile DesignProfile { get; set; }

        [XmlElement]
        public DisplayProfile SimulatorProfile { get; set; }
        
        [XmlElement]
        public bool IsLegacy { get; set; }
        
        [XmlElement]
        public bool OrientationLock { get; set; }

        [XmlElement]
        public bool IsLandscape { get; set; }

        [XmlElement]
        public bool IsDarkBackground { get; set; }

        [XmlElement]
        public string AccentColor { get; set; }

        [XmlElement]
        public double ZoomLevel { get; set; }

        [XmlElement]
        public bool HideToasts { get; set; }
        #endregion

        #region version
        [XmlElement]
        public string Version { get; set; }
        #endregion

        #region new data properties
        [XmlElement]
        public string SettingsPassword { get; set; }
        #endregion

        #region ftp publishing
        [XmlElement]
        public string FtpUrl { get; set; }

        [XmlElement]
        public string FtpUsername { get; set; }

        [XmlElement]
        public string FtpPassword { get; set; }

        [XmlElement]
        public bool FtpTls { get; set; }

        [XmlElement]
        public PublishSettings PublishSettings { get; set; }
        #endregion

        #region constructor
        /// <summary>
        /// XmlSerializer also calls this constructor before reading elements, so a file without a
        /// PublishSettings element still gets an empty one.
        /// </summary>
        public DesignerSettings()
        {
            PublishSettings = new PublishSettings();
        }
        #endregion

        #region methods
        public static void Load(Stream stream)
        {
            var xmlSerializer = new XmlSerializer(typeof(DesignerSettings));
            // Deserialize throws InvalidOperationException on malformed XML; Current is assigned
            // only after success, so a failed load leaves the previous settings in place.
            var current = (DesignerSettings)xmlSerializer.Deserialize(stream);

            // Covers a PublishSettings element that deserializes to null, for example one marked
            // nil, which would overwrite the constructor's instance.
            if (current.PublishSettings == null)
                current.PublishSettings = new PublishSettings();

            Current = current;
        }

        /// <summary>
        /// Members not set here keep their type defaults, for example ZoomLevel 0 and both display
        /// profiles null; PublishSettings comes from the constructor.
        /// </summary>
        public static void LoadDefault(string accentColor)
        {
            Current = new DesignerSettings
            {
                IsLegacy = false,
                AccentColor = accentColor
            };
        }
        #endregion
    }
}
