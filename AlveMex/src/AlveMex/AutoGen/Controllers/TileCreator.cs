using System.Collections.Generic;
using AlveMex.Data;

namespace AlveMex.AutoGen.Controllers;

internal sealed class TileCreator
{
    public static EventTrigger CreateClickTrigger(ActionBase action, Condition condition)
    {
        var trigger  = new EventTrigger();
        trigger.Event = "Clicked";

        if (condition != null)
        {
            trigger.Conditions = new List<Condition>() {condition};
        }
        trigger.Actions = new List<ActionBase>() { action };
        return trigger;
    }

    public static List<TriggerBase> WrapClickTrigger(ActionBase action)
    {
        return new List<TriggerBase>
        {
            CreateClickTrigger(action, null)
        };
    }

    /// <summary>
    /// Returns two click triggers that swap the binding between toggleValue1 and toggleValue2. Each
    /// one fires only when the binding holds the other value. For example, with On and Off, a click
    /// while On writes Off.
    /// </summary>
    public static List<TriggerBase> CreateBindingTriggers(string binding, string toggleValue1,
        string toggleValue2, string unknownValue)
    {
        var variableBinding = DataExtensions.CreateBinding(binding);

        var toggleTriggers = new List<TriggerBase>
        {
            CreateClickTrigger(
                new DataAction
                {
                    Binding = variableBinding,
                    Value = toggleValue1
                },
                new Condition
                {
                    Binding = variableBinding,
                    Value = toggleValue2
                }),
            CreateClickTrigger(
                new DataAction
                {
                    Binding = variableBinding,
                    Value = toggleValue2
                },
                new Condition
                {
                    Binding = variableBinding,
                    Value = toggleValue1
                })
        };

        // When the state reads "Unknown", a click writes unknownValue. Without it, a device in an
        // unknown state would not respond to clicks.
        if (unknownValue != null)
        {
            toggleTriggers.Add(CreateClickTrigger(
                new DataAction
                {
                    Binding = variableBinding,
                    Value = unknownValue
                },
                new Condition
                {
                    Binding = variableBinding,
                    Value = "Unknown"
                }));
        }

        return toggleTriggers;
    }

    public static List<TriggerBase> CreatePromptTriggers()
    {
        // The prompt result is written to the device's Value attribute only when it is not null,
        // so cancelling the prompt leaves the value unchanged.
        var script =
"var promptResult = prompt(\"Enter a new value:\");\n" +
"if(promptResult != null)\n" +
"{\n" +
"\tApp.SetDeviceAttribute(\"@Device.Value\", promptResult);\n" +
"}\n";
        return new List<TriggerBase>
        {
            CreateClickTrigger(
                new ScriptAction
                {
                    Script = script
                },
                null
            )
        };
    }

    public static StackPanel CreateMeasurementPanel(string binding)
    {
        var valueLabel = new Label
        {
            Text = DataExtensions.CreateBinding(binding + ".Value"),
            FontSize = "27"
        };
        var unitLabel = new Label
        {
            Text = DataExtensions.CreateBinding(binding + ".Unit"),
            FontSize = "11",
            Margin = "4,4,0,0"
        };

        return new StackPanel
        {
            Items = new List<BaseControl1>
            {
                valueLabel,
                unitLabel
            },
            Orientation = "Horizontal",
            Margin = "11,12,11,11",
            HorizontalAlignment = "Right",
            VerticalAlignment = "Top"
        };
    }

    public static Label CreateTemperatureLabel()
    {
        var currentTemeperatureControl = CreateValueLabel("@Device.Temperature");

        // The label is shown only when the capabilities match TemperatureMeasurement, so devices
        // without that capability show no temperature.
        DataExtensions.SetVisibility(currentTemeperatureControl, "@Device.Capabilities", "TemperatureMeasurement", true);
        
        return currentTemeperatureControl;
    }

    public static Label CreateValueLabel(string temperatureBinding)
    {
        return new Label
        {
            FontSize = "27",
            Text = DataExtensions.CreateBinding(temperatureBinding),
            Margin = "11,12,11,11",
            HorizontalAlignment = "Right",
            VerticalAlignment = "Top"
        };
    }

    public static Label CreateSampleTemperatureLabel(string isOn)
    {
        return new Label
        {
            FontSize = "27",
            Text = "80°",
            Margin = "11,12,11,11",
            HorizontalAlignment = "Right",
            VerticalAlignment = "Top"
        };
    }

