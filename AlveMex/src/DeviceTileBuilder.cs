/*
 * Builds a tile page and usually a details page for every value of DeviceTypeEnum, and returns
 * them all in one dictionary keyed by names such as "LightTile.xaml" and "LightDetails.xaml".
 * BuildDevicePages registers brushes, then handles each type in a switch. The switch fills a set
 * of local parts: title, state element, content, icon list, state trigger, extra conditions, tile
 * triggers and details page. Those parts are then handed to TileCreator.CreateTilePage.
 * HasBatteryIndicator decides the battery icon before the switch, and the code after it decides
 * whether a tile click opens the details page. ApplyThemeColor is a separate static step that
 * edits the shared TileBackgroundBrush resource.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

using AlveMex.App;
using AlveMex.AutoGen;
using AlveMex.AutoGen.Controllers;
using AlveMex.Data;

internal sealed class DeviceTileBuilder
{
	/// <summary>
	/// Captured once at construction; in this class it is read only when building the Cloud details
	/// page, where its negation is passed to BuildPage.
	/// </summary>
	private bool IsUniversalPage;
	/// <summary>
	/// The flag is only stored here; BuildDevicePages reads it later.
	/// </summary>
	public DeviceTileBuilder(bool isUniversalPage)
	{
		IsUniversalPage = isUniversalPage;
	}

	/// <summary>
	/// Edits the shared TileBackgroundBrush resource in place, so every element using it changes
	/// together. Worked cases: "Dark" on a tile gives #333333 at opacity 1.0, and "Dark" on the
	/// universal page gives the ThemeResource color at 0.5. "Light" or any other theme on the
	/// universal page gives the ThemeResource color at 0.9. Any theme other than "Dark" on a tile
	/// keeps the ThemeResource color at 1.0.
	/// </summary>
	public static void ApplyThemeColor(string baseTheme, bool isUniversalPage)
	{
		bool isTile = !isUniversalPage;
		// The entry must exist under this key and be a SolidColorBrush, because the as-cast gives
		// null otherwise and the assignments at the end use the result directly.
		var brush = ResourceDictionary.Current.Resources
			.Where(p => p.Key == "TileBackgroundBrush").FirstOrDefault() as SolidColorBrush;
		
		// The default is theme-resource markup held as a string, not a literal color; only a dark
		// tile replaces it with a fixed hex value.
		string color = "{ThemeResource BackgroundColor}";
		if (baseTheme == "Dark" && isTile)
			color = "#333333";

		// The tile check runs first, so a tile is fully opaque whatever the theme, and the theme
		// only matters on the universal page.
		double brushOpacity = 0.9;
		if (isTile)
			brushOpacity = 1.0;
		else if (baseTheme == "Light")
			brushOpacity = 0.9;
		else if (baseTheme == "Dark")
			brushOpacity = 0.5;

		// Color takes a string, so the ThemeResource markup and the hex value go through the same
		// property.
		brush.Color = color;
		brush.Opacity = brushOpacity;
	}

	/// <summary>
	/// Decides whether a tile starts with the battery indicator icon. Battery itself is not listed,
	/// because its own case shows a battery icon as the state element instead. Types not listed,
	/// such as Light, Switch or TV, return false.
	/// </summary>
	private bool HasBatteryIndicator(DeviceTypeEnum type)
	{
		switch (type)
		{
			case DeviceTypeEnum.Alarm:
			case DeviceTypeEnum.Camera:
			case DeviceTypeEnum.Location:
			case DeviceTypeEnum.Cloud:
			case DeviceTypeEnum.Thermostat:
			case DeviceTypeEnum.GarageDoor:
			case DeviceTypeEnum.Lock:
			case DeviceTypeEnum.EnergyMeter:
			case DeviceTypeEnum.PowerMeter:
			case DeviceTypeEnum.Voltmeter:
			case DeviceTypeEnum.Valve:
			case DeviceTypeEnum.WindowShade:
			case DeviceTypeEnum.MotionSensor:
			case DeviceTypeEnum.TemperatureSensor:
			case DeviceTypeEnum.HumiditySensor:
			case DeviceTypeEnum.PressureSensor:
			case DeviceTypeEnum.RobotCleaner:
			case DeviceTypeEnum.BinarySensor:
			case DeviceTypeEnum.GenericSensor:
			case DeviceTypeEnum.OccupancySensor:
			case DeviceTypeEnum.TemperatureAlarm:
			case DeviceTypeEnum.CarbonDioxideSensor:
			case DeviceTypeEnum.CarbonMonoxideDetector:
			case DeviceTypeEnum.SmokeDetector:
			case DeviceTypeEnum.IlluminanceSensor:
			case DeviceTypeEnum.SoundSensor:
			case DeviceTypeEnum.AccelerationSensor:
			case DeviceTypeEnum.AirQualitySensor:
			case DeviceTypeEnum.MultiSensor:
			case DeviceTypeEnum.RainGauge:
			case DeviceTypeEnum.WindGauge:
			case DeviceTypeEnum.MotionP2:
			case DeviceTypeEnum.PresenceSensor:
			case DeviceTypeEnum.ContactSensor:
			case DeviceTypeEnum.WaterSensor:
			case DeviceTypeEnum.HSStatus:
				return true;
			default:
				return false;
		}
	}
	
	/// <summary>
	/// Builds every page in one pass over DeviceTypeEnum. Each enum value yields exactly one Tile
	/// entry and at most one Details entry. Enum values without a case in the switch still get a
	/// tile, built from the null and default parts. Dictionary.Add throws on a repeated key, so the
	/// enum names must be distinct.
	/// </summary>
	public Dictionary<string, object> BuildDevicePages()
	{
		var resultDictionary = new Dictionary<string, object>();
		// Runs once, before the loop and so before the GetStaticResource lookups made by the
		// Thermostat and HSThermostatPad cases.
		AutoGenResources.RegisterBrushes();

		foreach (DeviceTypeEnum type in Enum.GetValues(typeof(DeviceTypeEnum)))
		{
			// The parts are reset on every iteration so nothing carries over from one type to the
			// next. A case sets only what it needs, and the rest reach CreateTilePage as null,
			// except the two flags, which default to true.
			PageControlBase detailsPage = null;
			List<TriggerBase> details = null;
			AlveMex.Data.Label title = null;
			BaseControl1 stateElement = null;
			MediaElement content = null;
			bool hasToggle = true, showButton = true;
			List<Condition> conditions = null;
			DataTrigger stateTrigger = null;
			DataTrigger albumArtTrigger = null;

			// Icons build up in order: the battery indicator if there is one, then icons added by
			// the case, then possibly the details button added after the switch.
			List<BaseControl1> icons = new List<BaseControl1>();

			if (this.HasBatteryIndicator(type))
				icons.Add(TileCreator.CreateBatteryIndicator());


			switch (type)
			{
				// AccelerationSensor shows the usual sensor pattern. The state trigger fires on
				// the attribute's active value, the title is bound to the same attribute, and the
				// details page is built from primary capability names plus secondary ones such as
				// Battery.
				case DeviceTypeEnum.AccelerationSensor:
					{
						stateTrigger = TileCreator.CreateDataTrigger("@Device.Acceleration", "Active", false);
						title = TileCreator.CreateBoundLabel("@Device.Acceleration");
						detailsPage = DetailsCreator.CreateDetails(new[] { "AccelerationSensor" }, new[] { "Battery" });
					}
					break;

				// This case sets no state trigger, so CreateTilePage receives null for it.
				case DeviceTypeEnum.AirQualitySensor:
					{
						title = TileCreator.CreateBoundLabel("@Device.AirQuality");
						detailsPage = DetailsCreator.CreateDetails(new[] { "AirQualitySensor" }, new[] { "CarbonDioxideMeasurement", "CarbonMonoxideMeasurement", "Battery" });
					}
					break;

				case DeviceTypeEnum.Alarm:
					{
						stateTrigger = TileCreator.CreateDataTrigger("@Device.Alarm", "Siren", false);
						title = TileCreator.CreateBoundLabel("@Device.Alarm");
						details = TileCreator.CreateBindingTriggers("@Device.Alarm", "Siren", "Off", "Siren");
						detailsPage = DetailsCreator.CreateDetails(new[] { "Alarm" }, new[] { "Battery" });
					}
					break;

				case DeviceTypeEnum.Alexa:
					{
						// Alexa has no details page, so this click trigger, which calls OpenAlexa
						// on the App target, reaches page.Triggers unchanged.
						details = TileCreator.WrapClickTrigger(new MethodAction
						{
							TargetName = "App",
							Method = "OpenAlexa"
						});
					}
					break;
				case DeviceTypeEnum.Battery:
					{
						// The battery icon serves as the state element rather than a small icon
						// and is enlarged to size 24. Its details page passes null as the
						// secondary list, where the machine cases pass an empty array.
						var statusImage = TileCreator.CreateBatteryIcon();
						statusImage.IconSize = "24";
						stateElement = statusImage;

						title = TileCreator.CreateBoundLabel("@Device.Battery");
						detailsPage = DetailsCreator.CreateDetails(new[] { "Battery" }, null);
					}
					break;

				case DeviceTypeEnum.BinarySensor:
					{
						stateTrigger = TileCreator.CreateDataTrigger("@Device.Binary", "On", false);
						title = TileCreator.CreateBoundLabel("@Device.Binary");
						icons.Add(TileCreator.CreateTemperatureLabel());
						detailsPage = DetailsCreator.CreateDetails(new[] { "BinarySensor" }, new[] { "TemperatureMeasurement", "Battery" });
					}
					break;

				case DeviceTypeEnum.Camera:
					{
						// Only whether any ArloClient is among the current device sources is
						// checked, and this builds the single Camera tile, so the choice applies
						// to that tile as a whole.
						var headers = Devices.Current.Sources;

						if (headers.OfType<ArloClient>().Any()) // the Camera is a Arlo
						{
							stateTrigger = TileCreator.CreateDataTrigger("@Device.Switch", "On", false);
							// Arlo branch: the details page is built with false, and the stream
							// becomes a preview icon that does not autoplay, topped by an off
							// overlay and a switch button.
							detailsPage = new CameraPageBuilder().BuildCameraPage(false);
							title = TileCreator.CreateBoundLabel("@Device.Switch");
							icons.Add(new AlveMex.Data.MediaElement
							{
								Background = "#00000000",
								Source = DataExtensions.CreateBinding("@Device.Stream"),
								Stretch = Stretch.UniformToFill,
								AutoPlay = "False"

							});

							icons.Add(TileCreator.CreateOffSwitchOverlay());
							icons.Add(TileCreator.CreateSwitchButton());
						}
						else
						{
							// Other cameras: the stream becomes the tile content and plays muted
							// automatically, and both flags are cleared so CreateTilePage gets no
							// toggle and no button.
							content = new AlveMex.Data.MediaElement
							{
								Name = "MediaElement",
								Source = DataExtensions.CreateBinding("@Device.Stream"),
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
							Source = DataExtensions.CreateBinding("@Device.Stream"),
							Stretch = Stretch.UniformToFill,
							AutoPlay = "True",
							IsMuted = "True",
							Background = "#00000000"
						});
						// Cloud sets both flags to their default true explicitly; its details page
						// is the only one that depends on IsUniversalPage, receiving true when the
						// builder was made with false.
						hasToggle = true;
						showButton = true;
						detailsPage = new AlveMexPageFactory().BuildPage(!IsUniversalPage);
					}
					break;
				case DeviceTypeEnum.CarbonDioxideSensor:
					{
						title = TileCreator.CreateBoundLabel("@Device.CarbonDioxide");
						icons.Add(TileCreator.CreateTemperatureLabel());
						detailsPage = DetailsCreator.CreateDetails(new[] { "CarbonDioxideMeasurement" }, new[] { "TemperatureMeasurement", "Battery" });
					}
					break;
				case DeviceTypeEnum.CarbonMonoxideDetector:
					{
						stateTrigger = TileCreator.CreateDataTrigger("@Device.CarbonMonoxide", "Detected", false);
						title = TileCreator.CreateBoundLabel("@Device.CarbonMonoxide");
						icons.Add(TileCreator.CreateTemperatureLabel());
						detailsPage = DetailsCreator.CreateDetails(new[] { "CarbonMonoxideDetector" }, new[] { "SmokeDetector", "TemperatureAlarm", "TemperatureMeasurement", "Battery" });
					}
					break;
				case DeviceTypeEnum.ContactSensor:
					{
						stateTrigger = TileCreator.CreateDataTrigger("@Device.Contact", "Open", false);
						title = TileCreator.CreateBoundLabel("@Device.Contact");
						icons.Add(TileCreator.CreateTemperatureLabel());
						detailsPage = DetailsCreator.CreateDetails(new[] { "ContactSensor" }, new[] { "TemperatureMeasurement", "Battery" });
					}
					break;
				case DeviceTypeEnum.Dimmer:
					{
						// Dimmer and Light build identical parts: a switch state trigger, toggle
						// binding triggers, the SwitchDetails page and a level label icon.
						stateTrigger = TileCreator.CreateDataTrigger("@Device.Switch", "On", false);
						title = TileCreator.CreateBoundLabel("@Device.Switch");
						details = TileCreator.CreateBindingTriggers("@Device.Switch", "On", "Off", "On");
						detailsPage = SwitchDetails.Create();
						icons.Add(TileCreator.CreateLevelLabel());
					}
					break;
				case DeviceTypeEnum.EnergyMeter:
					{
						title = TileCreator.CreateBoundLabel("@Device.Energy");
						detailsPage = DetailsCreator.CreateDetails(new[] { "EnergyMeter" }, new[] { "PowerMeter", "VoltageMeasurement", "CurrentMeasurement", "Battery" });
					}
					break;
				case DeviceTypeEnum.Fan:
					{
						stateTrigger = TileCreator.CreateDataTrigger("@Device.Switch", "On", false);
						// Fan's state trigger and binding triggers use the Switch attribute, while
						// its title shows FanSpeed.
						title = TileCreator.CreateBoundLabel("@Device.FanSpeed");
						details = TileCreator.CreateBindingTriggers("@Device.Switch", "On", "Off", "On");
						detailsPage = new FanSpeedPageFactory().CreateFanSpeedPage();
					}
					break;
				case DeviceTypeEnum.Unknown:
					{
						// Unknown gets only a title, bound to "@Device.value" in lowercase, unlike
						// the Value case's "@Device.Value"; with no details page its triggers stay
						// null.
						title = TileCreator.CreateBoundLabel("@Device.value");
					}
					break;
				case DeviceTypeEnum.GarageDoor:
					{
						// GarageDoor and Valve use the same open/closed pattern with Closed as the
						// fourth argument, each with its own details factory.
						stateTrigger = TileCreator.CreateDataTrigger("@Device.Door", "Open", false);
						title = TileCreator.CreateBoundLabel("@Device.Door");
						details = TileCreator.CreateBindingTriggers("@Device.Door", "Open", "Closed", "Closed");
						detailsPage = GarageDoorDetails.Create();
					}
					break;
				case DeviceTypeEnum.GenericSensor:
					{
						title = TileCreator.CreateBoundLabel("@Device.Sensor");
						detailsPage = DetailsCreator.CreateDetails(new[] { "GenericSensor" }, new[] { "Battery" });
					}
					break;
				case DeviceTypeEnum.HSStatus:
					{
						title = TileCreator.CreateBoundLabel("@Device.HSStatus");
						// The HS types build details from custom attribute names instead of
						// capability names. Only HSTile also gets a state trigger and binding
						// triggers, and its fourth argument is null.
						detailsPage = DetailsCreator.CreateDetailsFromCustomAttributes(new[] { "HSStatus", "HSValue", "HSLastChange" });
					}
					break;
				case DeviceTypeEnum.HSTile:
					{
						stateTrigger = TileCreator.CreateDataTrigger("@Device.HSStatus", "On", false);
						title = TileCreator.CreateBoundLabel("@Device.HSStatus");
						details = TileCreator.CreateBindingTriggers("@Device.HSStatus", "On", "Off", null);
						detailsPage = DetailsCreator.CreateDetailsFromCustomAttributes(new[] { "HSStatus", "HSValue", "HSLastChange" });
					}
					break;
				case DeviceTypeEnum.HSThermostat:
					{
						title = TileCreator.CreateBoundLabel("@Device.HSStatus");
						detailsPage = DetailsCreator.CreateDetailsFromCustomAttributes(new[] { "HSStatus", "HSValue", "HSLastChange" });
					}
					break;
				case DeviceTypeEnum.HSTilePad:
					{
						title = TileCreator.CreateBoundLabel("@Device.HSStatus");
						detailsPage = DetailsCreator.CreateDetailsFromCustomAttributes(new[] { "HSStatus", "HSValue", "HSLastChange" });
					}
					break;
				case DeviceTypeEnum.HumiditySensor:
					{
						title = TileCreator.CreateBoundLabel("@Device.Humidity");
						detailsPage = DetailsCreator.CreateDetails(new[] { "RelativeHumidityMeasurement" }, new[] { "Battery" });
					}
					break;
				case DeviceTypeEnum.Light:
					{
						stateTrigger = TileCreator.CreateDataTrigger("@Device.Switch", "On", false);
						title = TileCreator.CreateBoundLabel("@Device.Switch");
						details = TileCreator.CreateBindingTriggers("@Device.Switch", "On", "Off", "On");
						detailsPage = SwitchDetails.Create();
						icons.Add(TileCreator.CreateLevelLabel());
					}
					break;
				case DeviceTypeEnum.LocationMode:
					{
						// The mode tiles have a title and a dedicated details page but no state
						// trigger.
						title = TileCreator.CreateBoundLabel("@Device.LocationMode");
						detailsPage = new LocationModePage().CreatePage();
					}
					break;
				case DeviceTypeEnum.ThermostatMode:
					{
						title = TileCreator.CreateBoundLabel("@Device.ThermostatMode");
						detailsPage = new ThermostatModePageFactory().CreatePage();
					}
					break;
				case DeviceTypeEnum.IlluminanceSensor:
					{
						title = TileCreator.CreateBoundLabel("@Device.Illuminance");
						detailsPage = DetailsCreator.CreateDetails(new[] { "IlluminanceMeasurement" }, new[] { "Battery" });
					}
					break;
				case DeviceTypeEnum.Lock:
					{
						// Lock's active value is Unlocked, so the state trigger fires on the
						// unlocked state, not the locked one.
						stateTrigger = TileCreator.CreateDataTrigger("@Device.Lock", "Unlocked", false);
						title = TileCreator.CreateBoundLabel("@Device.Lock");
						details = TileCreator.CreateBindingTriggers("@Device.Lock", "Unlocked", "Locked", "Locked");
						detailsPage = DetailsCreator.CreateDetails(new[] { "Lock" }, new[] { "Battery" });
					}
					break;
				// TV and Receiver differ only in their title and in the flag passed to
				// SwitchDetailsFactory: false for TV, true for Receiver.
				case DeviceTypeEnum.TV:
					{
						stateTrigger = TileCreator.CreateDataTrigger("@Device.Switch", "On", false);
						title = TileCreator.CreateBoundLabel("@Device.Switch");
						icons.Add(TileCreator.CreatePowerButton());
						detailsPage = new SwitchDetailsFactory(false).CreatePage();
					}
					break;
				case DeviceTypeEnum.Location:
					{
						// Location's state trigger matches the value Home.
						stateTrigger = TileCreator.CreateDataTrigger("@Device.Location", "Home", false);
						title = TileCreator.CreateBoundLabel("@Device.Location");
						detailsPage = DetailsCreator.CreateDetails(new[] { "Location" }, new[] { "Geolocation", "Battery" });
					}
					break;
				case DeviceTypeEnum.Receiver:
					{
						stateTrigger = TileCreator.CreateDataTrigger("@Device.Switch", "On", false);
						title = TileCreator.CreateInputSourceLabel();
						icons.Add(TileCreator.CreatePowerButton());
						detailsPage = new SwitchDetailsFactory(true).CreatePage();
					}
					break;
				case DeviceTypeEnum.MediaPlayer:
					{
						// MediaPlayer passes extra conditions besides the state trigger; how they
						// combine is up to CreateTilePage.
						stateTrigger = TileCreator.CreateDataTrigger("@Device.Switch", "On", false);

						conditions = new List<Condition>();
						// The pattern ^((?!Switch).)*$ matches only if no position in the
						// capabilities string starts "Switch". For example, "Audio,Volume" matches
						// and "Switch,Audio" does not.
						conditions.Add(new Condition
						{
							Binding = DataExtensions.CreateBinding("@Device.Capabilities"),
							Value = "^((?!Switch).)*$",
							IsRegularExpression = "True"
						});
						// This second condition is a plain, non-regex match on PlaybackStatus
						// being Play.
						conditions.Add(new Condition
						{
							Binding = DataExtensions.CreateBinding("@Device.PlaybackStatus"),
							Value = "Play",
							IsRegularExpression = "False"
						});
						title = TileCreator.CreateAudioTrackLabel();
						detailsPage = new MediaPlaybackPageFactory().CreatePage();
						icons.Add(TileCreator.CreatePlaybackButton());

						// The album art is a 42 by 42 image pinned to the top left, with a margin
						// of 15 on every side.
						var image = new WebImage
						{
							Source = DataExtensions.CreateBinding("@Device.AudioTrackData.AlbumArtUri")
						};

						image.Width = "42";
						image.Height = "42";
						image.Margin = "15,15,15,15";
						image.VerticalAlignment = "Top";
						image.HorizontalAlignment = "Left";

						// .*\S.* matches any value with at least one non-whitespace character, for
						// example "x" but not "" or "   ", and a match sets IsVisible to False.
						// The trigger goes to CreateTilePage separately and is not attached to
						// this image.
						albumArtTrigger = new DataTrigger
						{
							Binding = DataExtensions.CreateBinding("@Device.AudioTrackData.AlbumArtUri"),
							Value = ".*\\S.*",
							IsRegularExpression = "True",
							Setters = new List<Setter> {
							new Setter { Property = "IsVisible", Value = "False" }
						}
						};

						icons.Add(image);
					}
					break;
				// MotionP2 falls through to MotionSensor and gets identical parts.
				case DeviceTypeEnum.MotionP2:
				case DeviceTypeEnum.MotionSensor:
					{
						stateTrigger = TileCreator.CreateDataTrigger("@Device.Motion", "Active", false);
						title = TileCreator.CreateBoundLabel("@Device.Motion");
						icons.Add(TileCreator.CreateTemperatureLabel());
						detailsPage = DetailsCreator.CreateDetails(new[] { "MotionSensor" }, new[] { "TemperatureMeasurement", "RelativeHumidityMeasurement", "IlluminanceMeasurement", "Battery" });
					}
					break;
				case DeviceTypeEnum.Plug:
					{
						stateTrigger = TileCreator.CreateDataTrigger("@Device.Switch", "On", false);
						title = TileCreator.CreateBoundLabel("@Device.Switch");
						details = TileCreator.CreateBindingTriggers("@Device.Switch", "On", "Off", "On");
						detailsPage = DetailsCreator.CreateDetails(new[] { "Switch" }, new[] { "EnergyMeter", "PowerMeter", "VoltageMeasurement", "CurrentMeasurement", "Battery" });
					}
					break;
				case DeviceTypeEnum.PowerMeter:
					{
						title = TileCreator.CreateBoundLabel("@Device.Power");
						detailsPage = DetailsCreator.CreateDetails(new[] { "PowerMeter" }, new[] { "VoltageMeasurement", "CurrentMeasurement", "Battery" });
					}
					break;
				case DeviceTypeEnum.OccupancySensor:
					{
						stateTrigger = TileCreator.CreateDataTrigger("@Device.Occupancy", "Occupied", false);
						title = TileCreator.CreateBoundLabel("@Device.Occupancy");
						icons.Add(TileCreator.CreateTemperatureLabel());
						detailsPage = DetailsCreator.CreateDetails(new[] { "OccupancySensor" }, new[] { "TemperatureMeasurement", "RelativeHumidityMeasurement", "Battery" });
					}
					break;

				case DeviceTypeEnum.PresenceSensor:
					{
						stateTrigger = TileCreator.CreateDataTrigger("@Device.Presence", "Present", false);
						title = TileCreator.CreateBoundLabel("@Device.Presence");
						icons.Add(TileCreator.CreateTemperatureLabel());
						detailsPage = DetailsCreator.CreateDetails(new[] { "PresenceSensor" }, new[] { "TemperatureMeasurement", "RelativeHumidityMeasurement", "Battery" });
					}
					break;
				case DeviceTypeEnum.PressureSensor:
					{
						title = TileCreator.CreateBoundLabel("@Device.Pressure");
						detailsPage = DetailsCreator.CreateDetails(new[] { "PressureMeasurement" }, new[] { "Battery" });
					}
					break;

				case DeviceTypeEnum.RainGauge:
					{
						// The title shows the precipitation level through the "Today: {0}" format,
						// while the rate goes into a measurement panel icon.
						title = TileCreator.CreateFormattedLabel("@Device.PrecipitationLevel", "Today: {0}");
						icons.Add(TileCreator.CreateMeasurementPanel("@Device.PrecipitationRate"));
						detailsPage = DetailsCreator.CreateDetails(new[] { "PrecipitationLevelMeasurement", "PrecipitationRateMeasurement" }, new[] { "Battery" });
					}
					break;
				case DeviceTypeEnum.RobotCleaner:
					{
						stateTrigger = TileCreator.CreateDataTrigger("@Device.RobotCleanerMovement", "Cleaning", false);
						title = TileCreator.CreateBoundLabel("@Device.RobotCleanerMovement");
						detailsPage = DetailsCreator.CreateDetails(new[] { "RobotCleanerMovement" }, new[] { "RobotCleanerPowerMode", "Battery" });
						icons.Add(TileCreator.CreateCleanerToggleButton());
					}
					break;
				case DeviceTypeEnum.Scene:
					{
						// Scene's click trigger fires a data action on the Scene binding. Because
						// a details page is also set, this non-empty list makes the code after the
						// switch add a details button rather than replace the click.
						details = TileCreator.WrapClickTrigger(new AlveMex.Data.DataAction
						{
							Binding = DataExtensions.CreateBinding("@Device.Scene")
						});
						detailsPage = new SceneDetails().CreateDetailsPage();
					}
					break;
				case DeviceTypeEnum.SecuritySystem:
					{
						title = TileCreator.CreateBoundLabel("@Device.SecuritySystemStatus");
						detailsPage = new SecurityStatusPageFactory().CreatePage();
					}
					break;
				case DeviceTypeEnum.SmokeDetector:
					{
						stateTrigger = TileCreator.CreateDataTrigger("@Device.Smoke", "Detected", false);
						title = TileCreator.CreateBoundLabel("@Device.Smoke");
						icons.Add(TileCreator.CreateTemperatureLabel());
						detailsPage = DetailsCreator.CreateDetails(new[] { "SmokeDetector" }, new[] { "CarbonMonoxideDetector", "TemperatureAlarm", "TemperatureMeasurement", "Battery" });
					}
					break;
				case DeviceTypeEnum.SoundSensor:
					{
						stateTrigger = TileCreator.CreateDataTrigger("@Device.Sound", "Detected", false);
						title = TileCreator.CreateBoundLabel("@Device.Sound");
						detailsPage = DetailsCreator.CreateDetails(new[] { "SoundSensor" }, new[] { "SoundMeasurement", "Battery" });
					}
					break;
				case DeviceTypeEnum.Switch:
					{
						// Switch sets no details page, so no Details entry is created and no
						// details button is added; its binding triggers go straight to
						// page.Triggers.
						stateTrigger = TileCreator.CreateDataTrigger("@Device.Switch", "On", false);
						title = TileCreator.CreateBoundLabel("@Device.Switch");
						details = TileCreator.CreateBindingTriggers("@Device.Switch", "On", "Off", "On");
					}
					break;
				case DeviceTypeEnum.TemperatureSensor:
					{
						title = TileCreator.CreateBoundLabel("@Device.Temperature");
						detailsPage = DetailsCreator.CreateDetails(new[] { "TemperatureMeasurement" }, new[] { "RelativeHumidityMeasurement", "Battery" });
					}
					break;
				case DeviceTypeEnum.TemperatureAlarm:
					{
						// Values written as an alternation, such as Heat|Cool, pass true as the
						// last argument, and single values pass false; Thermostat and the machine
						// cases follow the same split.
						stateTrigger = TileCreator.CreateDataTrigger("@Device.TemperatureAlarm", "Heat|Cool", true);
						title = TileCreator.CreateBoundLabel("@Device.TemperatureAlarm");
						icons.Add(TileCreator.CreateTemperatureLabel());
						detailsPage = DetailsCreator.CreateDetails(new[] { "TemperatureAlarm" }, new[] { "TemperatureMeasurement", "Battery" });
					}
					break;
				case DeviceTypeEnum.Thermostat:
					{
						stateTrigger = TileCreator.CreateDataTrigger("@Device.ThermostatOperatingState", "Cooling|Heating", true);
						title = TileCreator.CreateThermostatLabel();

						// A round temperature badge: a 42 by 42 button with corner radius 21, half
						// its size, drawn in ForegroundBrush with BackgroundBrush text.
						stateElement = new AlveMex.Data.Button
						{
							Text = DataExtensions.CreateBinding("@Device.Temperature.Value"),
							CornerRadius = "21",
							FontSize = "16",
							Background = AutoGenResources.GetStaticResource("ForegroundBrush"),
							Foreground = AutoGenResources.GetStaticResource("BackgroundBrush")
						};
						stateElement.Width = "42";
						stateElement.Height = "42";

						// Both setters reuse stateTrigger, so while the state is Cooling or
						// Heating the badge turns white with an AccentBrush foreground.
						// stateTrigger must therefore be assigned before these calls.
						DataExtensions.AddDataTrigger(stateElement, stateTrigger, new Setter
						{
							Property = "Background",
							Value = TileCreator.WhiteColorHex()
						});
						DataExtensions.AddDataTrigger(stateElement, stateTrigger, new Setter
						{
							Property = "Foreground",
							Value = AutoGenResources.GetStaticResource("AccentBrush")
						});
						// Set to False, as a string like the other properties, so the badge itself
						// does not take pointer input.
						stateElement.IsHitTestVisible = "False";
						detailsPage = new ThermostatsController().CreateDetailsPage();
					}
					break;
				case DeviceTypeEnum.HSThermostatPad:
					{
						// HSThermostatPad uses the same badge as Thermostat, but its trigger is
						// Switch being On and its details page is built from capability names.
						stateTrigger = TileCreator.CreateDataTrigger("@Device.Switch", "On", false);
						title = TileCreator.CreateBoundLabel("@Device.Switch");
						details = TileCreator.CreateBindingTriggers("@Device.Switch", "On", "Off", "On");
						detailsPage = DetailsCreator.CreateDetails(new[] { "Switch", "TemperatureMeasurement" }, new[] { "RelativeHumidityMeasurement", "EnergyMeter", "PowerMeter", "VoltageMeasurement", "CurrentMeasurement", "ContactSensor", "Battery" });
						stateElement = new AlveMex.Data.Button
						{
							Text = DataExtensions.CreateBinding("@Device.Temperature.Value"),
							CornerRadius = "21",
							FontSize = "16",
							Background = AutoGenResources.GetStaticResource("ForegroundBrush"),
							Foreground = AutoGenResources.GetStaticResource("BackgroundBrush")
						};
						stateElement.Width = "42";
						stateElement.Height = "42";

						DataExtensions.AddDataTrigger(stateElement, stateTrigger, new Setter
						{
							Property = "Background",
							Value = TileCreator.WhiteColorHex()
						});
						DataExtensions.AddDataTrigger(stateElement, stateTrigger, new Setter
						{
							Property = "Foreground",
							Value = AutoGenResources.GetStaticResource("AccentBrush")
						});
						stateElement.IsHitTestVisible = "False";
					}
					break;
				case DeviceTypeEnum.Valve:
					{
						stateTrigger = TileCreator.CreateDataTrigger("@Device.Valve", "Open", false);
						title = TileCreator.CreateBoundLabel("@Device.Valve");
						details = TileCreator.CreateBindingTriggers("@Device.Valve", "Open", "Closed", "Closed");
						detailsPage = ValveDetails.Create();
					}
					break;
				case DeviceTypeEnum.Value:
					{
						title = TileCreator.CreateBoundLabel("@Device.Value");
						// Value has no details page, so these prompt triggers are the tile's only
						// triggers.
						details = TileCreator.CreatePromptTriggers();

					}
					break;
				case DeviceTypeEnum.Voltmeter:
					{
						title = TileCreator.CreateBoundLabel("@Device.Voltage");
						detailsPage = DetailsCreator.CreateDetails(new[] { "VoltageMeasurement" }, new[] { "CurrentMeasurement", "Battery" });
					}
					break;
				case DeviceTypeEnum.WaterSensor:
					{
						stateTrigger = TileCreator.CreateDataTrigger("@Device.Water", "Wet", false);
						title = TileCreator.CreateBoundLabel("@Device.Water");
						icons.Add(TileCreator.CreateTemperatureLabel());
						detailsPage = DetailsCreator.CreateDetails(new[] { "WaterSensor" }, new[] { "TemperatureMeasurement", "Battery" });
					}
					break;

				case DeviceTypeEnum.Weather:
					{
						// Weather uses a weather icon as the state element and puts the
						// temperature in a value label icon.
						stateElement = TileCreator.CreateWeatherIcon();
						title = TileCreator.CreateBoundLabel("@Device.Weather");
						icons.Add(TileCreator.CreateValueLabel("@Device.Temperature"));
						detailsPage = DetailsCreator.CreateDetails(new[] { "WeatherCondition", "TemperatureMeasurement" }, new[] { "RelativeHumidityMeasurement", "WindMeasurement", "PressureMeasurement", "CarbonDioxideMeasurement", "SoundMeasurement", "TemperatureRange", "UltravioletIndex", "Battery" });
					}
					break;
				case DeviceTypeEnum.WindGauge:
					{
						title = TileCreator.CreateFormattedLabel("@Device.WindDirection", "Direction: {0}");
						icons.Add(TileCreator.CreateMeasurementPanel("@Device.Wind"));
						detailsPage = DetailsCreator.CreateDetails(new[] { "WindMeasurement", "WindDirectionMeasurement" }, new[] { "WindGustMeasurement", "Battery" });
					}
					break;
				case DeviceTypeEnum.MultiSensor:
					{
						// MultiSensor puts humidity in the formatted title and temperature in a
						// value label icon.
						title = TileCreator.CreateFormattedLabel("@Device.Humidity", "Humidity: {0}");
						icons.Add(TileCreator.CreateValueLabel("@Device.Temperature"));
						detailsPage = DetailsCreator.CreateDetails(new[] { "TemperatureMeasurement", "RelativeHumidityMeasurement" }, new[] { "WindMeasurement", "PressureMeasurement", "CarbonDioxideMeasurement", "SoundMeasurement", "TemperatureRange", "UltravioletIndex", "Battery" });
					}
					break;
				case DeviceTypeEnum.WindowShade:
					{
						// Both shade buttons are added as icons; no state trigger is set, so the
						// tile's state comes only from the shade state label.
						icons.Add(TileCreator.CreateShadeOpenButton());
						icons.Add(TileCreator.CreateShadeClosedButton());
						detailsPage = DetailsCreator.CreateDetails(new[] { "WindowShade" }, new[] { "SwitchLevel", "Battery" });
						title = TileCreator.CreateShadeStateLabel();
					}
					break;

				case DeviceTypeEnum.Dryer:
					{
						// Dryer, Washer and Dishwasher differ only in the operating-state
						// capability name, and they pass an empty secondary list rather than null.
						stateTrigger = TileCreator.CreateDataTrigger("@Device.MachineState", "Run|Pause", true);
						title = TileCreator.CreateMachineStateLabel();
						detailsPage = DetailsCreator.CreateDetails(new[] { "DryerOperatingState" }, new string[0]);
					}
					break;
				case DeviceTypeEnum.Washer:
					{
						stateTrigger = TileCreator.CreateDataTrigger("@Device.MachineState", "Run|Pause", true);
						title = TileCreator.CreateMachineStateLabel();
						detailsPage = DetailsCreator.CreateDetails(new[] { "WasherOperatingState" }, new string[0]);
					}
					break;
				case DeviceTypeEnum.Dishwasher:
					{
						stateTrigger = TileCreator.CreateDataTrigger("@Device.MachineState", "Run|Pause", true);
						title = TileCreator.CreateMachineStateLabel();
						detailsPage = DetailsCreator.CreateDetails(new[] { "DishwasherOperatingState" }, new string[0]);
					}
					break;
				case DeviceTypeEnum.Oven:
					{
						// Oven shows remaining time as its title and has no state trigger.
						title = TileCreator.CreateRemainingTimeLabel();
						detailsPage = DetailsCreator.CreateDetails(new[] { "OvenOperatingState" }, new string[0]);
					}
					break;
			}

			// The page is stored under "{type}Details.xaml", for example LightDetails.xaml. Types
			// without a details page get no Details entry and keep whatever triggers their case
			// set.
			if (detailsPage != null)
			{
				resultDictionary.Add($"{type}Details.xaml", detailsPage);

				// If the case already set tile triggers, as Light, Lock or Scene do, the tile
				// keeps them and a details button is added so the page stays reachable. Otherwise
				// a click on the tile calls OpenDetails on the Tile target.
				if (details != null && details.Count > 0)
					icons.Add(TileCreator.CreateDetailsButton());
				else
					details = TileCreator.WrapClickTrigger(new MethodAction
					{
						TargetName = "Tile",
						Method = "OpenDetails"
					});
			}

			// All parts go to CreateTilePage together; the name Tile, set next, matches the
			// TargetName used by the OpenDetails action.
			var page = TileCreator.CreateTilePage(title, stateElement, content, icons, stateTrigger, conditions, hasToggle, showButton, albumArtTrigger);
			page.Name = "Tile";
			// This stays null only for types with neither a details page nor triggers set by their
			// case, such as Unknown.
			page.Triggers = details;

			// The tile key uses the enum name the same way, for example ThermostatTile.xaml.
			resultDictionary.Add($"{type}Tile.xaml", page);
		}
		// Both kinds of page come back mixed in one dictionary, told apart only by the Tile or
		// Details suffix of the key.
		return resultDictionary;
	}
}
