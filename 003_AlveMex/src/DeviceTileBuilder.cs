using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

using AlveMex.Data;

/// <summary>
/// Builds one tile page per device type and a details page for the types that define one; the flag
/// picks the universal-page variant where a builder takes it.
/// </summary>
internal sealed class DeviceTileBuilder
{
	private bool IsUniversalPage;
	public DeviceTileBuilder(bool isUniversalPage)
	{
		IsUniversalPage = isUniversalPage;
	}

	/// <summary>
	/// Sets the shared "TileBackgroundBrush" resource, so the change reaches every tile that uses
	/// the brush, not only pages built after this call.
	/// </summary>
	public static void ApplyThemeColor(string baseTheme, bool isUniversalPage)
	{
		// A non-universal page is treated as a tile; tiles always get full opacity whatever the
		// theme.
		bool isTile = !isUniversalPage;
		// If no resource has this key, brush is null and the assignments below throw; an entry of
		// another type also gives null through the "as" cast.
		var brush = ResourceDictionary.Current.Resources
			.Where(p => p.Key == "TileBackgroundBrush").FirstOrDefault() as SolidColorBrush;
		
		// The default is a theme resource reference, so only dark tiles get a fixed colour; light
		// tiles and all universal pages follow the theme's background.
		string color = "{ThemeResource BackgroundColor}";
		if (baseTheme == "Dark" && isTile)
			color = "#333333";

		// Worked values: tile in any theme gives 1.0, universal Light gives 0.9, universal Dark
		// gives 0.5, and any other theme name keeps the 0.9 default.
		double brushOpacity = 0.9;
		if (isTile)
			brushOpacity = 1.0;
		else if (baseTheme == "Light")
			brushOpacity = 0.9;
		else if (baseTheme == "Dark")
			brushOpacity = 0.5;

		brush.Color = color;
		brush.Opacity = brushOpacity;
	}

	/// <summary>
	/// Lists the types whose tile carries a battery indicator; a type added to the enum gets none
	/// unless it is listed here.
	/// </summary>
	private bool HasBatteryIndicator(DeviceTypeEnum type)
	{
		switch (type)
		{
			case DeviceTypeEnum.Siren:
			case DeviceTypeEnum.Camera:
			case DeviceTypeEnum.Location:
			case DeviceTypeEnum.Cloud:
			case DeviceTypeEnum.Thermostat:
			case DeviceTypeEnum.Door:
			case DeviceTypeEnum.Lock:
			case DeviceTypeEnum.Energy:
			case DeviceTypeEnum.Power:
			case DeviceTypeEnum.Voltage:
			case DeviceTypeEnum.Valve:
			case DeviceTypeEnum.WindowShade:
			case DeviceTypeEnum.Motion:
			case DeviceTypeEnum.Temperature:
			case DeviceTypeEnum.Humidity:
			case DeviceTypeEnum.Pressure:
			case DeviceTypeEnum.Robot:
			case DeviceTypeEnum.Binary:
			case DeviceTypeEnum.GenericSensor:
			case DeviceTypeEnum.Occupancy:
			case DeviceTypeEnum.TemperatureAlarm:
			case DeviceTypeEnum.CarbonDioxide:
			case DeviceTypeEnum.CarbonMonoxide:
			case DeviceTypeEnum.Smoke:
			case DeviceTypeEnum.Illuminance:
			case DeviceTypeEnum.Sound:
			case DeviceTypeEnum.Acceleration:
			case DeviceTypeEnum.AirQuality:
			case DeviceTypeEnum.Humidity2:
			case DeviceTypeEnum.PrecipitationLevel:
			case DeviceTypeEnum.WindBearing:
			case DeviceTypeEnum.MotionP2:
			case DeviceTypeEnum.Presence:
			case DeviceTypeEnum.Contact:
			case DeviceTypeEnum.WaterSensor:
			case DeviceTypeEnum.HSStatus:
				return true;
			default:
				return false;
		}
	}
	