    public static BaseControl1 CreateSwitchToggle()
    {
        var switchToggle = DataExtensions.CreateToggleSwitch("@Device.Switch", "On", "Off", false);
        switchToggle.Margin = "11,12,11,11";
        switchToggle.HorizontalAlignment = "Right";
        switchToggle.VerticalAlignment = "Top";
        return switchToggle;
    }

    public static BaseControl1 CreateOffSwitchOverlay()
    {
        var switchLabel = new Label
        {
            FontSize = "20",
            Text = "Off",
            HorizontalAlignment = "Center",
            VerticalAlignment = "Center"
        };

        var switchFeedback = new Grid
        {
            Items = new List<BaseControl1>
            {
                switchLabel
            },
            Background = AutoGenResources.GetStaticResource("BackgroundBrush5")
        };

        // The overlay appears only while the switch is Off. Because IsHitTestVisible is False,
        // taps still reach the controls underneath.
        DataExtensions.SetVisibility(switchFeedback, "@Device.Switch", "Off", true);
        switchFeedback.IsHitTestVisible = "False";
        return switchFeedback;
    }

    public static IconElement CreateBatteryIcon()
    {
        var batteryIcon = new IconElement
        {
            Icon = FontSymbol.BatteryUnknown.ToString()
        };
        // The battery ranges step in tens from 5 to 94, with 0–4 as empty and 95–100 as full. For
        // example, 37 falls in 35–44 and shows Battery40. Values outside 0–100 or non-integers
        // keep the unknown icon.
        DataExtensions.AddDataTrigger(batteryIcon, "@Device.Battery", @"^([0-4])$", true, new Setter
        {
            Property = "Icon",
            Value = FontSymbol.Battery0.ToString()
        });
        DataExtensions.AddDataTrigger(batteryIcon, "@Device.Battery", @"^([5-9]|1[0-4])$", true, new Setter
        {
            Property = "Icon",
            Value = FontSymbol.Battery1.ToString()
        });
        DataExtensions.AddDataTrigger(batteryIcon, "@Device.Battery", @"^(1[5-9]|2[0-4])$", true, new Setter
        {
            Property = "Icon",
            Value = FontSymbol.Battery2.ToString()
        });
        DataExtensions.AddDataTrigger(batteryIcon, "@Device.Battery", @"^(2[5-9]|3[0-4])$", true, new Setter
        {
            Property = "Icon",
            Value = FontSymbol.Battery3.ToString()
        });
        DataExtensions.AddDataTrigger(batteryIcon, "@Device.Battery", @"^(3[5-9]|4[0-4])$", true, new Setter
        {
            Property = "Icon",
            Value = FontSymbol.Battery4.ToString()
        });
        DataExtensions.AddDataTrigger(batteryIcon, "@Device.Battery", @"^(4[5-9]|5[0-4])$", true, new Setter
        {
            Property = "Icon",
            Value = FontSymbol.Battery5.ToString()
        });
        DataExtensions.AddDataTrigger(batteryIcon, "@Device.Battery", @"^(5[5-9]|6[0-4])$", true, new Setter
        {
            Property = "Icon",
            Value = FontSymbol.Battery6.ToString()
        });
        DataExtensions.AddDataTrigger(batteryIcon, "@Device.Battery", @"^(6[5-9]|7[0-4])$", true, new Setter
        {
            Property = "Icon",
            Value = FontSymbol.Battery7.ToString()
        });
        DataExtensions.AddDataTrigger(batteryIcon, "@Device.Battery", @"^(7[5-9]|8[0-4])$", true, new Setter
        {
            Property = "Icon",
            Value = FontSymbol.Battery8.ToString()
        });
        DataExtensions.AddDataTrigger(batteryIcon, "@Device.Battery", @"^(8[5-9]|9[0-4])$", true, new Setter
        {
            Property = "Icon",
            Value = FontSymbol.Battery9.ToString()
        });
        DataExtensions.AddDataTrigger(batteryIcon, "@Device.Battery", @"^(9[5-9]|100)$", true, new Setter
        {
            Property = "Icon",
            Value = FontSymbol.Battery.ToString()
        });
        return batteryIcon;
    }

