using AlveMex.Data;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;

namespace AlveMex.Settings
{
	/// <summary>
	/// Thin wrappers over Preferences with nothing cached. Every read goes to the platform store,
	/// and each getter returns its default when the key is absent.
	/// </summary>
	static class AppSettings
	{
		private static readonly string StringDefault = string.Empty;

		public const string VoiceCommandsSettingKey = "VoiceCommands";

		private const string BackgroundImageKey = "BackgroundImage";
		private const string RequestedThemeKey = "Theme";
		private const string AlveMexProPurchasedKey = "AlveMexProPurchased";
		private const string FtpUrlKey = "FtpUrl";
		private const string FtpUsernameKey = "FtpUsername";
		private const string FtpPasswordKey = "FtpPassword";
		private const string FtpFileTimeUtcKey = "FtpFileTimeUtc";
		private const string FtpTlsKey = "FtpTls";
		private const string ScaleKey = "Scale";
		private const string BusinessEditionKey = "BusinessEdition";
		private const string SsdpAddressKey = "SsdpAddress";
		private const string SsdpPortKey = "SsdpPort";
		private const string WakeOnLanAddressKey = "WakeOnLanAddress";
		private const string WakeOnLanPortKey = "WakeOnLanPort";
		private const string FtpServerKey = "FtpServer";

		/// <summary>
		/// Returns this image name when nothing has been stored.
		/// </summary>
		public static string BackgroundImage
		{
			get
			{
				return Preferences.Get(BackgroundImageKey, "GatewayArch.png");
			}
			set
			{
				Preferences.Set(BackgroundImageKey, value);
			}
		}

		public static string RequestedTheme
		{
			get
			{
				return Preferences.Get(RequestedThemeKey, "Dark");
			}
			set
			{
				Preferences.Set(RequestedThemeKey, value);
			}
		}

		public static ProPurchased AlveMexProPurchased
		{
			get
			{
				// Stored as an int. With nothing stored, the value is (ProPurchased)0. Stored ints
				// are cast without any range check.
				return (ProPurchased)Preferences.Get(AlveMexProPurchasedKey, 0);
			}
			set
			{
				Preferences.Set(AlveMexProPurchasedKey, (int)value);
			}
		}

		public static string FtpUrl
		{
			get
			{
				return Preferences.Get(FtpUrlKey, StringDefault);
			}
			set
			{
				Preferences.Set(FtpUrlKey, value);
			}
		}

		public static string FtpUsername
		{
			get
			{
				return Preferences.Get(FtpUsernameKey, StringDefault);
			}
			set
			{
				Preferences.Set(FtpUsernameKey, value);
			}
		}

		public static string FtpPassword
		{
			get
			{
				return Preferences.Get(FtpPasswordKey, StringDefault);
			}
			set
			{
				Preferences.Set(FtpPasswordKey, value);
			}
		}

		/// <summary>
		/// Stored as ticks. -1 means no time has been recorded.
		/// </summary>
		public static long FtpFileTimeUtc
		{
			get
			{
				//ticks
				return Preferences.Get(FtpFileTimeUtcKey, -1L);
			}
			set
			{
				Preferences.Set(FtpFileTimeUtcKey, value);
			}
		}

		public static bool FtpTls
		{
			get
			{
				return Preferences.Get(FtpTlsKey, false);
			}
			set
			{
				Preferences.Set(FtpTlsKey, value);
			}
		}

		/// <summary>
		/// Returns 100 when nothing has been stored.
		/// </summary>
		public static int Scale
		{
			get
			{
				return Preferences.Get(ScaleKey, 100);
			}
			set
			{
				Preferences.Set(ScaleKey, value);
			}
		}

		public static bool BusinessEdition
		{
			get
			{
				return Preferences.Get(BusinessEditionKey, false);
			}
			set
			{
				Preferences.Set(BusinessEditionKey, value);
			}
		}

		/// <summary>
		/// Where the SSDP M-SEARCH and the ONVIF probe are sent; the multicast group when nothing has been stored.
		/// </summary>
		public static string SsdpAddress
		{
			get
			{
				return Preferences.Get(SsdpAddressKey, AlveMex.Net.Upnp.UpnpDiscovery.MulticastAddress);
			}
			set
			{
				Preferences.Set(SsdpAddressKey, value);
			}
		}

		public static int SsdpPort
		{
			get
			{
				return Preferences.Get(SsdpPortKey, int.Parse(AlveMex.Net.Upnp.UpnpDiscovery.MulticastPort));
			}
		}

		/// <summary>
		/// Where a wake-on-LAN packet given no address is sent; the limited broadcast address when nothing has been stored.
		/// </summary>
		public static string WakeOnLanAddress
		{
			get
			{
				return Preferences.Get(WakeOnLanAddressKey, AlveMex.Net.Udp.WakeOnLan.BroadcastAddress.ToString());
			}
			set
			{
				Preferences.Set(WakeOnLanAddressKey, value);
			}
		}

		public static int WakeOnLanPort
		{
			get
			{
				return Preferences.Get(WakeOnLanPortKey, AlveMex.Net.Udp.WakeOnLan.Port);
			}
		}

		/// <summary>
		/// The FTP server that signs users in and holds their projects; the app's own server when
		/// nothing has been stored.
		/// </summary>
		public static string FtpServer
		{
			get
			{
				return Preferences.Get(FtpServerKey, AlveMex.App.FtpService.AlveMexServer);
			}
			set
			{
				Preferences.Set(FtpServerKey, value);
			}
		}
	}

	/// <summary>
	/// The stored purchase state of AlveMex Pro; nothing stored reads as No.
	/// </summary>
	enum ProPurchased
	{
		No,
		Yes,
	}
}
