/*
 * Holds the project settings in the static Current, created empty by CreateNew, seeded by
 * LoadDefault or read from XML by Load. The DefaultValue attributes let XmlSerializer omit those
 * elements when they hold their defaults, while members without one, such as OrientationLock, are
 * always written.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.IO;

namespace AlveMex.Data
{
	public class Project
	{
		public const string FileName = "Project.xml";

		/// <summary>
		/// Page groups and shortcuts are written as wrapper elements with one child per item; both
		/// are null in a newly constructed project.
		/// </summary>
		[XmlArray]
		[XmlArrayItem(typeof(PageGroup))]
		public ObservableCollection<PageGroup> PageGroups;

		[XmlArray]
		[XmlArrayItem(typeof(Shortcut))]
		public ObservableCollection<Shortcut> Shortcuts;

		public static Project Current { get; private set; }

		public static void CreateNew()
		{
			Current = new Project();			
		}

		[XmlElement]
		[DefaultValue(false)]
		public bool HideNavigationBar { get; set; }

		[XmlElement]
		[DefaultValue(false)]
		public bool HideSettingsPage { get; set; }

		[XmlElement]
		[DefaultValue(false)]
		public bool HideStatusBar { get; set; }

		[XmlElement]
		[DefaultValue(false)]
		public bool HideTitleBar { get; set; }

		[XmlElement]
		[DefaultValue(MobileOS.Unknown)]
		public MobileOS DesignPlatform { get; set; }

		[XmlElement]
		[DefaultValue(0.0)]
		public double DesignScreenSize { get; set; }

		[XmlElement]
		[DefaultValue((string)null)]
		public string DesignAspectRatio { get; set; }

		[XmlElement]
		[DefaultValue(MobileOS.Unknown)]
		public MobileOS SimulatorPlatform { get; set; }

		[XmlElement]
		[DefaultValue(0.0)]
		public double SimulatorScreenSize { get; set; }

		[XmlElement]
		[DefaultValue((string)null)]
		public string SimulatorAspectRatio { get; set; }

		[XmlElement]
		public bool SupportsDeviceObjects { get; set; }

		/// <summary>
		/// Initialized to true, so a file that omits this element loads as true, not false;
		/// UseSystemAccentColor and UseSafeArea behave the same way.
		/// </summary>
		[XmlElement]
		public bool OrientationLock { get; set; } = true;

		[XmlElement]
		public bool IsLandscape { get; set; }

		[XmlElement]
		public bool IsDarkBackground { get; set; }

		[XmlElement]
		public string AccentColor { get; set; }

		[XmlElement]
		public string FontFamily { get; set; }

		[XmlElement]
		public double ZoomLevel { get; set; }

		[XmlElement]
		public bool UseSystemAccentColor { get; set; } = true;

		[XmlElement]
		public bool UseSafeArea { get; set; } = true;

		[XmlElement]
		public bool HideToasts { get; set; }

		[XmlElement]
		public bool IsAutoGen { get; set; }

		[XmlElement]
		public string Version { get; set; }

		[XmlElement]
		public string SettingsPassword { get; set; }

		[XmlElement]
		public string FtpUrl { get; set; }

		[XmlElement]
		public string FtpUsername { get; set; }

		[XmlElement]
		public string FtpPassword { get; set; }

		[XmlElement]
		public PublishSettings PublishSettings { get; set; }

		/// <summary>
		/// XmlSerializer runs this constructor too, so a deserialized project starts with a
		/// PublishSettings instance unless the file replaces it.
		/// </summary>
		public Project()
		{
			PublishSettings = new PublishSettings();
		}

		public static void Load(Stream stream)
		{
			var deserializer = new XmlSerializer(typeof(Project));

			var value = (Project)deserializer.Deserialize(stream);
			// Ensures Current.PublishSettings is non-null whatever the stream contained.
			if (value.PublishSettings == null)
			{
				value.PublishSettings = new PublishSettings();
			}
			Current = value;
		}

		public static void LoadDefault(string accentColor)
		{
			Current = new Project()
			{
				IsAutoGen = true,
				SupportsDeviceObjects = true,
				AccentColor = accentColor,
			};
		}
	}
}