    public static IconElement CreateBatteryIndicator()
    {
        var icon = CreateBatteryIcon();

        icon.IconSize = "15";
        icon.Margin = "0,0,16,16";
        icon.HorizontalAlignment = "Right";
        icon.VerticalAlignment = "Bottom";

        DataExtensions.SetVisibility(icon, "@Device.Capabilities", "Battery", true);
        return icon;
    }

    public static Button CreateDetailsButton()
    {
        var powerButton = new Button
        {
            Icon = FontSymbol.More.ToString(),
            IconSize = "20"
        };

        powerButton.Width = "48";
        powerButton.Height = "48";
        DataExtensions.AddEventTrigger(powerButton, "Clicked", new MethodAction
        {
            TargetName = "Tile",
            Method = "OpenDetails"
        });
        powerButton.Margin = "0,0,0,0";
        powerButton.HorizontalAlignment = "Right";
        powerButton.VerticalAlignment = "Top";
        return powerButton;
    }

    public static Button CreateSwitchButton()
    {
        var powerButton = new Button
        {
            Icon = FontSymbol.Power.ToString(),
            IconSize = "20"
        };

        powerButton.Width = "48";
        powerButton.Height = "48";
        powerButton.Margin = "2";
        powerButton.HorizontalAlignment = "Right";
        powerButton.VerticalAlignment = "Top";

        DataExtensions.SetAsToggleButton(powerButton, "@Device.Switch", "On", "Off", false);
        // The toggle button is shown only for devices whose capabilities include Switch.
        DataExtensions.SetVisibility(powerButton, "@Device.Capabilities", "Switch", true);
        return powerButton;
    }

    public static Button CreatePowerButton()
    {
        var powerButton = new Button
        {
            Icon = FontSymbol.Power.ToString(),
            IconSize = "20"
        };

        powerButton.Width = "48";
        powerButton.Height = "48";
        powerButton.Margin = "2";
        powerButton.HorizontalAlignment = "Right";
        powerButton.VerticalAlignment = "Top";

        DataExtensions.AddEventTrigger(powerButton, "Clicked", "@Device.MediaCommand", "PowerToggle", null);
        // The power button is shown only when the device lists PowerToggle among its supported
        // media commands.
        DataExtensions.SetVisibility(powerButton, "@Device.SupportedMediaCommands", "PowerToggle", true);
        return powerButton;
    }

    public static Button CreateShadeOpenButton()
    {
        var closeButton = new Button
        {
            Icon = FontSymbol.ChevronUp.ToString(),
            IconSize = "20"
        };

        closeButton.Width = "48";
        closeButton.Height = "40";
        closeButton.Margin = "0";
        closeButton.HorizontalAlignment = "Right";
        closeButton.VerticalAlignment = "Top";

        DataExtensions.AddEventTrigger(closeButton, "Clicked", "@Device.WindowShade", "Open", null);
        return closeButton;
    }

    public static Button CreateShadeClosedButton()
    {
        var openButton = new Button
        {
            Icon = FontSymbol.ChevronDown.ToString(),
            IconSize = "20"
        };

        openButton.Width = "48";
        openButton.Height = "40";
        // The top margin of 40 equals the height of the open button, so this button sits directly
        // below it.
        openButton.Margin = "0,40,0,0";
        openButton.HorizontalAlignment = "Right";
        openButton.VerticalAlignment = "Top";

        DataExtensions.AddEventTrigger(openButton, "Clicked", "@Device.WindowShade", "Closed", null);
        return openButton;
    }

