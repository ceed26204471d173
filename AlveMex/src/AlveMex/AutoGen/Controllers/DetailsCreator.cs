/*
 * Builds device detail pages out of tiles, one tile per device attribute. Both public page
 * builders wrap a vertically centered StackPanel in a ScrollViewer inside an AlveMexContentPage,
 * and they fill the panel by calling CreateAttributeView for each attribute. CreateAttributeView
 * hands four attribute names to dedicated control tiles. Every other attribute gets a 320-wide
 * grid holding an icon, a bold name label and a value label bound to a "@Device." path. The
 * CreateIconButton overloads chain together to make the 48-pixel round buttons those tiles use,
 * and GetIcon maps capability names to glyphs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using AlveMex.Data;
using AlveMex.AutoGen;
using AlveMex.AutoGen.Controllers;
namespace AlveMex.AutoGen.Controllers{internal static class DetailsCreator {
 /// <summary>
 /// Every attribute is passed with an empty capability, so the icon comes from GetIcon's default
 /// branch unless the attribute matches one of the four special views. A null array throws when the
 /// foreach starts.
 /// </summary>
 public static AlveMexContentPage CreateDetailsFromCustomAttributes (string[] attributes) {
 var stackPanel = new StackPanel ();
 stackPanel.Items=new List<BaseControl1>();
stackPanel.VerticalAlignment="Center";
foreach(var attribute in attributes) {
stackPanel.Items.Add(CreateAttributeView("", attribute));}
var contentPage = new AlveMexContentPage ();
// The scroll viewer holds the whole tile list, so a page with many attributes still fits on
// screen.
contentPage.Content=new ScrollViewer () {Content = stackPanel};

return contentPage;
}
/// <summary>
/// Either array may be null, and a null array is skipped. Always-visible tiles are added first and
/// conditional ones after, each in array order, with every capability expanded into the attributes
/// Capability.GetAttributes returns for it.
/// </summary>
public static AlveMexContentPage CreateDetails (string[] alwaysVisibleCapabilities, string[] conditionalCapabilities) {
 var stackPanel = new StackPanel ();
 stackPanel.Items=new List<BaseControl1>();
stackPanel.VerticalAlignment="Center";
if(alwaysVisibleCapabilities != null) {
foreach(var capability in alwaysVisibleCapabilities) {
var attributes = Capability.GetAttributes (capability);
foreach (var attribute in attributes) {
stackPanel.Items.Add(CreateAttributeView(capability, attribute));}
}
}
if(conditionalCapabilities != null) {
foreach(var capability in conditionalCapabilities) {
var attributes = Capability.GetAttributes (capability);
foreach (var attribute in attributes) {
var view = CreateAttributeView (capability, attribute);
// Only conditional tiles get this: their visibility is tied to the "@Device.Capabilities" value
// for this capability name, with true as the last argument. How the match is tested lives in
// DataExtensions.
DataExtensions.SetVisibility (view, "@Device.Capabilities", capability, true);
stackPanel.Items.Add(view);}
}
}
var contentPage = new AlveMexContentPage ();
contentPage.Content=new ScrollViewer () {Content = stackPanel};

return contentPage;
}
/// <summary>
/// The first switch checks the attribute alone, so for example "Level" becomes the slider tile no
/// matter which capability it came from. Every other attribute falls through to the generic icon,
/// name and value tile below.
/// </summary>
private static BaseControl1 CreateAttributeView (string capability, string attribute) {
switch (attribute) {


case "RobotCleanerMovement":
return CreateRobotCleanerMovementView ();


case "RobotCleanerPowerMode":
return CreateRobotCleanerPowerModeView ();


case "WindowShade":
return CreateWindowShadeView ();


case "Level":
return CreateSwitchLevelView ();
}
BaseControl1 button = null;
IconElement icon;
// Battery and WeatherCondition take their icons from TileCreator. Any other capability, including
// the empty string, uses the monochrome glyph from GetIcon. All three branches set the icon size
// to "24".
switch (capability) {


case "Battery":
icon = TileCreator.CreateBatteryIcon ();
icon.IconSize="24";

break;
case "WeatherCondition":
icon = TileCreator.CreateWeatherIcon ();
icon.IconSize="24";

break;
default:
icon = new IconElement () {Icon = GetIcon (capability).ToString () ,
IconSize = "24",ShowAsMonochrome = "True",};

break;
}
// The grid gets no row or column definitions, so the three children are placed only by their
// alignments: the icon at bottom right, the name at top left and the value at bottom left.
icon.Margin="15,15,15,15";
icon.VerticalAlignment="Bottom";
icon.HorizontalAlignment="Right";



var valueLabel = new Label ();
valueLabel.FontSize="15";
valueLabel.Margin="15,15,15,15";
valueLabel.HorizontalAlignment="Left";
valueLabel.VerticalAlignment="Bottom";
;
// The eleven case labels from Acceleration to TemperatureAlarm all fall through to the same
// multibinding code.
switch (attribute) {


case "Acceleration":


case "Binary":


case "Motion":


case "CarbonMonoxide":


case "Contact":


case "Occupancy":


case "Presence":


case "Sound":


case "Smoke":


case "Water":


case "TemperatureAlarm":
// For "Motion" this gives the format "{}{0} ({1})" over "@Device.Motion" and "@Device.LastMotion",
// so the label reads the value followed by the Last value in parentheses. The leading "{}" escapes
// the format so it does not start with a binding brace.
var detailsAttribute = "Last" + attribute;
valueLabel.MultiBindingText=DataExtensions.CreateMultibinding("{}{0} ({1})", new string[]{"@Device." + attribute, "@Device." + detailsAttribute});
// The trigger watches the Last path against "PathBinding.NoValue" and then sets Text back to the
// plain attribute binding, leaving the bare value without the parenthesized part.
DataExtensions.AddDataTrigger (valueLabel, "@Device." + detailsAttribute, "PathBinding.NoValue", false, new Setter(){ Property = "Text", Value =DataExtensions.CreateBinding("@Device." + attribute)});

break;
case "Wind":
// Wind joins speed and direction with a space and no parentheses. The trigger on WindDirection
// falls back to the speed alone in the same way.
valueLabel.MultiBindingText=DataExtensions.CreateMultibinding("{}{0} {1}", new string[]{"@Device.Wind", "@Device.WindDirection"});
DataExtensions.AddDataTrigger (valueLabel, "@Device.WindDirection", "PathBinding.NoValue", false, new Setter(){ Property = "Text", Value =DataExtensions.CreateBinding("@Device.Wind")});
break;
default:
// Any other attribute shows one plain binding, for example "Temperature" becomes
// "@Device.Temperature".
valueLabel.Text=DataExtensions.CreateBinding("@Device." + attribute);
break;
}
var nameLabel = new Label ();
nameLabel.FontSize="15";
nameLabel.FontWeight="Bold";
// The header is the raw attribute name, so "CarbonMonoxide" is shown exactly as written.
nameLabel.Text=attribute;
nameLabel.Margin="15,15,15,15";
nameLabel.HorizontalAlignment="Left";
nameLabel.VerticalAlignment="Top";



var grid = new Grid ();
grid.Items=new List<BaseControl1>();
grid.HorizontalAlignment="Center";
grid.VerticalAlignment="Center";
// Sizes are strings, built here from integers. The 320 width matches the totalWidth that the
// button-spacing math in the control tiles assumes.
grid.Height=100.ToString ();
grid.Width=320.ToString ();
grid.Margin="3,3,3,3";
grid.Background= AutoGenResources.GetStaticResource ("TileBackgroundBrush");

grid.RowDefinitions=new List<RowDefinition>();
grid.ColumnDefinitions=new List<ColumnDefinition>();
grid.Items.Add(icon);
grid.Items.Add(nameLabel);
grid.Items.Add(valueLabel);
if (button != null) {

button.Margin="11,12,11,11";
button.HorizontalAlignment="Right";
button.VerticalAlignment="Top";
grid.Items.Add(button);
}
return grid;
}
/// <summary>
/// Invariant culture keeps "." as the decimal separator. A culture that uses "," would add extra
/// fields to the comma-separated margin strings built from these values.
/// </summary>
private static string ConvertDoubleToString (double value) {
return value.ToString (CultureInfo.InvariantCulture);}
/// <summary>
/// A tile for choosing the robot cleaner power mode. The item list binds to
/// SupportedRobotCleanerPowerModes and the selection binds to RobotCleanerPowerMode. Unlike the
/// other tiles, its outer grid sets no Height.
/// </summary>
private static BaseControl1 CreateRobotCleanerPowerModeView () {


var gridView = new GridView ();
gridView.FontSize="14";
// The 49 top margin keeps the 95x35 items below the top-aligned "Mode" label, which has a 15
// margin.
gridView.Margin="0,49,0,15";
gridView.HorizontalAlignment="Center";
gridView.VerticalAlignment="Bottom";
gridView.SelectedValue=DataExtensions.CreateBinding("@Device.RobotCleanerPowerMode");
gridView.ItemsSource=DataExtensions.CreateBinding("@Device.SupportedRobotCleanerPowerModes");
gridView.ItemWidth=95.ToString ();
gridView.ItemHeight=35.ToString ();
gridView.HorizontalSpacing=4.ToString ();
gridView.VerticalSpacing=4.ToString ();
gridView.HorizontalContentAlignment="Center";
gridView.VerticalContentAlignment="Center";
// Unselected items use ForegroundBrush2, while the selected item swaps to the Foreground and
// Background brushes so it stands out.
gridView.ItemBackground= AutoGenResources.GetStaticResource ("ForegroundBrush2");
gridView.SelectedItemBackground= AutoGenResources.GetStaticResource ("ForegroundBrush");
gridView.SelectedItemForeground= AutoGenResources.GetStaticResource ("BackgroundBrush");

var nameLabel = new Label ();
nameLabel.FontSize="15";
nameLabel.FontWeight="Bold";
nameLabel.Text="Mode";
nameLabel.Margin="15,15,15,15";
nameLabel.HorizontalAlignment="Left";
nameLabel.VerticalAlignment="Top";



var grid = new Grid ();
grid.Items=new List<BaseControl1>();
grid.HorizontalAlignment="Center";
grid.VerticalAlignment="Center";
grid.Width=320.ToString ();
grid.Margin="3,3,3,3";
grid.Background= AutoGenResources.GetStaticResource ("TileBackgroundBrush");

grid.RowDefinitions=new List<RowDefinition>();
grid.ColumnDefinitions=new List<ColumnDefinition>();
grid.Items.Add(nameLabel);
grid.Items.Add(gridView);
return grid;
}
private static BaseControl1 CreateSwitchLevelView () {


var slider = new Slider ();
slider.Margin="15,0,15,9";
slider.VerticalAlignment="Bottom";
slider.Value=DataExtensions.CreateBinding("@Device.Level");
slider.Foreground= AutoGenResources.GetStaticResource ("ForegroundBrush");
slider.Minimum=0.ToString ();
slider.Maximum=100.ToString ();
// This name must equal the "LevelSlider" source used by the readout binding below; renaming only
// one of them breaks the percentage text.
slider.Name="LevelSlider";



var nameLabel = new Label ();
nameLabel.FontSize="15";
nameLabel.FontWeight="Bold";
nameLabel.Text="Level";
nameLabel.Margin="15,15,15,15";
nameLabel.HorizontalAlignment="Left";
nameLabel.VerticalAlignment="Top";



var stackPanel = new StackPanel ();
stackPanel.Margin="15,15,15,15";
stackPanel.HorizontalAlignment="Right";
stackPanel.VerticalAlignment="Top";
stackPanel.Items=new List<BaseControl1>();
stackPanel.Orientation="Horizontal";
var label = new Label ();
label.FontSize="15";
// The readout binds to the slider's Value rather than to the device, so it follows the slider
// position while it is dragged.
label.Text=DataExtensions.CreateBinding ("LevelSlider", "Value");
var label2 = new Label ();
label2.FontSize="15";
label2.Text="%";
stackPanel.Items.Add(label);
stackPanel.Items.Add(label2);

var grid = new Grid ();
grid.Items=new List<BaseControl1>();
grid.HorizontalAlignment="Center";
grid.VerticalAlignment="Center";
grid.Height=100.ToString ();
grid.Width=320.ToString ();
grid.Margin="3,3,3,3";
grid.Background= AutoGenResources.GetStaticResource ("TileBackgroundBrush");

grid.RowDefinitions=new List<RowDefinition>();
grid.ColumnDefinitions=new List<ColumnDefinition>();
grid.Items.Add(nameLabel);
grid.Items.Add(stackPanel);
grid.Items.Add(slider);
return grid;
}
/// <summary>
/// A window shade tile with three round buttons (Closed, Stop, Open) spread evenly across the
/// 320-wide grid, and a bottom label showing the current shade value.
/// </summary>
private static BaseControl1 CreateWindowShadeView () {
var variable = "@Device.WindowShade";
var totalWidth = 320;
int count = 3;
// The free width is split into count + 1 equal gaps: (320 - 3*48) / 4 = 44. The buttons then start
// at 44, 44*2+48 = 136 and 44*3+96 = 228, and the last one ends at 276, leaving a final 44 gap.
double sideSpace = Math.Round ((totalWidth - count * 48) / (double)(count + 1),1);







var grid = new Grid ();
grid.Items=new List<BaseControl1>();
grid.HorizontalAlignment="Center";
grid.VerticalAlignment="Center";
grid.Height=110.ToString ();
grid.Width=totalWidth.ToString ();
grid.Margin="3,3,3,3";
grid.Background= AutoGenResources.GetStaticResource ("TileBackgroundBrush");

grid.RowDefinitions=new List<RowDefinition>();
grid.ColumnDefinitions=new List<ColumnDefinition>();
// Each button gets a DataAction on "@Device.WindowShade" with its state word as the Value, run on
// Clicked through the chained overloads.
var closeButton = CreateIconButton (FontSymbol.RoundedDown, variable, "Closed");
closeButton.HorizontalAlignment="Left";
closeButton.VerticalAlignment="Top";
// Every button sits in column 0 and is left aligned, so its horizontal position comes only from
// the left margin.
closeButton.Column=0;
closeButton.Margin=ConvertDoubleToString (sideSpace) + ",15,0,0";
closeButton.Background= AutoGenResources.GetStaticResource ("ForegroundBrush2");
// A radius of 24 is half the 48-pixel button size, which makes the button a circle.
closeButton.CornerRadius="24";

grid.Items.Add(closeButton);
var offButton = CreateIconButton (FontSymbol.StopCapsule, variable, "Stop");
offButton.HorizontalAlignment="Left";
offButton.VerticalAlignment="Top";
offButton.Column=0;
offButton.Margin=ConvertDoubleToString (sideSpace * 2 + 48 * 1) + ",15,0,0";
offButton.Background= AutoGenResources.GetStaticResource ("ForegroundBrush2");
offButton.CornerRadius="24";

grid.Items.Add(offButton);
var openButton = CreateIconButton (FontSymbol.RoundedUp, variable, "Open");
openButton.HorizontalAlignment="Left";
openButton.VerticalAlignment="Top";
openButton.Column=0;
openButton.Margin=ConvertDoubleToString (sideSpace * 3 + 48 * 2) + ",15,0,0";
openButton.Background= AutoGenResources.GetStaticResource ("ForegroundBrush2");
openButton.CornerRadius="24";

grid.Items.Add(openButton);
var textLabel = new Label ();
textLabel.FontSize="15";
textLabel.Margin="0,15,0,15";
textLabel.HorizontalAlignment="Center";
textLabel.VerticalAlignment="Bottom";
textLabel.Text=DataExtensions.CreateBinding(variable);
grid.Items.Add(textLabel);
return grid;
}
/// <summary>
/// The same spacing scheme with four buttons: (320 - 4*48) / 5 = 25.6. The buttons start at 25.6,
/// 99.2, 172.8 and 246.4, so the margin strings look like "25.6,15,0,0".
/// </summary>
private static BaseControl1 CreateRobotCleanerMovementView () {
var variable = "@Device.RobotCleanerMovement";
var totalWidth = 320;
int count = 4;
// Rounding to one decimal keeps the margin strings short. Gaps that do not divide evenly may leave
// the last gap a fraction off.
double sideSpace = Math.Round ((totalWidth - count * 48) / (double)(count + 1),1);


var textLabel = new Label ();
textLabel.FontSize="15";
textLabel.Margin="0,15,0,15";
textLabel.HorizontalAlignment="Center";
textLabel.VerticalAlignment="Bottom";
textLabel.Text=DataExtensions.CreateBinding(variable);



var grid = new Grid ();
grid.Items=new List<BaseControl1>();
grid.HorizontalAlignment="Center";
grid.VerticalAlignment="Center";
grid.Height=110.ToString ();
grid.Width=totalWidth.ToString ();
grid.Margin="3,3,3,3";
grid.Background= AutoGenResources.GetStaticResource ("TileBackgroundBrush");

grid.RowDefinitions=new List<RowDefinition>();
grid.ColumnDefinitions=new List<ColumnDefinition>();
var cleaningButton = CreateIconButton (FontSymbol.Start, variable, "Cleaning");
cleaningButton.HorizontalAlignment="Left";
cleaningButton.VerticalAlignment="Top";
cleaningButton.Column=0;
cleaningButton.Margin=ConvertDoubleToString (sideSpace) + ",15,0,0";
cleaningButton.Background= AutoGenResources.GetStaticResource ("ForegroundBrush2");
cleaningButton.CornerRadius="24";

grid.Items.Add(cleaningButton);
var pauseButton = CreateIconButton (FontSymbol.PauseCapsule, variable, "Pause");
pauseButton.HorizontalAlignment="Left";
pauseButton.VerticalAlignment="Top";
pauseButton.Column=0;
pauseButton.Margin=ConvertDoubleToString (sideSpace * 2 + 48 * 1) + ",15,0,0";
pauseButton.Background= AutoGenResources.GetStaticResource ("ForegroundBrush2");
pauseButton.CornerRadius="24";

grid.Items.Add(pauseButton);
var idleButton = CreateIconButton (FontSymbol.StopCapsule, variable, "Idle");
idleButton.HorizontalAlignment="Left";
idleButton.VerticalAlignment="Top";
idleButton.Column=0;
idleButton.Margin=ConvertDoubleToString (sideSpace * 3 + 48 * 2) + ",15,0,0";
idleButton.Background= AutoGenResources.GetStaticResource ("ForegroundBrush2");
idleButton.CornerRadius="24";

grid.Items.Add(idleButton);
var homingButton = CreateIconButton (FontSymbol.Home, variable, "Homing");
homingButton.HorizontalAlignment="Left";
homingButton.VerticalAlignment="Top";
homingButton.Column=0;
homingButton.Margin=ConvertDoubleToString (sideSpace * 4 + 48 * 3) + ",15,0,0";
homingButton.Background= AutoGenResources.GetStaticResource ("ForegroundBrush2");
homingButton.CornerRadius="24";

grid.Items.Add(homingButton);
grid.Items.Add(textLabel);
return grid;
}
/// <summary>
/// Same four movement buttons, but with a "Mode" header. The grid is 140 tall instead of 110, and
/// the buttons use a top margin of 50 instead of 15 so they sit below the header.
/// </summary>
private static BaseControl1 CreateRobotCleanerMovementViewWithName () {
var variable = "@Device.RobotCleanerMovement";
var totalWidth = 320;
int count = 4;
double sideSpace = Math.Round ((totalWidth - count * 48) / (double)(count + 1),1);


var textLabel = new Label ();
textLabel.FontSize="15";
textLabel.Margin="0,15,0,15";
textLabel.HorizontalAlignment="Center";
textLabel.VerticalAlignment="Bottom";
textLabel.Text=DataExtensions.CreateBinding(variable);



var grid = new Grid ();
grid.Items=new List<BaseControl1>();
grid.HorizontalAlignment="Center";
grid.VerticalAlignment="Center";
grid.Height=140.ToString ();
grid.Width=totalWidth.ToString ();
grid.Margin="3,3,3,3";
grid.Background= AutoGenResources.GetStaticResource ("TileBackgroundBrush");

grid.RowDefinitions=new List<RowDefinition>();
grid.ColumnDefinitions=new List<ColumnDefinition>();
var nameLabel = new Label ();
nameLabel.FontSize="15";
nameLabel.FontWeight="Bold";
nameLabel.Text="Mode";
nameLabel.Margin="15,15,15,15";
nameLabel.HorizontalAlignment="Left";
nameLabel.VerticalAlignment="Top";
grid.Items.Add(nameLabel);
var cleaningButton = CreateIconButton (FontSymbol.Start, variable, "Cleaning");
cleaningButton.HorizontalAlignment="Left";
cleaningButton.VerticalAlignment="Top";
cleaningButton.Column=0;
cleaningButton.Margin=ConvertDoubleToString (sideSpace) + ",50,0,0";
cleaningButton.Background= AutoGenResources.GetStaticResource ("ForegroundBrush2");
cleaningButton.CornerRadius="24";

grid.Items.Add(cleaningButton);
var pauseButton = CreateIconButton (FontSymbol.PauseCapsule, variable, "Pause");
pauseButton.HorizontalAlignment="Left";
pauseButton.VerticalAlignment="Top";
pauseButton.Column=0;
pauseButton.Margin=ConvertDoubleToString (sideSpace * 2 + 48 * 1) + ",50,0,0";
pauseButton.Background= AutoGenResources.GetStaticResource ("ForegroundBrush2");
pauseButton.CornerRadius="24";

grid.Items.Add(pauseButton);
var idleButton = CreateIconButton (FontSymbol.StopCapsule, variable, "Idle");
idleButton.HorizontalAlignment="Left";
idleButton.VerticalAlignment="Top";
idleButton.Column=0;
idleButton.Margin=ConvertDoubleToString (sideSpace * 3 + 48 * 2) + ",50,0,0";
idleButton.Background= AutoGenResources.GetStaticResource ("ForegroundBrush2");
idleButton.CornerRadius="24";

grid.Items.Add(idleButton);
var homingButton = CreateIconButton (FontSymbol.Home, variable, "Homing");
homingButton.HorizontalAlignment="Left";
homingButton.VerticalAlignment="Top";
homingButton.Column=0;
homingButton.Margin=ConvertDoubleToString (sideSpace * 4 + 48 * 3) + ",50,0,0";
homingButton.Background= AutoGenResources.GetStaticResource ("ForegroundBrush2");
homingButton.CornerRadius="24";

grid.Items.Add(homingButton);
grid.Items.Add(textLabel);
return grid;
}
/// <summary>
/// Wraps the variable path in a binding and builds a DataAction with onState as its Value and an
/// optional Operator (null by default), then passes it to the action overload.
/// </summary>
public static Button CreateIconButton (FontSymbol symbol, string variable, string onState, string operatorValue = null) {
return CreateIconButton(symbol, new DataAction(){Binding=DataExtensions.CreateBinding(variable), Value=onState, Operator=operatorValue});
}
/// <summary>
/// The Clicked trigger is attached only when an action is given, so a null action leaves a button
/// that only shows its icon.
/// </summary>
public static Button CreateIconButton (FontSymbol symbol, ActionBase clickedAction = null) {
Button button = CreateIconButton (symbol);
if (clickedAction != null) {
DataExtensions.AddEventTrigger (button, "Clicked", clickedAction);
}
return button;
}
public static Button CreateIconButton (FontSymbol symbol) {
// The icon is passed as the enum member's name string. The 48x48 size set below is the size the
// tile spacing math depends on.
Button button = new Button () {Icon = symbol.ToString () , IconSize = "20"};
button.Height=48.ToString ();
button.Width=48.ToString ();




return button;
}
/// <summary>
/// Unknown names, including the empty string used for custom attributes, return Running. Several
/// capabilities share a glyph, so a glyph does not identify a capability.
/// </summary>
public static FontSymbol GetIcon (string capability) {
switch (capability) {
case "AccelerationSensor":
return FontSymbol.Running;


case "AirQualitySensor":
return FontSymbol.Running;


case "Alarm":
return FontSymbol.SpeakerHalfVolume;


case "AudioMute":
return FontSymbol.MicrophoneHalfVolume;


// AudioVolumeDecibel, AudioBass, AudioSoundMode and AudioTreble fall through to AudioVolume's
// MusicNote1.
case "AudioVolumeDecibel":


case "AudioBass":


case "AudioSoundMode":


case "AudioTreble":


case "AudioVolume":
return FontSymbol.MusicNote1;


case "AudioTrackData":
return FontSymbol.Information;


case "Battery":
return FontSymbol.AA_Number_0;


case "BinarySensor":
return FontSymbol.Running;


case "ColorControl":
return FontSymbol.Dropper4;


case "ColorTemperature":
return FontSymbol.Light;


case "ContactSensor":
return FontSymbol.Running;


case "CarbonDioxideMeasurement":
return FontSymbol.Running;


// The detector falls through to the measurement case, as PresenceSensor does to OccupancySensor
// and TemperatureAlarm does to TemperatureMeasurement.
case "CarbonMonoxideDetector":


case "CarbonMonoxideMeasurement":
return FontSymbol.Running;


case "CurrentMeasurement":
return FontSymbol.Low_VoltageElectricity;


case "DoorControl":
return FontSymbol.Home;


case "EnergyMeter":
return FontSymbol.Low_VoltageElectricity;


case "Events":
return FontSymbol.ClipboardList_Check;


case "FanSpeed":
return FontSymbol.Low_VoltageElectricity;


case "LocationMode":
return FontSymbol.Home;


case "IlluminanceMeasurement":
return FontSymbol.Gear;


case "Location":
return FontSymbol.Gloves;


case "Lock":
return FontSymbol.ClosedLock;


case "MediaControl":
return FontSymbol.Speaker;


case "MediaInputSource":
return FontSymbol.ManageChanges;


case "MediaPlayback":
return FontSymbol.Start;


case "MediaPlaybackQueue":
return FontSymbol.ClipboardList_Check;


case "MediaPlaybackRepeat":
return FontSymbol.Repeat2;


case "MediaPlaybackShuffle":
return FontSymbol.TwoRights;


case "MediaPlaybackTime":
return FontSymbol.ManageChanges;


case "MediaBrowser":
return FontSymbol.ManageChanges;


case "MotionSensor":
return FontSymbol.RecordingFlag;


case "PowerMeter":
return FontSymbol.Low_VoltageElectricity;


case "PowerSource":
return FontSymbol.PlayingCards;


case "PresenceSensor":


case "OccupancySensor":
return FontSymbol.RecordingFlag;


case "PressureMeasurement":
return FontSymbol.Low_VoltageElectricity;


case "RelativeHumidityMeasurement":
return FontSymbol.Earth;


case "RobotCleanerMovement":
return FontSymbol.Robot;


case "RobotCleanerPowerMode":
return FontSymbol.PowerSupply;


case "Scene":
return FontSymbol.WarningSign_Into_ATriangle;


case "SecuritySystem":
return FontSymbol.Police_Badge;


case "SignalStrength":
return FontSymbol.Battery_0_HalfCharged;


case "SmokeDetector":
return FontSymbol.Next_PageForCursor;


case "SoundSensor":
return FontSymbol.Running;


case "SoundMeasurement":
return FontSymbol.Running;


case "Switch":
return FontSymbol.LightningBolt;


case "SwitchLevel":
return FontSymbol.LightningBolt;


case "TemperatureAlarm":


case "TemperatureMeasurement":
return FontSymbol.Light;


case "ThermostatCoolingSetpoint":
return FontSymbol.Light;


case "ThermostatFanMode":
return FontSymbol.Light;


case "ThermostatHeatingSetpoint":
return FontSymbol.Light;


case "ThermostatMode":
return FontSymbol.Light;


case "ThermostatOperatingState":
return FontSymbol.Light;


case "TvChannel":
return FontSymbol.TelevisonRetro;


case "Valve":
return FontSymbol.Earth;


case "VideoStream":
return FontSymbol.Videocassette;


case "VoltageMeasurement":
return FontSymbol.Low_VoltageElectricity;


case "WaterSensor":
return FontSymbol.Earth;


case "WindowShade":
return FontSymbol.Roller;


case "WindMeasurement":
return FontSymbol.Airplane;


case "WindDirectionMeasurement":
return FontSymbol.Airplane;


case "WindGustMeasurement":
return FontSymbol.Airplane;


case "TemperatureRange":
return FontSymbol.Light;


case "PrecipitationLevelMeasurement":
return FontSymbol.Earth;


case "PrecipitationRateMeasurement":
return FontSymbol.Earth;


case "ThermostatHold":
return FontSymbol.Light;
default:
return FontSymbol.Running;
}
}
}}
