using System.Collections.Generic;
using System.Linq;
using AlveMex.Data;
using System;
using Newtonsoft.Json.Linq;
using AlveMex.Compression;
using Xamarin.Essentials;

namespace AlveMex.Settings
{
	/// <summary>
	/// Per-device string settings, keyed by device name and then setting name, and persisted as one
	/// compressed Base64 JSON preference. Access goes through Lock. Values load lazily on the first
	/// Get or ClearForDevice. Changes only set IsDirty; nothing is stored until Save runs.
	/// </summary>
	static class DeviceSettings
	{
		private const string SettingName = "DeviceSettings";

		private static readonly object Lock = new object();
		private static readonly Dictionary<string, Dictionary<string, string>> Values = new Dictionary<string, Dictionary<string, string>>();


		public static bool IsDirty { get; private set; }
		public static bool IsLoaded { get; private set; }

		public static bool SaveOnSettingChange { get; set; } = true;
		public static bool SavePastProjectSettings { get; set; } = false;

		public static void ClearForDevice(string deviceName)
		{
			lock (Lock)
			{
				if (!IsLoaded)
				{
					Load();
				}

				if (!Values.ContainsKey(deviceName))
				{
					Values.Add(deviceName, new Dictionary<string, string>());
				}

				Values[deviceName].Clear();
			}
		}

		/// <summary>
		/// Leaves the original entry in place and replaces any settings already under newName. The
		/// copy is a separate dictionary, so later edits to one name do not affect the other.
		/// </summary>
		public static void CopyDeviceSettingsForNameChange(string originalName, string newName)
		{
			lock (Lock)
			{
				if (!IsLoaded)
				{
					Load();
				}

				if (Values.ContainsKey(originalName))
				{
					var valueCopy = Values[originalName].ToDictionary(x => x.Key, y => y.Value);
					if (Values.ContainsKey(newName))
                    {
						Values[newName] = valueCopy;
					}
					else
                    {
						Values.Add(newName, valueCopy);
					}

					OnChanged();
				}
			}
		}

		/// <summary>
		/// Dictionary.Add throws if newName already has settings.
		/// </summary>
		public static void HandleDeviceNameChange(string originalName, string newName)
		{
			lock (Lock)
			{
				if (!IsLoaded)
				{
					Load();
				}

				if (Values.ContainsKey(originalName))
				{
					var value = Values[originalName];
					Values.Remove(originalName);
					Values.Add(newName, value);

					OnChanged();
				}
			}
		}

		/// <summary>
		/// An unknown device or setting is inserted with a null value, so reading also grows the
		/// map. Reading never marks the settings dirty.
		/// </summary>
		public static string Get(string deviceName, string settingName)
		{
			lock (Lock)
			{
				if (!IsLoaded)
				{
					Load();
				}

				if (!Values.ContainsKey(deviceName))
				{
					Values.Add(deviceName, new Dictionary<string, string>());
				}

				var deviceValues = Values[deviceName];
				if (!deviceValues.ContainsKey(settingName))
				{
					deviceValues.Add(settingName, null);
				}

				return deviceValues[settingName];
			}
		}

		public static void Set(string deviceName, string settingName, string settingValue)
		{
			lock (Lock)
			{
				// Get loads the data and creates any missing entries, so the indexer below cannot
				// miss. Monitor locks are re-entrant, so the nested lock is allowed.
				var currentValue = Get(deviceName, settingName);
				// Only an actual change, by ordinal comparison, marks the settings dirty.
				if (currentValue != settingValue)
				{
					Values[deviceName][settingName] = settingValue;
					OnChanged();
				}
			}
		}

		private static void OnChanged()
		{
			lock (Lock)
			{
				IsDirty = true;
			}
		}

		/// <summary>
		/// Runs with Lock held. Devices missing from Devices.Current.Sources are dropped unless
		/// SavePastProjectSettings is set. Undecodable data becomes an empty object.
		/// </summary>
		private static void Load()
		{			
			var stored = Preferences.Get(SettingName, String.Empty);

			string json;
			// Text wrapped in braces and longer than two characters is read as plain JSON.
			// Anything else is treated as compressed Base64.
			if(stored != null && stored.Length > 2 && stored[0] == '{' && stored[stored.Length-1] == '}')
            {
				//Old JSON Format
				json = stored;
			}
			else
            {
				try
				{
					json = StringCompression.DecompressBase64(stored);
				}
				catch
				{
					json = "{}";
				}
			}
			var deviceSettingsJson = json.ToJContainer() as JObject;

			Values.Clear();
			if (deviceSettingsJson != null)
            {
				//For Each Device
				foreach (JProperty singleDeviceSetting in deviceSettingsJson.Properties())
                {
					var deviceName = singleDeviceSetting.Name;

					if (Devices.Current.Sources.Where(x => x.Name == deviceName).Any() || SavePastProjectSettings)
                    {
						var newDevicesetting = new Dictionary<string, string>();

						//For Each Setting
						foreach (JProperty singleSettingProperty in (singleDeviceSetting.Value as JObject).Properties())
                        {
							// A JSON null becomes a null string.
							newDevicesetting.Add(singleSettingProperty.Name, (string)singleSettingProperty.Value);
						}

						Values.Add(deviceName, newDevicesetting);
					}
				}
            }

			IsLoaded = true;
		}

		public static void Save()
		{
			lock (Lock)
			{
				JObject deviceSettingsJson = new JObject();

				foreach (var singleDeviceSetting in Values)
                {
					JObject singleSettingsJson = new JObject();

					foreach (var singleSetting in singleDeviceSetting.Value)
                    {
						singleSettingsJson.Add(singleSetting.Key, singleSetting.Value);
					}
					deviceSettingsJson.Add(singleDeviceSetting.Key, singleSettingsJson);
				}

				// Always written compressed, so plain JSON is replaced by the compressed format on
				// the first Save.
				var json = StringCompression.CompressBase64(deviceSettingsJson.ToString(Newtonsoft.Json.Formatting.None));
				Preferences.Set(SettingName, json);

				IsDirty = false;
			}
		}
	}
}