    /// <summary>
    /// Builds a single button whose icon, and therefore its click action, follows playback status
    /// and supported commands. The Name is needed because the click conditions bind to this
    /// element's own Icon.
    /// </summary>
    public static Button CreatePlaybackButton()
    {
        var playPauseButton = new Button
        {
            Icon = "",
            IconSize = "20",
            Width = "48",
            Height = "48",
            Margin = "2",
            HorizontalAlignment = "Right",
            VerticalAlignment = "Top",
            Name = "CommandButton"
        };

        // Play is offered while stopped or paused, and pause or stop while playing. The anchors
        // keep a value such as "Playing" from matching "^Play$".
        var playIconPriority = new VisibilityCondition
            {
                Variable = "@Device.PlaybackStatus",
                VisibleValue = "^Stop$|^Pause$"
            };
        var playIconMediaCommand = new VisibilityCondition
            {
                Variable = "@Device.SupportedMediaCommands",
                VisibleValue = "Play"
            };

        var pauseIconPriority = new VisibilityCondition
        {
            Variable = "@Device.PlaybackStatus",
            VisibleValue = "^Play$"
        };
        var pauseIconMediaCommand = new VisibilityCondition
        {
            Variable = "@Device.SupportedMediaCommands",
            VisibleValue = "Pause"
        };


        var stopIconPriority = new VisibilityCondition
        {
            Variable = "@Device.PlaybackStatus",
            VisibleValue = "^Play$"
        };
        // The pattern matches only when "Pause" appears nowhere in the value. Stop is shown
        // instead of pause while playing on devices that cannot pause.
        var stopIconMediaCommand = new VisibilityCondition
        {
            Variable = "@Device.SupportedMediaCommands",
            VisibleValue = "^((?!Pause).)*$"
        };
        
        var powerIcon = new VisibilityCondition
        {
            Variable = "@Device.SupportedMediaCommands",
            VisibleValue = "PowerToggle"
        };


        DataExtensions.AddDataTrigger(playPauseButton, new List<VisibilityCondition>
        {
            playIconPriority,
            playIconMediaCommand
        }, new Setter
        {
            Property = "Icon",
            Value = FontSymbol.Play.ToString()
        });
        DataExtensions.AddDataTrigger(playPauseButton, new List<VisibilityCondition>
        {
            pauseIconPriority,
            pauseIconMediaCommand
        }, new Setter
        {
            Property = "Icon",
            Value = FontSymbol.Pause.ToString()
        });
        DataExtensions.AddDataTrigger(playPauseButton, new List<VisibilityCondition>
        {
            stopIconPriority,
            stopIconMediaCommand
        }, new Setter
        {
            Property = "Icon",
            Value = FontSymbol.Stop.ToString()
        });

        // The power setter is applied after play, pause and stop. Any device that supports
        // PowerToggle ends up with the power icon, assuming later setters win.
        DataExtensions.AddDataTrigger(playPauseButton, new List<VisibilityCondition>
        {
            powerIcon
        }, new Setter
        {
            Property = "Icon",
            Value = FontSymbol.Power.ToString()
        });

        // This runs after all four icon setters. If none of them matched, the icon stays empty and
        // the button is hidden, so a device with no supported command shows no button.
        DataExtensions.AddDataTrigger(playPauseButton, "Icon", "", false, new Setter
        {
            Property = "IsVisible",
            Value = "False"
        });

        // Each click condition reads the icon the button currently shows, not the device state, so
        // exactly one of the four click actions fires for the visible icon.
        var dataBinding = DataExtensions.CreateBinding("CommandButton", "Icon");

        var playBinding = DataExtensions.CreateBinding("@Device.PlaybackStatus");
        var activeMediaCommand = DataExtensions.CreateBinding("@Device.MediaCommand");

        playPauseButton.Triggers.Add(CreateClickTrigger(
            new DataAction
            {
                Binding = playBinding,
                Value = "Play",
            },
            new Condition
            {
                Binding = dataBinding,
                Value = FontSymbol.Play.ToString()
            }
            ));

        playPauseButton.Triggers.Add(CreateClickTrigger(
            new DataAction
            {
                Binding = playBinding,
                Value = "Pause"
            },
            new Condition
            {
                Binding = dataBinding,
                Value = FontSymbol.Pause.ToString()
            }));
        playPauseButton.Triggers.Add(CreateClickTrigger(
            new DataAction
            {
                Binding = playBinding,
                Value = "Stop"
            },
            new Condition
            {
                Binding = dataBinding,
                Value = FontSymbol.Stop.ToString()
            }));


        playPauseButton.Triggers.Add(CreateClickTrigger(
            new DataAction
            {
                Binding = activeMediaCommand,
                Value = "PowerToggle",
            },
            new Condition
            {
                Binding = dataBinding,
                Value = FontSymbol.Power.ToString()
            }
        ));

        return playPauseButton;
    }