	/// <summary>
	/// Returns a map from file name to page object, with "&lt;Type&gt;Tile.xaml" for every enum
	/// value and "&lt;Type&gt;Details.xaml" only where a details page was built. Enum values that
	/// share a number would give the same name twice, and Dictionary.Add would then throw.
	/// </summary>
	public Dictionary<string, object> BuildDevicePages()
	{
		var resultDictionary = new Dictionary<string, object>();
		// Brushes are registered once before any page is built, since the pages below refer to
		// them as static resources.
		ThemeResourceHelper.RegisterBrushes();

		// The locals are reset on every pass, so a type with no case still gets a bare tile made
		// from the defaults.
		foreach (DeviceTypeEnum type in Enum.GetValues(typeof(DeviceTypeEnum)))
		{
			PageControlBase detailsPage = null;
			List<TriggerBase> details = null;
			AlveMex.Data.Label title = null;
			BaseControl1 stateElement = null;
			MediaElement content = null;
			// Both flags start true, and only the non-Arlo camera turns them off.
			bool hasToggle = true, showButton = true;
			List<Condition> conditions = null;
			DataTrigger stateTrigger = null;
			DataTrigger albumArtTrigger = null;

			List<BaseControl1> icons = new List<BaseControl1>();

			// The battery indicator goes in first, so it always comes before the icons a case
			// adds.
			if (this.HasBatteryIndicator(type))
				icons.Add(TileBuilder.CreateBatteryIndicator());


			switch (type)
			{
				case DeviceTypeEnum.Acceleration:
					{
						stateTrigger = TileBuilder.CreateDataTrigger("@Device.Acceleration", "Active", false);
						title = TileBuilder.CreateBoundLabel("@Device.Acceleration");
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "AccelerationSensor" }, new[] { "Battery" });
					}
					break;

				case DeviceTypeEnum.AirQuality:
					{
						title = TileBuilder.CreateBoundLabel("@Device.AirQuality");
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "AirQualitySensor" }, new[] { "CarbonDioxideMeasurement", "CarbonMonoxideMeasurement", "Battery" });
					}
					break;

				case DeviceTypeEnum.Siren:
					{
						stateTrigger = TileBuilder.CreateDataTrigger("@Device.Alarm", "Siren", false);
						title = TileBuilder.CreateBoundLabel("@Device.Alarm");
						details = TileBuilder.CreateBindingTriggers("@Device.Alarm", "Siren", "Off", "Siren");
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "Alarm" }, new[] { "Battery" });
					}
					break;

				case DeviceTypeEnum.Alexa:
					{
						details = TileBuilder.WrapClickTrigger(new MethodAction
						{
							TargetName = "App",
							Method = "OpenAlexa"
						});
					}
					break;
				case DeviceTypeEnum.Battery:
					{
						var statusImage = TileBuilder.CreateBatteryIcon();
						statusImage.IconSize = "24";
						stateElement = statusImage;

						title = TileBuilder.CreateBoundLabel("@Device.Battery");
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "Battery" }, null);
					}
					break;

				case DeviceTypeEnum.Binary:
					{
						stateTrigger = TileBuilder.CreateDataTrigger("@Device.Binary", "On", false);
						title = TileBuilder.CreateBoundLabel("@Device.Binary");
						icons.Add(TileBuilder.CreateTemperatureLabel());
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "BinarySensor" }, new[] { "TemperatureMeasurement", "Battery" });
					}
					break;

				case DeviceTypeEnum.Camera:
					{
						// The choice depends on the device sources loaded at build time. If any
						// Arlo client is present, every camera tile takes the Arlo layout.
						var headers = Devices.Current.Sources;

						if (headers.OfType<ArloClient>().Any()) // the Camera is a Arlo
						{
							stateTrigger = TileBuilder.CreateDataTrigger("@Device.Switch", "On", false);
							detailsPage = new CameraPageBuilder().BuildCameraPage(false);
							title = TileBuilder.CreateBoundLabel("@Device.Switch");
							// The tile stream does not start on its own; the off overlay and
							// switch button added after it sit above it in the icon list.
							icons.Add(new AlveMex.Data.MediaElement
							{
								Background = "#00000000",
								Source = BindingHelper.Create("@Device.Stream"),
								Stretch = Stretch.UniformToFill,
								AutoPlay = "False"

							});

							icons.Add(TileBuilder.CreateOffSwitchOverlay());
							icons.Add(TileBuilder.CreateSwitchButton());
						}
						else
						{
							// Without Arlo, the muted live stream becomes the tile's main content,
							// and the toggle and button are hidden so they do not cover it.
							content = new AlveMex.Data.MediaElement
							{
								Name = "MediaElement",
								Source = BindingHelper.Create("@Device.Stream"),
								Stretch = Stretch.UniformToFill,
								AutoPlay = "True",
								IsMuted = "True"
							};

							detailsPage = new CameraPageBuilder().BuildCameraPage(true);
							hasToggle = false;
							showButton = false;
						}
					}
					break;
				case DeviceTypeEnum.Cloud:
					{
						icons.Add(new AlveMex.Data.MediaElement
						{
							Name = "MediaElement",
							Source = BindingHelper.Create("@Device.Stream"),
							Stretch = Stretch.UniformToFill,
							AutoPlay = "True",
							IsMuted = "True",
							Background = "#00000000"
						});
						hasToggle = true;
						showButton = true;
						// The flag is inverted here, so this factory gets true when the builder is
						// not for a universal page.
						detailsPage = new AlveMexPageFactory().BuildPage(!IsUniversalPage);
					}
					break;
				case DeviceTypeEnum.CarbonDioxide:
					{
						title = TileBuilder.CreateBoundLabel("@Device.CarbonDioxide");
						icons.Add(TileBuilder.CreateTemperatureLabel());
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "CarbonDioxideMeasurement" }, new[] { "TemperatureMeasurement", "Battery" });
					}
					break;
				case DeviceTypeEnum.CarbonMonoxide:
					{
						stateTrigger = TileBuilder.CreateDataTrigger("@Device.CarbonMonoxide", "Detected", false);
						title = TileBuilder.CreateBoundLabel("@Device.CarbonMonoxide");
						icons.Add(TileBuilder.CreateTemperatureLabel());
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "CarbonMonoxideDetector" }, new[] { "SmokeDetector", "TemperatureAlarm", "TemperatureMeasurement", "Battery" });
					}
					break;
				case DeviceTypeEnum.Contact:
					{
						stateTrigger = TileBuilder.CreateDataTrigger("@Device.Contact", "Open", false);
						title = TileBuilder.CreateBoundLabel("@Device.Contact");
						icons.Add(TileBuilder.CreateTemperatureLabel());
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "ContactSensor" }, new[] { "TemperatureMeasurement", "Battery" });
					}
					break;
				case DeviceTypeEnum.Dimmer:
					{
						stateTrigger = TileBuilder.CreateDataTrigger("@Device.Switch", "On", false);
						title = TileBuilder.CreateBoundLabel("@Device.Switch");
						details = TileBuilder.CreateBindingTriggers("@Device.Switch", "On", "Off", "On");
						detailsPage = SimpleDetailsFactory.CreatePage();
						icons.Add(TileBuilder.CreateLevelLabel());
					}
					break;
				case DeviceTypeEnum.Energy:
					{
						title = TileBuilder.CreateBoundLabel("@Device.Energy");
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "EnergyMeter" }, new[] { "PowerMeter", "VoltageMeasurement", "CurrentMeasurement", "Battery" });
					}
					break;
				case DeviceTypeEnum.FanSpeed:
					{
						stateTrigger = TileBuilder.CreateDataTrigger("@Device.Switch", "On", false);
						title = TileBuilder.CreateBoundLabel("@Device.FanSpeed");
						details = TileBuilder.CreateBindingTriggers("@Device.Switch", "On", "Off", "On");
						detailsPage = new FanSpeedPageFactory().CreatePage();
					}
					break;
				case DeviceTypeEnum.Generic:
					{
						title = TileBuilder.CreateBoundLabel("@Device.value");
					}
					break;
				case DeviceTypeEnum.Door:
					{
						stateTrigger = TileBuilder.CreateDataTrigger("@Device.Door", "Open", false);
						title = TileBuilder.CreateBoundLabel("@Device.Door");
						details = TileBuilder.CreateBindingTriggers("@Device.Door", "Open", "Closed", "Closed");
					}
					break;
				case DeviceTypeEnum.GenericSensor:
					{
						title = TileBuilder.CreateBoundLabel("@Device.Sensor");
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "GenericSensor" }, new[] { "Battery" });
					}
					break;
				case DeviceTypeEnum.HSStatus:
					{
						title = TileBuilder.CreateBoundLabel("@Device.HSStatus");
						// This call passes no second list of optional capabilities, unlike the
						// sensor pages.
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "HSStatus", "HSValue", "HSLastChange" });
					}
					break;
				case DeviceTypeEnum.HSTile:
					{
						stateTrigger = TileBuilder.CreateDataTrigger("@Device.HSStatus", "On", false);
						title = TileBuilder.CreateBoundLabel("@Device.HSStatus");
						// A null last argument is passed here, where other types pass a default
						// state.
						details = TileBuilder.CreateBindingTriggers("@Device.HSStatus", "On", "Off", null);
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "HSStatus", "HSValue", "HSLastChange" });
					}
					break;
				case DeviceTypeEnum.HSThermostat:
					{
						title = TileBuilder.CreateBoundLabel("@Device.HSStatus");
						detailsPage = new HsStatusDetailsFactory().CreatePage();
					}
					break;
				case DeviceTypeEnum.HSTilePad:
					{
						title = TileBuilder.CreateBoundLabel("@Device.HSStatus");
						detailsPage = new HsStatusTileFactory().CreatePage();
					}
					break;
				case DeviceTypeEnum.Humidity:
					{
						title = TileBuilder.CreateBoundLabel("@Device.Humidity");
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "RelativeHumidityMeasurement" }, new[] { "Battery" });
					}
					break;
				case DeviceTypeEnum.Light:
					{
						stateTrigger = TileBuilder.CreateDataTrigger("@Device.Switch", "On", false);
						title = TileBuilder.CreateBoundLabel("@Device.Switch");
						details = TileBuilder.CreateBindingTriggers("@Device.Switch", "On", "Off", "On");
						detailsPage = new SwitchPageFactory().CreatePage();
						icons.Add(TileBuilder.CreateLevelLabel());
					}
					break;
				case DeviceTypeEnum.LocationMode:
					{
						title = TileBuilder.CreateBoundLabel("@Device.LocationMode");
						detailsPage = new LocationModePage().CreatePage();
					}
					break;
				case DeviceTypeEnum.ThermostatMode:
					{
						title = TileBuilder.CreateBoundLabel("@Device.ThermostatMode");
						detailsPage = new ThermostatModePageFactory().CreatePage();
					}
					break;
				case DeviceTypeEnum.Illuminance:
					{
						title = TileBuilder.CreateBoundLabel("@Device.Illuminance");
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "IlluminanceMeasurement" }, new[] { "Battery" });
					}
					break;
				case DeviceTypeEnum.Lock:
					{
						stateTrigger = TileBuilder.CreateDataTrigger("@Device.Lock", "Unlocked", false);
						title = TileBuilder.CreateBoundLabel("@Device.Lock");
						details = TileBuilder.CreateBindingTriggers("@Device.Lock", "Unlocked", "Locked", "Locked");
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "Lock" }, new[] { "Battery" });
					}
					break;
				case DeviceTypeEnum.Television:
					{
						stateTrigger = TileBuilder.CreateDataTrigger("@Device.Switch", "On", false);
						title = TileBuilder.CreateBoundLabel("@Device.Switch");
						icons.Add(TileBuilder.CreatePowerButton());
						detailsPage = new SwitchDetailsFactory(false).CreatePage();
					}
					break;
				case DeviceTypeEnum.Location:
					{
						stateTrigger = TileBuilder.CreateDataTrigger("@Device.Location", "Home", false);
						title = TileBuilder.CreateBoundLabel("@Device.Location");
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "Location" }, new[] { "Geolocation", "Battery" });
					}
					break;
				case DeviceTypeEnum.Receiver:
					{
						stateTrigger = TileBuilder.CreateDataTrigger("@Device.Switch", "On", false);
						title = TileBuilder.CreateInputSourceLabel();
						icons.Add(TileBuilder.CreatePowerButton());
						detailsPage = new SwitchDetailsFactory(true).CreatePage();
					}
					break;
				case DeviceTypeEnum.MediaPlayer:
					{
						stateTrigger = TileBuilder.CreateDataTrigger("@Device.Switch", "On", false);

						// Both conditions feed the tile along with the state trigger. The regex
						// matches only when the capabilities string contains no "Switch", so
						// devices that can switch are left to the state trigger.
						conditions = new List<Condition>();
						conditions.Add(new Condition
						{
							Binding = BindingHelper.Create("@Device.Capabilities"),
							Value = "^((?!Switch).)*$",
							IsRegularExpression = "True"
						});
						conditions.Add(new Condition
						{
							Binding = BindingHelper.Create("@Device.PlaybackStatus"),
							Value = "Play",
							IsRegularExpression = "False"
						});
						title = TileBuilder.CreateAudioTrackLabel();
						detailsPage = new MediaPlaybackPageFactory().CreatePage();
						icons.Add(TileBuilder.CreatePlaybackButton());

						var image = new WebImage
						{
							Source = BindingHelper.Create("@Device.AudioTrackData.AlbumArtUri")
						};

						image.Width = "42";
						image.Height = "42";
						image.Margin = "15,15,15,15";
						image.VerticalAlignment = "Top";
						image.HorizontalAlignment = "Left";

						// The pattern matches any album-art URI that has a character other than
						// whitespace. When it matches, the setter hides the element this trigger
						// is attached to inside CreateTilePage.
						albumArtTrigger = new DataTrigger
						{
							Binding = BindingHelper.Create("@Device.AudioTrackData.AlbumArtUri"),
							Value = ".*\\S.*",
							IsRegularExpression = "True",
							Setters = new List<Setter> {
							new Setter { Property = "IsVisible", Value = "False" }
						}
						};

						icons.Add(image);
					}
					break;
				// Both motion types share one layout and therefore produce identical pages.
				case DeviceTypeEnum.MotionP2:
				case DeviceTypeEnum.Motion:
					{
						stateTrigger = TileBuilder.CreateDataTrigger("@Device.Motion", "Active", false);
						title = TileBuilder.CreateBoundLabel("@Device.Motion");
						icons.Add(TileBuilder.CreateTemperatureLabel());
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "MotionSensor" }, new[] { "TemperatureMeasurement", "RelativeHumidityMeasurement", "IlluminanceMeasurement", "Battery" });
					}
					break;
				case DeviceTypeEnum.Plug:
					{
						stateTrigger = TileBuilder.CreateDataTrigger("@Device.Switch", "On", false);
						title = TileBuilder.CreateBoundLabel("@Device.Switch");
						details = TileBuilder.CreateBindingTriggers("@Device.Switch", "On", "Off", "On");
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "Switch" }, new[] { "EnergyMeter", "PowerMeter", "VoltageMeasurement", "CurrentMeasurement", "Battery" });
					}
					break;
				case DeviceTypeEnum.Power:
					{
						title = TileBuilder.CreateBoundLabel("@Device.Power");
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "PowerMeter" }, new[] { "VoltageMeasurement", "CurrentMeasurement", "Battery" });
					}
					break;
				case DeviceTypeEnum.Occupancy:
					{
						stateTrigger = TileBuilder.CreateDataTrigger("@Device.Occupancy", "Occupied", false);
						title = TileBuilder.CreateBoundLabel("@Device.Occupancy");
						icons.Add(TileBuilder.CreateTemperatureLabel());
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "OccupancySensor" }, new[] { "TemperatureMeasurement", "RelativeHumidityMeasurement", "Battery" });
					}
					break;

				case DeviceTypeEnum.Presence:
					{
						stateTrigger = TileBuilder.CreateDataTrigger("@Device.Presence", "Present", false);
						title = TileBuilder.CreateBoundLabel("@Device.Presence");
						icons.Add(TileBuilder.CreateTemperatureLabel());
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "PresenceSensor" }, new[] { "TemperatureMeasurement", "RelativeHumidityMeasurement", "Battery" });
					}
					break;
				case DeviceTypeEnum.Pressure:
					{
						title = TileBuilder.CreateBoundLabel("@Device.Pressure");
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "PressureMeasurement" }, new[] { "Battery" });
					}
					break;

				case DeviceTypeEnum.PrecipitationLevel:
					{
						title = TileBuilder.CreateFormattedLabel("@Device.PrecipitationLevel", "Today: {0}");
						icons.Add(TileBuilder.CreateMeasurementPanel("@Device.PrecipitationRate"));
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "PrecipitationLevelMeasurement", "PrecipitationRateMeasurement" }, new[] { "Battery" });
					}
					break;
				case DeviceTypeEnum.Robot:
					{
						stateTrigger = TileBuilder.CreateDataTrigger("@Device.RobotCleanerMovement", "Cleaning", false);
						title = TileBuilder.CreateBoundLabel("@Device.RobotCleanerMovement");
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "RobotCleanerMovement" }, new[] { "RobotCleanerPowerMode", "Battery" });
						icons.Add(TileBuilder.CreateCleanerToggleButton());
					}
					break;
				case DeviceTypeEnum.Routine:
					{
						details = TileBuilder.WrapClickTrigger(new AlveMex.Data.DataAction
						{
							Binding = BindingHelper.Create("@Device.Scene")
						});
					}
					break;
				case DeviceTypeEnum.SecuritySystemStatus:
					{
						title = TileBuilder.CreateBoundLabel("@Device.SecuritySystemStatus");
						detailsPage = new SecurityStatusPageFactory().CreatePage();
					}
					break;
				case DeviceTypeEnum.Smoke:
					{
						stateTrigger = TileBuilder.CreateDataTrigger("@Device.Smoke", "Detected", false);
						title = TileBuilder.CreateBoundLabel("@Device.Smoke");
						icons.Add(TileBuilder.CreateTemperatureLabel());
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "SmokeDetector" }, new[] { "CarbonMonoxideDetector", "TemperatureAlarm", "TemperatureMeasurement", "Battery" });
					}
					break;
				case DeviceTypeEnum.Sound:
					{
						stateTrigger = TileBuilder.CreateDataTrigger("@Device.Sound", "Detected", false);
						title = TileBuilder.CreateBoundLabel("@Device.Sound");
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "SoundSensor" }, new[] { "SoundMeasurement", "Battery" });
					}
					break;
				case DeviceTypeEnum.Switch:
					{
						stateTrigger = TileBuilder.CreateDataTrigger("@Device.Switch", "On", false);
						title = TileBuilder.CreateBoundLabel("@Device.Switch");
						details = TileBuilder.CreateBindingTriggers("@Device.Switch", "On", "Off", "On");
					}
					break;
				case DeviceTypeEnum.Temperature:
					{
						title = TileBuilder.CreateBoundLabel("@Device.Temperature");
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "TemperatureMeasurement" }, new[] { "RelativeHumidityMeasurement", "Battery" });
					}
					break;
				case DeviceTypeEnum.TemperatureAlarm:
					{
						// The final true makes the value a regular expression, so either "Heat" or
						// "Cool" sets the active state.
						stateTrigger = TileBuilder.CreateDataTrigger("@Device.TemperatureAlarm", "Heat|Cool", true);
						title = TileBuilder.CreateBoundLabel("@Device.TemperatureAlarm");
						icons.Add(TileBuilder.CreateTemperatureLabel());
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "TemperatureAlarm" }, new[] { "TemperatureMeasurement", "Battery" });
					}
					break;
				case DeviceTypeEnum.Thermostat:
					{
						stateTrigger = TileBuilder.CreateDataTrigger("@Device.ThermostatOperatingState", "Cooling|Heating", true);
						title = TileBuilder.CreateThermostatLabel();

						// The circle shows the current temperature. It is 42 by 42 with corner
						// radius 21, half the size, so it draws as a round badge. Its colours are
						// swapped so it contrasts with the tile.
						stateElement = new AlveMex.Data.Button
						{
							Text = BindingHelper.Create("@Device.Temperature.Value"),
							CornerRadius = "21",
							FontSize = "16",
							Background = ThemeResourceHelper.ToStaticResource("ForegroundBrush"),
							Foreground = ThemeResourceHelper.ToStaticResource("BackgroundBrush")
						};
						stateElement.Width = "42";
						stateElement.Height = "42";

						// While the state trigger is active, the badge turns white with accent
						// text; this needs stateTrigger to be set first.
						BindingHelper.SetTrigger(stateElement, stateTrigger, new Setter
						{
							Property = "Background",
							Value = TileBuilder.WhiteColorHex()
						});
						BindingHelper.SetTrigger(stateElement, stateTrigger, new Setter
						{
							Property = "Foreground",
							Value = ThemeResourceHelper.ToStaticResource("AccentBrush")
						});
						// The badge does not take touches, so taps go through to the tile.
						stateElement.IsHitTestVisible = "False";
						detailsPage = new ThermostatPage().BuildPage();
					}
					break;
				case DeviceTypeEnum.HSThermostatPad:
					{
						stateTrigger = TileBuilder.CreateDataTrigger("@Device.Switch", "On", false);
						title = TileBuilder.CreateBoundLabel("@Device.Switch");
						details = TileBuilder.CreateBindingTriggers("@Device.Switch", "On", "Off", "On");
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "Switch", "TemperatureMeasurement" }, new[] { "RelativeHumidityMeasurement", "EnergyMeter", "PowerMeter", "VoltageMeasurement", "CurrentMeasurement", "ContactSensor", "Battery" });
						// Same badge as the thermostat, but it is keyed to the switch state, not
						// to operating state.
						stateElement = new AlveMex.Data.Button
						{
							Text = BindingHelper.Create("@Device.Temperature.Value"),
							CornerRadius = "21",
							FontSize = "16",
							Background = ThemeResourceHelper.ToStaticResource("ForegroundBrush"),
							Foreground = ThemeResourceHelper.ToStaticResource("BackgroundBrush")
						};
						stateElement.Width = "42";
						stateElement.Height = "42";

						BindingHelper.SetTrigger(stateElement, stateTrigger, new Setter
						{
							Property = "Background",
							Value = TileBuilder.WhiteColorHex()
						});
						BindingHelper.SetTrigger(stateElement, stateTrigger, new Setter
						{
							Property = "Foreground",
							Value = ThemeResourceHelper.ToStaticResource("AccentBrush")
						});
						stateElement.IsHitTestVisible = "False";
					}
					break;
				case DeviceTypeEnum.Valve:
					{
						stateTrigger = TileBuilder.CreateDataTrigger("@Device.Valve", "Open", false);
						title = TileBuilder.CreateBoundLabel("@Device.Valve");
						details = TileBuilder.CreateBindingTriggers("@Device.Valve", "Open", "Closed", "Closed");
					}
					break;
				case DeviceTypeEnum.Value:
					{
						title = TileBuilder.CreateBoundLabel("@Device.Value");
						details = TileBuilder.CreatePromptTriggers();

					}
					break;
				case DeviceTypeEnum.Voltage:
					{
						title = TileBuilder.CreateBoundLabel("@Device.Voltage");
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "VoltageMeasurement" }, new[] { "CurrentMeasurement", "Battery" });
					}
					break;
				case DeviceTypeEnum.WaterSensor:
					{
						stateTrigger = TileBuilder.CreateDataTrigger("@Device.Water", "Wet", false);
						title = TileBuilder.CreateBoundLabel("@Device.Water");
						icons.Add(TileBuilder.CreateTemperatureLabel());
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "WaterSensor" }, new[] { "TemperatureMeasurement", "Battery" });
					}
					break;

				case DeviceTypeEnum.Weather:
					{
						stateElement = TileBuilder.CreateWeatherIcon();
						title = TileBuilder.CreateBoundLabel("@Device.Weather");
						icons.Add(TileBuilder.CreateValueLabel("@Device.Temperature"));
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "WeatherCondition", "TemperatureMeasurement" }, new[] { "RelativeHumidityMeasurement", "WindMeasurement", "PressureMeasurement", "CarbonDioxideMeasurement", "SoundMeasurement", "TemperatureRange", "UltravioletIndex", "Battery" });
					}
					break;
				case DeviceTypeEnum.WindBearing:
					{
						title = TileBuilder.CreateFormattedLabel("@Device.WindDirection", "Direction: {0}");
						icons.Add(TileBuilder.CreateMeasurementPanel("@Device.Wind"));
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "WindMeasurement", "WindDirectionMeasurement" }, new[] { "WindGustMeasurement", "Battery" });
					}
					break;
				case DeviceTypeEnum.Humidity2:
					{
						title = TileBuilder.CreateFormattedLabel("@Device.Humidity", "Humidity: {0}");
						icons.Add(TileBuilder.CreateValueLabel("@Device.Temperature"));
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "TemperatureMeasurement", "RelativeHumidityMeasurement" }, new[] { "WindMeasurement", "PressureMeasurement", "CarbonDioxideMeasurement", "SoundMeasurement", "TemperatureRange", "UltravioletIndex", "Battery" });
					}
					break;
				case DeviceTypeEnum.WindowShade:
					{
						icons.Add(TileBuilder.CreateShadeOpenButton());
						icons.Add(TileBuilder.CreateShadeClosedButton());
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "WindowShade" }, new[] { "SwitchLevel", "Battery" });
						title = TileBuilder.CreateShadeStateLabel();
					}
					break;

				case DeviceTypeEnum.DryerOperatingState:
					{
						stateTrigger = TileBuilder.CreateDataTrigger("@Device.MachineState", "Run|Pause", true);
						title = TileBuilder.CreateMachineStateLabel();
						// An empty array is passed here instead of null, unlike the Battery page.
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "DryerOperatingState" }, new string[0]);
					}
					break;
				case DeviceTypeEnum.WasherOperatingState:
					{
						stateTrigger = TileBuilder.CreateDataTrigger("@Device.MachineState", "Run|Pause", true);
						title = TileBuilder.CreateMachineStateLabel();
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "WasherOperatingState" }, new string[0]);
					}
					break;
				case DeviceTypeEnum.DishwasherOperatingState:
					{
						stateTrigger = TileBuilder.CreateDataTrigger("@Device.MachineState", "Run|Pause", true);
						title = TileBuilder.CreateMachineStateLabel();
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "DishwasherOperatingState" }, new string[0]);
					}
					break;
				case DeviceTypeEnum.OvenOperatingState:
					{
						title = TileBuilder.CreateRemainingTimeLabel();
						detailsPage = DeviceTileBuilder2.BuildPage(new[] { "OvenOperatingState" }, new string[0]);
					}
					break;
			}

			// Types with no details page get no details entry, and their tile triggers stay as the
			// case set them, which may be null.
			if (detailsPage != null)
			{
				resultDictionary.Add($"{type}Details.xaml", detailsPage);

				// If the case already gave the tile its own click triggers, the details page opens
				// from an added button instead. Otherwise a tap on the tile opens the details
				// page.
				if (details != null && details.Count > 0)
					icons.Add(TileBuilder.CreateDetailsButton());
				else
					details = TileBuilder.WrapClickTrigger(new MethodAction
					{
						TargetName = "Tile",
						Method = "OpenDetails"
					});
			}

			var page = TileBuilder.CreateTilePage(title, stateElement, content, icons, stateTrigger, conditions, hasToggle, showButton, albumArtTrigger);
			// The name "Tile" must match the TargetName of the OpenDetails action built above, or
			// the action has no target.
			page.Name = "Tile";
			page.Triggers = details;

			resultDictionary.Add($"{type}Tile.xaml", page);
		}
		return resultDictionary;
	}
}
