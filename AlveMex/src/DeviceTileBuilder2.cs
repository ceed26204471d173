/*
 * Builds scrollable pages of 320-pixel-wide device tiles from lists of attribute and capability
 * names, with every layout value written as a string. BuildPage turns each name into one or more
 * tiles through GetInfoBox. GetInfoBox either returns a dedicated control for four attribute names
 * or builds a generic tile: an icon, a bold name label and a status label bound to an "@Device."
 * path. The button tiles pass their buttons through CreateDataButton, CreateActionButton and
 * CreateIconButton, so each button carries an action that writes a fixed value to the bound device
 * path. GetCapabilityIcon supplies the fallback icon for the generic tile.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using AlveMex.Data;

static class DeviceTileBuilder2
{
    /// <summary>
    /// Each entry is passed as the attribute with an empty capability, so a generic tile gets its
    /// icon from GetCapabilityIcon(""), which falls to the default symbol. The array must be
    /// non-null, because the loop enumerates it directly.
    /// </summary>
    public static AlveMexContentPage BuildPage (string[] attributes)
    {
        var panel = new StackPanel ();
        // The Items list has to exist before the loop adds to it; the panel does not get one from
        // its constructor here.
        panel.Items = new List <BaseControl1> ();
        panel.VerticalAlignment = "Center";

        foreach (var att in attributes) {
            panel.Items.Add (DeviceTileBuilder2.GetInfoBox ("", att));
        }

        // The panel becomes the content of a ScrollViewer, and that viewer is the page content, so
        // a long run of tiles sits in one scrolling column.
        var page = new AlveMexContentPage () {
            Content = new ScrollViewer () {
                Content = panel
            }
        };
        return page;
    }

    /// <summary>
    /// Each name in either array is expanded by Capability.GetAttributes into attribute names, and
    /// one tile is built per pair. The name is passed as the capability, so it picks the icon, and
    /// the expanded name picks the tile kind. Tiles from attributes come first, then tiles from
    /// capabilities, in array order. A null array is skipped, so either may be null.
    /// </summary>
    public static AlveMexContentPage BuildPage (string[] attributes, string[] capabilities)
    {
        var panel = new StackPanel ();
        panel.Items = new List <BaseControl1> ();
        panel.VerticalAlignment = "Center";

        if (attributes != null) {
            foreach (var att in attributes) {
                foreach (var def in Capability.GetAttributes (att)) {
                    panel.Items.Add (DeviceTileBuilder2.GetInfoBox (att, def));
                }
            }
        }

        if (capabilities != null) {
            foreach (var cap in capabilities) {
                foreach (var def in Capability.GetAttributes (cap)) {
                    var control = DeviceTileBuilder2.GetInfoBox (cap, def);
                    // Only tiles from the capabilities array get this extra binding against
                    // "@Device.Capabilities" keyed by the capability name; tiles from the
                    // attributes array have none.
                    BindingHelper.AddBinding (control, "@Device.Capabilities", cap, true);
                    panel.Items.Add (control);
                }
            }
        }

        var page = new AlveMexContentPage () {
            Content = new ScrollViewer () {
                Content = panel
            }
        };
        return page;
    }

    /// <summary>
    /// The four attribute names checked first return dedicated controls whatever the capability is,
    /// so no icon or status label is built for them. Any other attribute gets a 320x100 grid whose
    /// row and column lists are empty, leaving one cell. Its three children are placed in that cell
    /// only by alignment: icon bottom-right, name top-left, status bottom-left.
    /// </summary>
    private static BaseControl1 GetInfoBox (string capability, string attribute)
    {
        if (attribute == "RobotCleanerMovement")
            return GetInfoBoxMovement ();

        if (attribute == "RobotCleanerPowerMode")
            return GetInfoBoxCleanerPowerMode ();

        if (attribute == "WindowShade")
            return GetInfoBoxWindowShadeControls ();

        if (attribute == "Level")
            return GetInfoBoxSlider ();

        IconElement icon;
        // "Battery" and "WeatherCondition" take their icons from TileBuilder factories, and only
        // the size is set here. Every other capability gets a monochrome font icon, for example
        // "Lock" gives FontSymbol.Lock and its string form "Lock".
        if (capability == "Battery") {
            icon = TileBuilder.CreateBatteryIcon ();
            icon.IconSize = "24";
        } else if (capability == "WeatherCondition") {
            icon = TileBuilder.CreateWeatherIcon ();
            icon.IconSize = "24";
        } else {
            icon = new IconElement () {
                Icon = GetCapabilityIcon (capability).ToString (),
                IconSize = "24",
                ShowAsMonochrome = "True"
            };
        }
        // These settings come after the branch so they apply to whichever of the three icon
        // sources was chosen.
        icon.Margin = "15,15,15,15";
        icon.VerticalAlignment = "Bottom";
        icon.HorizontalAlignment = "Right";

        var statusLabel = new Label ();
        statusLabel.FontSize = "15";
        statusLabel.Margin = "15,15,15,15";
        statusLabel.HorizontalAlignment = "Left";
        statusLabel.VerticalAlignment = "Bottom";

        // For these event-style attributes the status shows the value together with the last
        // event. For "Motion" the label combines "@Device.Motion" and "@Device.LastMotion" as
        // "value (last)". The leading "{}" is the XAML escape that lets a format string start with
        // a brace.
        switch (attribute) {
        case "Acceleration":
        case "Binary":
        case "CarbonMonoxide":
        case "Contact":
        case "Motion":
        case "Occupancy":
        case "Presence":
        case "Sound":
        case "Smoke":
        case "TemperatureAlarm":
        case "Water":
            // The second path is the attribute name with "Last" in front, so each listed attribute
            // relies on a matching Last-prefixed device property.
            string lastEvent = "Last" + attribute;
            
            statusLabel.MultiBindingText = BindingHelper.Bind (
                "{}{0} ({1})", 
                new string[] {
                    "@Device." + attribute, 
                    "@Device." + lastEvent
                });
            
            // Adds a binding keyed on the last-event path with an empty value and a false flag.
            // Its setter, when applied, replaces the combined text with the bare attribute
            // binding.
            BindingHelper.AddBinding (
                statusLabel,
            	"@Device." + lastEvent,
                "",
                false,
                new Setter () {
                    Property = "Text",
                    Value = BindingHelper.Bind ("@Device." + attribute)
                });
            break;

        // Same pattern as the event attributes, but it joins "@Device.Wind" and
        // "@Device.WindDirection" with a single space and no parentheses.
        case "Wind":
            statusLabel.MultiBindingText = BindingHelper.Bind (
                "{}{0} {1}", 
                new string[] {
                    "@Device.Wind", 
                    "@Device.WindDirection"
                });
            
            // The setter reverts the text to the wind value alone, keyed on the direction path
            // with an empty value.
            BindingHelper.AddBinding (
                statusLabel,
            	"@Device.WindDirection",
                "",
                false,
                new Setter () {
                    Property = "Text",
                    Value = BindingHelper.Bind ("@Device.Wind")
                });
            break;

        default:
            // Any other attribute shows its device value straight from "@Device." plus the
            // attribute name, with no formatting.
            statusLabel.Text = BindingHelper.Bind ("@Device." + attribute);
            break;
        }

        var labelCapability = new Label ();
        labelCapability.FontSize = "15";
        labelCapability.FontWeight = "Bold";
        // The label shows the raw attribute name, not a display name.
        labelCapability.Text = attribute;
        labelCapability.Margin = "15,15,15,15";
        labelCapability.HorizontalAlignment = "Left";
        labelCapability.VerticalAlignment = "Top";

        var control2 = new Grid ();
        control2.Items = new List<BaseControl1> ();
        control2.HorizontalAlignment = "Center";
        control2.VerticalAlignment = "Center";
        control2.Height = "100";
        control2.Width = "320";
        control2.Margin = "3,3,3,3";
        // The background is a theme static resource rather than a fixed colour, and every tile
        // kind in this class uses the same key.
        control2.Background = ThemeResourceHelper.ToStaticResource ("TileBackgroundBrush");
        control2.RowDefinitions = new List<RowDefinition> ();
        control2.ColumnDefinitions = new List<ColumnDefinition> ();
        control2.Items.Add (icon);
        control2.Items.Add (labelCapability);
        control2.Items.Add (statusLabel);

        return control2;
    }

    /// <summary>
    /// Formats with the invariant culture so the decimal separator is always a period. Margins are
    /// comma-separated, so a comma-decimal culture would turn 25.6 into "25,6" and shift every
    /// following margin part.
    /// </summary>
    private static string DecimalFormat (double d)
    {
        return d.ToString (CultureInfo.InvariantCulture);
    }

    private static BaseControl1 GetInfoBoxCleanerPowerMode ()
    {
        var control1 = new GridView ();
        control1.FontSize = "14";
        control1.Margin = "0,49,0,15";
        control1.HorizontalAlignment = "Center";
        control1.VerticalAlignment = "Bottom";
        // SelectedValue and ItemsSource are both bound, so selection depends on the current mode
        // being one of the supported values.
        control1.SelectedValue = BindingHelper.Bind ("@Device.RobotCleanerPowerMode");
        control1.ItemsSource = BindingHelper.Bind ("@Device.SupportedRobotCleanerPowerModes");
        control1.ItemWidth = "95";
        control1.ItemHeight = "35";
        control1.HorizontalSpacing = "4";
        control1.VerticalSpacing = "4";
        control1.HorizontalContentAlignment = "Center";
        control1.VerticalContentAlignment = "Center";
        control1.ItemBackground = ThemeResourceHelper.ToStaticResource ("ForegroundBrush2");
        control1.SelectedItemBackground = ThemeResourceHelper.ToStaticResource ("ForegroundBrush");
        control1.SelectedItemForeground = ThemeResourceHelper.ToStaticResource ("BackgroundBrush");

        var label = new Label ();
        label.FontSize = "15";
        label.FontWeight = "Bold";
        label.Text = "Mode";
        label.Margin = "15,15,15,15";
        label.HorizontalAlignment = "Left";
        label.VerticalAlignment = "Top";

        var baseControl = new Grid ();
        baseControl.Items = new List<BaseControl1> ();
        baseControl.HorizontalAlignment = "Center";
        baseControl.VerticalAlignment = "Center";
        baseControl.Width = "320";
        baseControl.Margin = "3,3,3,3";
        baseControl.Background = ThemeResourceHelper.ToStaticResource ("TileBackgroundBrush");
        baseControl.RowDefinitions = new List<RowDefinition> ();
        baseControl.ColumnDefinitions = new List<ColumnDefinition> ();
        baseControl.Items.Add (label);
        baseControl.Items.Add (control1);
        return baseControl;
    }

    private static BaseControl1 GetInfoBoxSlider ()
    {
        var control1 = new Slider ();
        control1.Margin = "15,0,15,9";
        control1.VerticalAlignment = "Bottom";
        control1.Value = BindingHelper.Bind ("@Device.Level");
        control1.Foreground = ThemeResourceHelper.ToStaticResource ("ForegroundBrush");
        control1.Minimum = "0";
        control1.Maximum = "100";
        // The name is the target of label2's element binding below; renaming it breaks the
        // percentage readout.
        control1.Name = "LevelSlider";

        var label = new Label ();
        label.FontSize = "15";
        label.FontWeight = "Bold";
        label.Text = "Level";
        label.Margin = "15,15,15,15";
        label.HorizontalAlignment = "Left";
        label.VerticalAlignment = "Top";

        var stackPanel = new StackPanel ();
        stackPanel.Margin = "15,15,15,15";
        stackPanel.HorizontalAlignment = "Right";
        stackPanel.VerticalAlignment = "Top";
        stackPanel.Items = new List<BaseControl1> ();
        stackPanel.Orientation = "Horizontal";
        var label2 = new Label () {
            FontSize = "15",
            Text = BindingHelper.Bind ("LevelSlider", "Value")
        };
        var label3 = new Label () {
            FontSize = "15",
            Text = "%"
        };
        stackPanel.Items.Add (label2);
        stackPanel.Items.Add (label3);

        var baseControl = new Grid ();
        baseControl.Items = new List<BaseControl1> ();
        baseControl.HorizontalAlignment = "Center";
        baseControl.VerticalAlignment = "Center";
        baseControl.Height = "100";
        baseControl.Width = "320";
        baseControl.Margin = "3,3,3,3";
        baseControl.Background = ThemeResourceHelper.ToStaticResource ("TileBackgroundBrush");
        baseControl.RowDefinitions = new List<RowDefinition> ();
        baseControl.ColumnDefinitions = new List<ColumnDefinition> ();
        baseControl.Items.Add (label);
        baseControl.Items.Add (stackPanel);
        baseControl.Items.Add (control1);
        return baseControl;
    }


    private static BaseControl1 GetInfoBoxWindowShadeControls ()
    {
        string binding = "@Device.WindowShade";
        int width = 320;
        int count = 3;
        // Spreads the three buttons evenly: (320 - 3*48) / 4 = 44, so the left margins are 44,
        // 2*44+48 = 136 and 3*44+96 = 228. The last button ends at 276, leaving 44 on the right.
        var spacing = Math.Round (((double)width - count * 48) / (count + 1), 1);
        
        var baseControl = new Grid ();
        baseControl.Items = new List<BaseControl1> ();
        baseControl.HorizontalAlignment = "Center";
        baseControl.VerticalAlignment = "Center";
        baseControl.Height = "110";
        baseControl.Width = width.ToString ();
        baseControl.Margin = "3,3,3,3";
        baseControl.Background = ThemeResourceHelper.ToStaticResource ("TileBackgroundBrush");
        baseControl.RowDefinitions = new List<RowDefinition> ();
        baseControl.ColumnDefinitions = new List<ColumnDefinition> ();

        var stripButtonControl_Close = CreateDataButton (FontSymbol.CloseGray, binding, "Closed", null);
        stripButtonControl_Close.HorizontalAlignment = "Left";
        stripButtonControl_Close.VerticalAlignment = "Top";
        // All buttons share column 0 and left alignment, so only the left margin positions them.
        stripButtonControl_Close.Column = 0;
        stripButtonControl_Close.Margin = DecimalFormat (1 * spacing) + ",15,0,0";
        stripButtonControl_Close.Background = ThemeResourceHelper.ToStaticResource ("ForegroundBrush2");
        // A corner radius of half the 48-pixel size makes the button a circle.
        stripButtonControl_Close.CornerRadius = "24";
        baseControl.Items.Add (stripButtonControl_Close);

        var stripButtonControl_Stop = CreateDataButton (FontSymbol.Stop, binding, "Stop", null);
        stripButtonControl_Stop.HorizontalAlignment = "Left";
        stripButtonControl_Stop.VerticalAlignment = "Top";
        stripButtonControl_Stop.Column = 0;
        stripButtonControl_Stop.Margin = DecimalFormat (2 * spacing + 1 * 48) + ",15,0,0";
        stripButtonControl_Stop.Background = ThemeResourceHelper.ToStaticResource ("ForegroundBrush2");
        stripButtonControl_Stop.CornerRadius = "24";
        baseControl.Items.Add (stripButtonControl_Stop);

        var stripButtonControl_Open = CreateDataButton (FontSymbol.OpenWhite, binding, "Open", null);
        stripButtonControl_Open.HorizontalAlignment = "Left";
        stripButtonControl_Open.VerticalAlignment = "Top";
        stripButtonControl_Open.Column = 0;
        stripButtonControl_Open.Margin = DecimalFormat (3 * spacing + 2 * 48) + ",15,0,0";
        stripButtonControl_Open.Background = ThemeResourceHelper.ToStaticResource ("ForegroundBrush2");
        stripButtonControl_Open.CornerRadius = "24";
        baseControl.Items.Add (stripButtonControl_Open);

        var label = new Label ();
        label.FontSize = "15";
        label.Margin = "0,15,0,15";
        label.HorizontalAlignment = "Center";
        label.VerticalAlignment = "Bottom";
        // The label shows the same device value that the three buttons write.
        label.Text = BindingHelper.Bind (binding);
        baseControl.Items.Add (label);

        return baseControl;
    }

    private static BaseControl1 GetInfoBoxMovement ()
    {
        string binding = "@Device.RobotCleanerMovement";
        int width = 320;
        int count = 4;
        // With four buttons, (320 - 4*48) / 5 = 25.6, so the left margins are 25.6, 99.2, 172.8
        // and 246.4. The last button ends at 294.4, leaving 25.6 on the right.
        var spacing = Math.Round (((double)width - count * 48) / (count + 1), 1);

        var label = new Label ();
        label.FontSize = "15";
        label.Margin = "0,15,0,15";
        label.HorizontalAlignment = "Center";
        label.VerticalAlignment = "Bottom";
        label.Text = BindingHelper.Bind (binding);

        var baseControl = new Grid ();
        baseControl.Items = new List<BaseControl1> ();
        baseControl.HorizontalAlignment = "Center";
        baseControl.VerticalAlignment = "Center";
        baseControl.Height = "110";
        baseControl.Width = width.ToString ();
        baseControl.Margin = "3,3,3,3";
        baseControl.Background = ThemeResourceHelper.ToStaticResource ("TileBackgroundBrush");
        baseControl.RowDefinitions = new List<RowDefinition> ();
        baseControl.ColumnDefinitions = new List<ColumnDefinition> ();

        var stripButtonControl_Cleaning = CreateDataButton (FontSymbol.Play, binding, "Cleaning", null);
        stripButtonControl_Cleaning.HorizontalAlignment = "Left";
        stripButtonControl_Cleaning.VerticalAlignment = "Top";
        stripButtonControl_Cleaning.Column = 0;
        // DecimalFormat keeps the fractional spacing as "25.6" in the margin string whatever the
        // current culture is.
        stripButtonControl_Cleaning.Margin = DecimalFormat (1 * spacing) + ",15,0,0";
        stripButtonControl_Cleaning.Background = ThemeResourceHelper.ToStaticResource ("ForegroundBrush2");
        stripButtonControl_Cleaning.CornerRadius = "24";
        baseControl.Items.Add (stripButtonControl_Cleaning);

        var stripButtonControl_Pause = CreateDataButton (FontSymbol.Pause, binding, "Pause", null);
        stripButtonControl_Pause.HorizontalAlignment = "Left";
        stripButtonControl_Pause.VerticalAlignment = "Top";
        stripButtonControl_Pause.Column = 0;
        stripButtonControl_Pause.Margin = DecimalFormat (2 * spacing + 1 * 48) + ",15,0,0";
        stripButtonControl_Pause.Background = ThemeResourceHelper.ToStaticResource ("ForegroundBrush2");
        stripButtonControl_Pause.CornerRadius = "24";
        baseControl.Items.Add (stripButtonControl_Pause);

        var stripButtonControl_Idle = CreateDataButton (FontSymbol.Stop, binding, "Idle", null);
        stripButtonControl_Idle.HorizontalAlignment = "Left";
        stripButtonControl_Idle.VerticalAlignment = "Top";
        stripButtonControl_Idle.Column = 0;
        stripButtonControl_Idle.Margin = DecimalFormat (3 * spacing + 2 * 48) + ",15,0,0";
        stripButtonControl_Idle.Background = ThemeResourceHelper.ToStaticResource ("ForegroundBrush2");
        stripButtonControl_Idle.CornerRadius = "24";
        baseControl.Items.Add (stripButtonControl_Idle);

        var stripButtonControl_Homing = CreateDataButton (FontSymbol.Home, binding, "Homing", null);
        stripButtonControl_Homing.HorizontalAlignment = "Left";
        stripButtonControl_Homing.VerticalAlignment = "Top";
        stripButtonControl_Homing.Column = 0;
        stripButtonControl_Homing.Margin = DecimalFormat (4 * spacing + 3 * 48) + ",15,0,0";
        stripButtonControl_Homing.Background = ThemeResourceHelper.ToStaticResource ("ForegroundBrush2");
        stripButtonControl_Homing.CornerRadius = "24";
        baseControl.Items.Add (stripButtonControl_Homing);

        // The label is created first but added last, after the four buttons.
        baseControl.Items.Add (label);

        return baseControl;
    }


    /// <summary>
    /// Wraps the binding path with BindingHelper.Bind and builds a DataAction carrying the fixed
    /// value and operator. The tiles here always pass a null operator.
    /// </summary>
    public static Button CreateDataButton (FontSymbol icon, string binding, string value, string oper)
    {
        return CreateActionButton (
            icon, 
            new DataAction () {
                Binding = BindingHelper.Bind (binding),
                Value = value,
                Operator = oper
            });
    }

    /// <summary>
    /// With a null action the button is returned with no Clicked action attached.
    /// </summary>
    public static Button CreateActionButton (FontSymbol icon, ActionBase action)
    {
        var control = DeviceTileBuilder2.CreateIconButton (icon);
        if (action != null)
            BindingHelper.AddAction (control, "Clicked", action);
        return control;
    }

    /// <summary>
    /// Every button is a 48x48 square with a 20-size icon given by the symbol's name. The spacing
    /// calculations above assume this 48-pixel width.
    /// </summary>
    public static Button CreateIconButton (FontSymbol icon)
    {
        var control = new Button () {
            Icon = icon.ToString (),
            IconSize = "20",
            Height = "48",
            Width = "48"
        };
        return control;
    }

    /// <summary>
    /// Maps a capability name to a font symbol. Unmatched names, including an empty string and
    /// null, fall to the default MotionSensor symbol. Many sensor cases return that same symbol
    /// explicitly.
    /// </summary>
    public static FontSymbol GetCapabilityIcon (string capability)
    {
        switch (capability) {
        case "AccelerationSensor":
            return FontSymbol.MotionSensor;

        case "AirQualitySensor":
            return FontSymbol.MotionSensor;

        case "Alarm":
            return FontSymbol.AlarmWarning;

        case "AudioMute":
            return FontSymbol.SoundOffOn;

        // All five audio level and mode capabilities share the seek-bar symbol.
        case "AudioBass":
        case "AudioSoundMode":
        case "AudioTreble":
        case "AudioVolume":
        case "AudioVolumeDecibel":
            return FontSymbol.Seekbar;

        case "AudioTrackData":
            return FontSymbol.SoundRectOn;

        case "Battery":
            return FontSymbol.Battery;
            
        case "BinarySensor":
            return FontSymbol.MotionSensor;

        case "ColorControl":
            return FontSymbol.Palette;

        case "ColorTemperature":
            return FontSymbol.Temperature;

        case "ContactSensor":
            return FontSymbol.MotionSensor;

        case "CarbonDioxideMeasurement":
            return FontSymbol.MotionSensor;

        case "CarbonMonoxideDetector":
        case "CarbonMonoxideMeasurement":
            return FontSymbol.MotionSensor;

        case "CurrentMeasurement":
            return FontSymbol.PlugIn;

        case "DoorControl":
            return FontSymbol.Home;

        case "EnergyMeter":
            return FontSymbol.PlugIn;

        case "Events":
            return FontSymbol.NotificationRect;

        case "FanSpeed":
            return FontSymbol.PlugIn;

        case "LocationMode":
            return FontSymbol.Home;

        case "IlluminanceMeasurement":
            return FontSymbol.Brightness;

        case "Location":
            return FontSymbol.HomeOn;

        case "Lock":
            return FontSymbol.Lock;

        case "MediaControl":
            return FontSymbol.TrackNext;

        case "MediaInputSource":
            return FontSymbol.InputOn;

        case "MediaPlayback":
            return FontSymbol.Play;

        case "MediaPlaybackQueue":
            return FontSymbol.NotificationRect;

        case "MediaPlaybackRepeat":
            return FontSymbol.Repeat2;

        case "MediaPlaybackShuffle":
            return FontSymbol.Shuffle;

        case "MediaPlaybackTime":
            return FontSymbol.InputOn;

        case "MediaBrowser":
            return FontSymbol.InputOn;

        case "MotionSensor":
            return FontSymbol.DirectionsRunSolid;

        case "PowerMeter":
            return FontSymbol.PlugIn;

        case "PowerSource":
            return FontSymbol.Power;

        case "PresenceSensor":
        case "OccupancySensor":
            return FontSymbol.DirectionsRunSolid;

        case "PressureMeasurement":
            return FontSymbol.PlugIn;

        case "RelativeHumidityMeasurement":
            return FontSymbol.Drop;

        case "RobotCleanerMovement":
            return FontSymbol.Robot;

        case "RobotCleanerPowerMode":
            return FontSymbol.Cleaner;

        case "Scene":
            return FontSymbol.LightOnFolder;

        case "SecuritySystem":
            return FontSymbol.SecuritySystem;

        case "SignalStrength":
            return FontSymbol.WifiOn;

        case "SmokeDetector":
            return FontSymbol.Smoke;

        case "SoundSensor":
            return FontSymbol.MotionSensor;

        case "SoundMeasurement":
            return FontSymbol.MotionSensor;

        case "Switch":
            return FontSymbol.PowerOff;

        case "SwitchLevel":
            return FontSymbol.PowerOff;

        case "TemperatureAlarm":
        case "TemperatureMeasurement":
            return FontSymbol.Temperature;

        case "ThermostatCoolingSetpoint":
            return FontSymbol.Temperature;

        case "ThermostatFanMode":
            return FontSymbol.Temperature;

        case "ThermostatHeatingSetpoint":
            return FontSymbol.Temperature;

        case "ThermostatMode":
            return FontSymbol.Temperature;

        case "ThermostatOperatingState":
            return FontSymbol.Temperature;

        case "TvChannel":
            return FontSymbol.TvIcon;

        case "Valve":
            return FontSymbol.Drop;

        case "VideoStream":
            return FontSymbol.VideoCall;

        case "VoltageMeasurement":
            return FontSymbol.PlugIn;

        case "WaterSensor":
            return FontSymbol.Drop;

        case "WindowShade":
            return FontSymbol.WindowShade;

        case "WindMeasurement":
            return FontSymbol.Windy;

        case "WindDirectionMeasurement":
            return FontSymbol.Windy;

        case "WindGustMeasurement":
            return FontSymbol.Windy;

        case "TemperatureRange":
            return FontSymbol.Temperature;

        case "PrecipitationLevelMeasurement":
            return FontSymbol.Drop;

        case "PrecipitationRateMeasurement":
            return FontSymbol.Drop;

        case "ThermostatHold":
            return FontSymbol.Temperature;

        // This branch also handles the empty capability passed by the single-array BuildPage.
        default:
            return FontSymbol.MotionSensor;
        }
    }
}