    public static Button CreateCleanerToggleButton()
    {
        var vacuumButton = new Button
        {
            Icon = FontSymbol.Stop.ToString(),
            IconSize = "20",
            Width = "48",
            Height = "48",
            Margin = "2",
            HorizontalAlignment = "Right",
            VerticalAlignment = "Top",
            Name = "CommandButton"
        };
        vacuumButton.ButtonType = "Toggle";

        var cleaningMovement = "@Device.RobotCleanerMovement";
        
        // The negative pattern matches any movement value other than "Cleaning", including an
        // empty one. Those states show play and unchecked, so the next tap sends "Cleaning".
        var setValueForPause = DataExtensions.AddDataTrigger(vacuumButton, cleaningMovement, "^((?!Cleaning).)*$", true);
        setValueForPause.Setters.Add(new Setter
        {
            Property = "IsChecked",
            Value = "False"
        });
        setValueForPause.Setters.Add(new Setter
        {
            Property = "Icon",
            Value = FontSymbol.Play.ToString()
        });

        var setValueForMovement = DataExtensions.AddDataTrigger(vacuumButton, cleaningMovement, "Cleaning", false);
        setValueForMovement.Setters.Add(new Setter
        {
            Property = "IsChecked",
            Value = "True"
        });
        setValueForMovement.Setters.Add(new Setter
        {
            Property = "Icon",
            Value = FontSymbol.Pause.ToString()
        });

        // Checking starts cleaning and unchecking sends Pause. Together with the triggers above,
        // the button toggles between the two states.
        DataExtensions.AddEventTrigger(vacuumButton, "Checked", cleaningMovement, "Cleaning", null);
        DataExtensions.AddEventTrigger(vacuumButton, "Unchecked", cleaningMovement, "Pause", null);

        return vacuumButton;
    }

    public static Label CreateRemainingTimeLabel()
    {
        // Times are formatted as hours and minutes. The leading "{}" escapes the format so it is
        // not read as markup. If the machine state is Unknown, the text reads "Unknown" instead.
        var remainingTimeLabel = new Label
        {
            FontSize = "13",
            MultiBindingText = DataExtensions.CreateMultibinding("{}{0:hh\\:mm} Left", new[] { "@Device.RemainingTime" })
        };

        DataExtensions.AddDataTrigger(remainingTimeLabel, "@Device.MachineState", "Unknown", false,
            new Setter
            {
                Property = "Text",
                Value = "Unknown"
            });

        return remainingTimeLabel;
    }

    public static Label CreateMachineStateLabel()
    {
        var machineStateLabel = new Label
        {
            FontSize = "13",
            MultiBindingText = DataExtensions.CreateMultibinding("{}{0:hh\\:mm} Left", new[] { "@Device.RemainingTime" })
        };

        // Paused, Stopped and Unknown states replace the remaining time; any other state shows the
        // time left.
        DataExtensions.AddDataTrigger(machineStateLabel, "@Device.MachineState", "Pause", false,
            new Setter
        {
            Property = "Text",
            Value = "Paused"
        });
        DataExtensions.AddDataTrigger(machineStateLabel, "@Device.MachineState", "Stop", false,
            new Setter
        {
            Property = "Text",
            Value = "Stopped"
        });
        DataExtensions.AddDataTrigger(machineStateLabel, "@Device.MachineState", "Unknown", false,
            new Setter
            {
                Property = "Text",
                Value = "Unknown"
            });

        return machineStateLabel;
    }

    public static Label CreateInputSourceLabel()
    {
        var inputSource = DataExtensions.CreateBinding("@Device.InputSource");

        var inputSourceLabel = new Label
        {
            FontSize = "13",
            TextTrimming = "CharacterEllipsis",
            Text = inputSource
        };

        // When the input source is empty, the TV channel name is shown in its place.
        DataExtensions.AddDataTrigger(inputSourceLabel, "@Device.InputSource", "", false,
            new Setter
            {
                Property = "Text",
                Value = DataExtensions.CreateBinding("@Device.TvChannel.Name")
            });

        return inputSourceLabel;
    }

    public static Label CreateAudioTrackLabel()
    {
        var trackDataLabel = new Label
        {
            FontSize = "13",
            TextTrimming = "CharacterEllipsis",
            MultiBindingText = DataExtensions.CreateMultibinding("{}{0} • {1}", new[] { "@Device.AudioTrackData.Title",
                "@Device.AudioTrackData.Artist" }),
        };

        // With no artist, only the title is shown, so no bare " • " separator appears.
        DataExtensions.AddDataTrigger(trackDataLabel, "@Device.AudioTrackData.Artist", "", false,
            new Setter
            {
                Property = "Text",
                Value = DataExtensions.CreateBinding("@Device.AudioTrackData.Title")
            });

        var artist = new VisibilityCondition
        {
            Variable = "@Device.AudioTrackData.Title",
            VisibleValue = "",
            IsRegularExpression = false
        };
        var title = new VisibilityCondition
        {
            Variable = "@Device.AudioTrackData.Artist",
            VisibleValue = "",
            IsRegularExpression = false
        };

        // When both title and artist are empty, the source name is shown instead.
        DataExtensions.AddDataTrigger(trackDataLabel, new List<VisibilityCondition> {title, artist}, new Setter
        {
            Property = "Text",
            Value = DataExtensions.CreateBinding("@Device.AudioTrackData.Source")
        });

        return trackDataLabel;
    }

    public static Label CreateThermostatLabel()
    {
        var setpointLabel = new Label
        {
            FontSize = "13",
            TextTrimming = "CharacterEllipsis",
            Text = DataExtensions.CreateBinding("@Device.ThermostatMode"),
        };

        // The "^$" alternatives let an empty thermostat mode match heat, cool and auto all at
        // once. The auto setter is applied last, so for an empty mode with both setpoints it takes
        // precedence, assuming later setters win.
        var heatMode = new VisibilityCondition
        {
            Variable = "@Device.ThermostatMode",
            VisibleValue = "^Heat$|^$",
        };
        // "\d" requires at least one digit, so a setpoint text is shown only once a numeric
        // setpoint is present.
        var heatSetpoint = new VisibilityCondition
        {
            Variable = "@Device.HeatingSetpoint",
            VisibleValue = "\\d",
        };
        var heatSetpointSetter = new Setter
        {
            Property = "Text",
            MultiBindingValue = DataExtensions.CreateMultibinding("Heat to {0}", new[] { "@Device.HeatingSetpoint" }),
        };

        var coolMode = new VisibilityCondition
        {
            Variable = "@Device.ThermostatMode",
            VisibleValue = "^Cool$|^$",
        };
        var coolSetpoint = new VisibilityCondition
        {
            Variable = "@Device.CoolingSetpoint",
            VisibleValue = "\\d",
        };
        var coolSetpointSetter = new Setter
        {
            Property = "Text",
            MultiBindingValue = DataExtensions.CreateMultibinding("Cool to {0}", new[] { "@Device.CoolingSetpoint" }),
        };

        var autoMode = new VisibilityCondition
        {
            Variable = "@Device.ThermostatMode",
            VisibleValue = "^Auto$|^$",
        };
        var autoModeSetter = new Setter
        {
            Property = "Text",
            MultiBindingValue = DataExtensions.CreateMultibinding("Heat {0} / Cool {1}", new[] { "@Device.HeatingSetpoint",
                "@Device.CoolingSetpoint" }),
        };

        DataExtensions.AddDataTrigger(setpointLabel, new List<VisibilityCondition>{heatMode, heatSetpoint}, heatSetpointSetter);
        DataExtensions.AddDataTrigger(setpointLabel, new List<VisibilityCondition>
        {
            coolMode,
            coolSetpoint
        }, coolSetpointSetter);
        // Auto mode needs both setpoints, because its text shows heating and cooling together, for
        // example "Heat 68 / Cool 75".
        DataExtensions.AddDataTrigger(setpointLabel, new List<VisibilityCondition>
        {
            autoMode,
            heatSetpoint,
            coolSetpoint
        }, autoModeSetter);

        return setpointLabel;
    }

    public static Label CreateFormattedLabel(string temperatureBinding, string mutliBindingText)
    {
        return new Label
        {
            FontSize = "13",
            MultiBindingText = DataExtensions.CreateMultibinding(mutliBindingText, new[] { temperatureBinding }),
        };
    }

    public static Label CreateBoundLabel(string valueBinding)
    {
        return new Label
        {
            FontSize = "13",
            Text = DataExtensions.CreateBinding(valueBinding),
        };
    }

    public static Label CreateLevelLabel()
    {
        var brightnessLabel = new Label
        {
            FontSize = "13",
            Text = DataExtensions.CreateBinding("@Device.Level"),
            Margin =  "0,0,15,15",
            HorizontalAlignment = "Right",
            VerticalAlignment = "Bottom",
            TextAlignment = "Right"
        };
        // The level is shown only while the switch is On.
        DataExtensions.SetVisibility(brightnessLabel, "@Device.Switch", "On", false);
        return brightnessLabel;
    }

    public static Label CreateShadeStateLabel()
    {
        // The open level is shown only for a partially open shade on a device with SwitchLevel,
        // for example "Open (40)".
        var conditions = new List<VisibilityCondition>
        {
            new VisibilityCondition
            {
                Variable = "@Device.WindowShade",
                IsRegularExpression = false,
                VisibleValue = "PartiallyOpen",
            },
            new VisibilityCondition
            {
                Variable = "@Device.Capabilities",
                IsRegularExpression = true,
                VisibleValue = "SwitchLevel"
            }
        };

        var brightnessLabel = new Label
        {
            FontSize = "13",
            Text = DataExtensions.CreateBinding("@Device.WindowShade")
        };

        DataExtensions.AddDataTrigger(brightnessLabel, conditions, new Setter
        {
            Property = "Text",
            MultiBindingValue = DataExtensions.CreateMultibinding("Open ({0})", new[] { "@Device.Level" })
        });
        return brightnessLabel;
    }

    /// <summary>
    /// The "Clear" key maps to the moon icon.
    /// </summary>
    public static IconElement CreateWeatherIcon()
    {
        var weatherIcons = new Dictionary<string, FontSymbol>()
        {
            {"Clear", FontSymbol.Moon},
            {"Cloudy", FontSymbol.Cloud},
            {"Exceptional", FontSymbol.Cloud},
            {"Fog", FontSymbol.Cloud},
            {"Hail", FontSymbol.Cloud},
            {"Haze", FontSymbol.Cloud},
            {"PartlyCloudy", FontSymbol.Cloud},
            {"Rain", FontSymbol.Cloud},
            {"RainSnow", FontSymbol.Cloud},
            {"Showers", FontSymbol.Cloud},
            {"Snow", FontSymbol.Snowflake},
            {"Sunny", FontSymbol.Sun},
            {"Thunderstorm", FontSymbol.Cloud},
            {"Windy", FontSymbol.Cloud}
        };

        var icon = new IconElement
        {
            Icon = FontSymbol.Thermometer.ToString(),
            IconSize = "24",
            ShowAsMonochrome = "True",
        };

        // Weather values not in the table keep the thermometer icon. Matching is exact, not regex,
        // so "Rain" does not also match "RainSnow".
        foreach (var weatherIcon in weatherIcons)
        {
            DataExtensions.AddDataTrigger(icon, CreateDataTrigger("@Device.Weather", weatherIcon.Key, false), new Setter
            {
                Property = "Icon",
                Value = weatherIcon.Value.ToString(),
            });
        }

        return icon;
    }

    /// <summary>
    /// A null IsRegularExpression leaves matching literal, while "True" turns the value into a
    /// regex.
    /// </summary>
    public static DataTrigger CreateDataTrigger(string variableName, string variableValue, bool isRegex)
    {
        return new DataTrigger
        {
            Binding = DataExtensions.CreateBinding(variableName),
            Value = variableValue,
            IsRegularExpression = isRegex ? "True" : null
        };
    }

    public static string WhiteColorHex()
    {
        return "#FFFFFF";
    }

    /// <summary>
    /// Builds a tile page. It holds a grid with an optional background, icon, device name, icon
    /// label and extra controls. Passing null for appearTrigger and appearConditions means the tile
    /// never switches to the active colours.
    /// </summary>
    public static AlveMexTilePage CreateTilePage(Label iconLabel, BaseControl1 icon, BaseControl1 background,
        IEnumerable<BaseControl1> controls, DataTrigger appearTrigger, List<Condition> appearConditions, bool showName, bool showIcon,
        DataTrigger activationTrigger)
    {
        // Foreground triggers go on the text and icon children, while background triggers go on
        // the grid itself. An active tile therefore shows white content on the accent brush.
        var setters = new List<SettersTrigger>();
        var activeSetters = new List<SettersTrigger>();

        // The appear trigger is copied rather than reused because each copy gets its own setter.
        // Binding, value and regex flag are kept the same, so both copies fire on exactly the same
        // state.
        if (appearTrigger != null)
        {
            var dataTrigger = new DataTrigger
            {
                Binding = appearTrigger.Binding,
                Value = appearTrigger.Value,
                IsRegularExpression = appearTrigger.IsRegularExpression,
                Setters = new List<Setter>
                {
                    new Setter()
                    {
                        Property = "Foreground",
                        Value = WhiteColorHex()
                    }
                }
            };
            setters.Add(dataTrigger);
            var activeDataTrigger = new DataTrigger
            {
                Binding = appearTrigger.Binding,
                Value = appearTrigger.Value,
                IsRegularExpression = appearTrigger.IsRegularExpression,
                Setters = new List<Setter>
                {
                    new Setter()
                    {
                        Property = "Background",
                        Value = AutoGenResources.GetStaticResource("AccentBrush9")
                    }
                }
            };
            activeSetters.Add(activeDataTrigger);
        }

        // This can be combined with the appear trigger. When both are given, each child gets two
        // foreground triggers and the grid gets two background triggers.
        if (appearConditions != null)
        {
            var multiDataTrigger = new MultiDataTrigger
            {
                Conditions = appearConditions,
                Setters = new List<Setter>
                {
                    new Setter()
                    {
                        Property = "Foreground",
                        Value = WhiteColorHex()
                    }
                }
            };
            setters.Add(multiDataTrigger);
            var activeMultiDataTrigger = new MultiDataTrigger
            {
                Conditions = appearConditions,
                Setters = new List<Setter>
                {
                    new Setter()
                    {
                        Property = "Background",
                        Value = AutoGenResources.GetStaticResource("AccentBrush9")
                    }
                }
            };
            activeSetters.Add(activeMultiDataTrigger);
        }

        // A caller-supplied icon does not receive the foreground triggers; only the default device
        // icon built here does, so custom icons keep their colour when the tile is active.
        if (icon == null)
        {
            icon = new IconElement
            {
                Icon = DataExtensions.CreateBinding("@Device.Icon"),
                IconSize = "24",
                ShowAsMonochrome = "True",
            };
            DataExtensions.AddTriggers(icon, setters);
        }

        icon.Margin =  "15,15,15,15";
        icon.VerticalAlignment ="Top";
        icon.HorizontalAlignment ="Left";

        // The activation trigger is added to the icon whether or not the icon is shown.
        if (activationTrigger != null)
        {
            icon.Triggers.Add(activationTrigger);
        }

        var grid = new Grid
        {
            Items = new List<BaseControl1>(),
            HorizontalAlignment = "Stretch",
            VerticalAlignment = "Stretch",
            Background = AutoGenResources.GetStaticResource("TileBackgroundBrush"),
            RowDefinitions = new List<RowDefinition>(),
            ColumnDefinitions = new List<ColumnDefinition>()
        };

        // Children are added in this order so later items draw over earlier ones: background
        // first, then icon, name, icon label and finally the extra controls on top.
        if (background != null)
        {
            grid.Items.Add(background);
        }

        if (showIcon)
        {
            grid.Items.Add(icon);
        }

        if (showName)
        {
            var nameLabel = new Label
            {
                FontSize = "14",
                FontWeight = "Bold",
                Text = DataExtensions.CreateBinding("@Device.DisplayName"),
                TextWrapping = "Wrap",
                Margin = "15,0,15,38",
                HorizontalAlignment ="Left",
                VerticalAlignment = "Bottom"
            };
            DataExtensions.AddTriggers(nameLabel, setters);
            grid.Items.Add(nameLabel);
        }

        if (iconLabel != null)
        {
            iconLabel.Margin =  "15,0,15,15";
            iconLabel.HorizontalAlignment =  "Left";
            iconLabel.VerticalAlignment =  "Bottom";
            DataExtensions.AddTriggers(iconLabel, setters);
            grid.Items.Add(iconLabel);
        }

        DataExtensions.AddTriggers(grid, activeSetters);

        if (controls != null)
        {
            foreach (var control in controls)
            {
                // Only labels, buttons and icons get the foreground triggers; other controls are
                // added untouched, so a panel or grid passed in keeps its own colours even when
                // the tile is active.
                if (control is Label || control is Button || control is IconElement)
                {
                    DataExtensions.AddTriggers(control, setters);
                }
                grid.Items.Add(control);
            }
        }
        // DesignHeight and DesignWidth of 140 by 180 set the tile size that the margins in this
        // class are laid out against.
        return new AlveMexTilePage()
        {
            Content = grid,
            DesignHeight = "140",
            DesignWidth = "180"
        };
    }
}
